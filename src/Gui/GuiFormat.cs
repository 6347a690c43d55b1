/*
 * Bundles what an element is drawn with: content, an optional style, padding and an optional
 * alignment. Shorter constructors fill in empty content and a default padding. Implicit
 * conversions let a string or GUIContent be passed wherever a format is expected. The static
 * presets take their styles from the engine skin.
 */
using UnityEngine;

namespace Lanvivia.Gui
{
    public class GuiFormat
    {
        public readonly GUIContent content;
        public readonly GUIStyle style;
        public readonly GuiPadding padding;
        public readonly GuiAlignment alignment;

        /// <summary>
        /// Used by every constructor that takes no padding argument.
        /// </summary>
        private static readonly GuiPadding defaultPadding = new GuiPadding(1f, 0f, 1f, 0f);

        public GuiFormat(GUIContent content, GUIStyle style, GuiPadding padding, GuiAlignment alignment = null)
        {
            this.content = content;
            this.style = style;
            this.padding = padding;
            this.alignment = alignment;
        }

        public GuiFormat(string content, GUIStyle style, GuiPadding padding, GuiAlignment alignment = null)
            : this(new GUIContent(content), style, padding, alignment)
        {
        }

        public GuiFormat(GUIStyle style = null)
            : this(GUIContent.none, style, defaultPadding, null)
        {

        }

        public GuiFormat(GUIContent content, GUIStyle style = null)
            : this(content, style, defaultPadding, null)
        {

        }

        public GuiFormat(string label, GUIStyle style = null)
            : this(label, style, defaultPadding, null)
        {
        }

        public bool hasStyle
        {
            get { return (style != null); }
        }

        public bool hasContent
        {
            // Compares by reference with GUIContent.none, so a separately built empty GUIContent
            // still counts as content.
            get { return (content != GUIContent.none); }
        }

        public Vector2 CalculatePaddedSize(Vector2 size)
        {
            return padding.CalculatePaddedSize(size);
        }

        /// <summary>
        /// Lets a plain string be passed wherever a GuiFormat is taken, as in the Create helpers.
        /// </summary>
        public static implicit operator GuiFormat(string label)
        {
            return new GuiFormat(label);
        }

        public static implicit operator GuiFormat(GUIContent content)
        {
            return new GuiFormat(content);
        }

		/// <summary>
		/// Built through the string constructor, so its content is a new GUIContent rather than
		/// GUIContent.none.
		/// </summary>
		public static readonly GuiFormat blank	    = new GuiFormat( (string ) null, null);
		/// <summary>
		/// GUI.skin is read once, during static initialisation, so a later skin change does not
		/// reach these presets.
		/// </summary>
		public static readonly GuiFormat box		= new GuiFormat( GUI.skin.box);
		public static readonly GuiFormat button		= new GuiFormat( GUI.skin.button);
		public static readonly GuiFormat label		= new GuiFormat( GUI.skin.label);
    }
}
