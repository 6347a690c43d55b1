/*
 * A serialisable value holding four edge offsets, set all at once through the constructor or one
 * at a time through the public fields.
 */
namespace Lanvivia.Ui.UiAdjust {
    /// <summary>
    /// Offsets of a rectangle's four edges.
    /// </summary>
    [System.Serializable]
    public struct AnchorInfo {
        public float left;
        public float right;
        public float top;
        public float bottom;

        public AnchorInfo(float left, float right, float top, float bottom) {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}
