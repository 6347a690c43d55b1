using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    /// <inheritdoc />
    /// <summary>
    /// Used to encapsulate certain functionality of a text element.
    /// </summary>
    public class TextElement : Text
    {
        /// <summary>
        /// The group of fonts to pull a best fit from.
        /// </summary>
        [SerializeField] private FontGroup bestFitFontGroup;

        /// <summary>
        /// Cached generator for the best fit logic.
        /// </summary>
        private TextGenerator cachedTextGeneratorForBestFit;

        /// <summary>
        /// The initial font specified by the user.
        /// </summary>
        private Font initialFont;

        /// <summary>
        /// The initial font size specified by the user.
        /// </summary>
        private int initialFontSize;

        /// <summary>
        /// Used to update the initial specified values to the specified font.
        /// </summary>
        private void UpdateInitialFont()
        {
            // Update the details of the font,
            // in case changes have actually occurred.
            initialFont = font;
            // Records the font and size before any best-fit change. preferredWidth and
            // preferredHeight measure with these values.
            initialFontSize = fontSize;

            // Refresh the best font if necesssary
            if (bestFitFontGroup != null)
            {
                RefreshBestFit(text);
            }
        }

        /// <summary>
        /// Ensure that the initial font values of the component are usable.
        /// </summary>
        /// <returns>True if the initial values were already set, false if they had to be initialised now.</returns>
        private bool EnsureInitialised()
        {
            // A null initialFont is the only sign that initialisation has not run, so a component
            // with no font initialises again on every check.
            var isDirty = initialFont == null;
            if (isDirty)
            {
                UpdateInitialFont();
                // Returns false after initialising, because UpdateInitialFont has already
                // refreshed the fit for the current text. Callers then skip a second refresh.
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        /// <summary>
        /// Called when the component is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            EnsureInitialised();
        }

        /// <inheritdoc />
        /// <summary>
        /// Called when the component is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            // The next refresh creates a new generator sized to the text at that time.
            cachedTextGeneratorForBestFit = null;
            base.OnDisable();
        }

        /// <summary>
        /// Get the generation settings.
        /// </summary>
        /// <param name="font">The font to use.</param>
        /// <param name="fontSize">The font size to use.</param>
        /// <param name="extents">The extents to use.</param>
        /// <returns>An instance <see cref="TextGenerationSettings"/> </returns>
        private TextGenerationSettings GetGenerationSettings(Font font, int fontSize, Vector2 extents)
        {
            // This writes the component's own font and fontSize, not just the settings. After a
            // search they hold the last size tried.
            this.font = font;
            this.fontSize = fontSize;
            return GetGenerationSettings(extents);
        }

        /// <summary>
        /// Used to compare two attributes making sure their within bounds of each other.
        /// </summary>
        /// <param name="extents">The desired size.</param>
        /// <param name="actualSize">The actual size.</param>
        /// <returns></returns>
        private int CompareTo(Vector2 extents, Vector2 actualSize)
        {
            // Differences under one unit on both axes count as equal. For example, 100.7 x 50.2
            // against 100 x 50 gives 0, and any larger positive difference gives 1.
            var diffSize = actualSize - extents;
            var roundedX = (int) diffSize.x; // Round to zero
            var roundedY = (int) diffSize.y; // Round to zero

            if (roundedX == 0 && roundedY == 0)
            {
                return 0;
            }

            if (diffSize.x > 0 || diffSize.y > 0)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Populates the desired text with errors and returning a value based upon
        /// if the output visible characters match the input visible characters.
        /// </summary>
        /// <param name="generator">The <see cref="TextGenerator"/> instance.</param>
        /// <param name="font">The font to use.</param>
        /// <param name="fontSize">The font size to use.</param>
        /// <param name="newText">The text to test the generate.</param>
        /// <param name="extents">The extents to test the generation against.</param>
        /// <returns></returns>
        private int CompareFontToExtents(TextGenerator generator, Font font, int fontSize, string newText, Vector2 extents)
        {
            // Get the settings based upon the length of the text
            var settings = GetGenerationSettings(font, fontSize, extents);

            if (!generator.Populate(newText, settings))
            {
                // A failed Populate counts as too big, which moves the search to smaller sizes.
                return 1;
            }

            // Ensure that the final generated number of characters is the
            // actual length of the text.
            var visibleCharacters = generator.characterCountVisible;
            var textLength = newText.Length;

            // Compare the visible length to the actual length
            if (visibleCharacters == textLength)
            {
                // -1 means every character was shown, so the text fits. This method only returns
                // -1 or 1.
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Uses a binary search to find the best font size for the max and min bounds.
        /// </summary>
        /// <param name="generator">The <see cref="TextGenerator"/> instance.</param>
        /// <param name="font">The font to use.</param>
        /// <param name="minFontSize">The minimum font size to allow.</param>
        /// <param name="maxFontSize">The maximum font size to allow.</param>
        /// <param name="newText">The new text used to test the generation against the extents.</param>
        /// <param name="extents">The extents used to test the generation against the extents.</param>
        /// <returns></returns>
        private int FindLargestFontSizeFittingBounds(TextGenerator generator, Font font, int minFontSize, int maxFontSize, string newText, Vector2 extents)
        {
            while (minFontSize <= maxFontSize)
            {
                // For sizes 10..20 where 14 is the largest that fits: 15 fails (max 14), 12 fits
                // (min 13), 13 fits (min 14), 14 fits (min 15). The loop then ends and returns 15
                // - 1 = 14.
                var hypotheticalFontSize = (minFontSize + maxFontSize) / 2;

                var result = CompareFontToExtents(generator, font, hypotheticalFontSize, newText, extents);
                if (result == 0)
                {
                    return hypotheticalFontSize; // Return here
                }

                if (result > 0)
                {
                    maxFontSize = hypotheticalFontSize - 1;
                }
                else
                {
                    minFontSize = hypotheticalFontSize + 1;
                }
            }

            // When even the starting minimum does not fit, this returns one below it. With a
            // minimum of 1 that is 0.
            return minFontSize - 1;
        }

        /// <summary>
        /// Finds the most appropriate font using a linear search. A nicety is that since
        /// the input was presumably an inspector-provided font group, the fonts are presumably
        /// organized best to worst, in which the worst font is the last font on the list. Working
        /// under that assumption, the "best font" will appear before the "worst font."
        ///
        /// If none of the fonts fulfill the bounds requirements, we'll just settle for the very
        /// last font in the group (the worst font, the hail mary attempt).
        /// </summary>
        /// <param name="generator">The <see cref="TextGenerator"/> instance.</param>
        /// <param name="newText">The new text to test the generation against.</param>
        /// <param name="extents">The extents to test the generation against.</param>
        /// <returns>The <see cref="Font"/> to set the component to.</returns>
        private Font FindBestFont(TextGenerator generator, string newText, Vector2 extents)
        {
            var fonts = bestFitFontGroup.fonts;
            Font result = null;

            foreach (var font in fonts)
            {
                // For each font in the group, evaluate the appropriateness of all their associated font sizes.
                // A font size is always associated with the font it comes from. However, the font size doesn't hold
                // significance for the fit, it's simply what will be set if the font is chosen.
                int fontSize = font.fontSize;

                // Each font is tried at its own Font.fontSize, not at the component's size; a
                // negative result means every character fits.
                var comparison = CompareFontToExtents(generator, font, fontSize, newText, extents);
                if (comparison < 0)
                {
                    return font; // Found the appropriate font, return now.
                }

                // Keep track of the last-viewed font in the group (as a hail mary attempt, should
                // any calculation fail with every font.)
                result = font;
            }

            // An empty fonts list returns null.
            return result;
        }

        /// <summary>
        /// Used to refresh the best fit of the text using a specified generator and text.
        /// </summary>
        /// <param name="generator">The <see cref="TextGenerator"/> instance.</param>
        /// <param name="newText">The new text.</param>
        private void RefreshBestFit(TextGenerator generator, string newText)
        {
            var extents = GetPixelAdjustedRect().size;

            // Fail-fast condition watching for invalid rect
            if (extents.x <= 0 || extents.y <= 0)
            {
                // With no usable area, only the font is chosen from the group for the current
                // size, and the size is kept.
                font = bestFitFontGroup.GetBestFontForSize(fontSize);
                this.SetAllDirty();
                return;
            }

            // Store previous values
            // Read before the searches below, which write into font and fontSize.
            var prevFontSize = fontSize;

            // Compute the next appropriate font using a linear search (watch for font exhaustion).

            var nextFont = FindBestFont(generator, newText, extents);

            // Find the largest font size that yields text inside the bounds
            // AKA fit the text inside the bounds
            var nextFontSize = FindLargestFontSizeFittingBounds(generator, nextFont, resizeTextMinSize, resizeTextMaxSize, newText, extents);

            // Impossible case?
            if (nextFontSize <= 0)
            {
                // Don't just bail, the previous frame may have specified a very unreasonable
                // size, so set it back to its previous settings so get back to smaller sizes.
                font = bestFitFontGroup.GetBestFontForSize(prevFontSize);
                // Restoring prevFontSize undoes the sizes written into fontSize during the search.
                fontSize = prevFontSize;
            }
            else
            {
                // best-fit worthy
                var settings = GetGenerationSettings(nextFont, nextFontSize, extents);

                // font and fontSize already hold the chosen values from GetGenerationSettings.
                // Generation errors are logged against this GameObject.
                generator.PopulateWithErrors(newText, settings, gameObject);
            }


            // Marks layout, vertices and material dirty, so the new font and size are rebuilt.
            this.SetAllDirty();
        }

        /// <summary>
        /// Used to refresh the best fit of the text.
        /// </summary>
        /// <param name="newText">The new text.</param>
        private void RefreshBestFit(string newText)
        {
            if (cachedTextGeneratorForBestFit == null)
            {
                // The generator's capacity is the length of the first text refreshed after it was
                // created.
                var textLength = newText.Length;

                // Initial capacity is the number of characters in the string (typically a good heuristic)
                // No format is used here, best-fit scenario heuristics are slower and more complicated.
                cachedTextGeneratorForBestFit = new TextGenerator(textLength);
            }

            RefreshBestFit(cachedTextGeneratorForBestFit, newText);
        }

        /// <inheritdoc />
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);
        }

        /// <summary>
        ///Text that the text element displays.
        /// </summary>
        public override string text {
            get { return base.text; }
            set {
                if (!base.text.Equals(value))
                {
                    // The fit is computed for the new text before base.text changes, and only when
                    // the text differs from the current text.
                    EnsureInitialised();
                    if (bestFitFontGroup != null)
                    {
                        RefreshBestFit(value);
                    }
                    base.text = value;
                }
            }
        }

        /// <inheritdoc />
        protected override void OnRectTransformDimensionsChange()
        {
            // Refresh on rect dimension change
            base.OnRectTransformDimensionsChange();
            // This uses activeInHierarchy rather than isActiveAndEnabled, so a disabled component
            // on an active object still refreshes.
            if (gameObject.activeInHierarchy && EnsureInitialised() && (bestFitFontGroup != null))
            {
                RefreshBestFit(text);
            }
        }

        /// <inheritdoc />
        protected override void OnTransformParentChanged()
        {
            // Refresh on parent change
            base.OnTransformParentChanged();
            if (isActiveAndEnabled && EnsureInitialised() && (bestFitFontGroup != null))
            {
                RefreshBestFit(text);
            }
        }

        /// <inheritdoc />
        protected override void OnCanvasHierarchyChanged()
        {
            base.OnCanvasHierarchyChanged();
            // Refresh on canvas hierarchy change

            if (isActiveAndEnabled && EnsureInitialised() && (bestFitFontGroup != null))
            {
                RefreshBestFit(text);
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// The preferred width of the text element.
        /// </summary>
        public override float preferredWidth {
            get
            {
                var prevFont = font;
                var prevFontSize = fontSize;
                // Layout measures with the initial font and size, so the preferred size does not
                // depend on the fitted values. Both are restored before returning.
                font = initialFont;
                fontSize = initialFontSize;

                var width = base.preferredWidth;

                // Undo resource values
                font = prevFont;
                fontSize = prevFontSize;

                return width;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// The preferred height of the text element.
        /// </summary>
        public override float preferredHeight {
            get
            {
                var prevFont = font;
                var prevFontSize = fontSize;
                // The same swap and restore as preferredWidth.
                font = initialFont;
                fontSize = initialFontSize;
                var height = base.preferredHeight;

                // Undo resource values
                font = prevFont;
                fontSize = prevFontSize;

                return height;
            }
        }
    }
}
