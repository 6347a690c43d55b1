using Lanvivia.Linq;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// A class to represent a group of fonts
    /// </summary>
    [System.Serializable]
    public class FontGroup : UnityScriptableObject
    {
        /// <summary>
        /// Must be non-empty and sorted by ascending fontSize. The binary search and the smallest
        /// and largest accessors rely on both.
        /// </summary>
        [SerializeField]
        private Font[] fontsBySize;

        private static int FontSizeComparer(int fontSize, Font font)
        {
            // Negative when the requested size is below the font's size. For example, 14 against a
            // 16-point font gives -2.
            return fontSize - font.fontSize;
        }

        // Public accessors.
        public Font smallestFont
        {
            get
            {
                return fontsBySize[0];
            }
        }

        public Font largestFont
        {
            get
            {
                int numFonts = fontsBySize.Length;
                int largestFontIndex = numFonts - 1;
                return fontsBySize[largestFontIndex];
            }
        }

        public Collections.Generic.IEnumerable<Font> fonts
        {
            get
            {
                return new Collections.Generic.EnumerableWrapper<Font>(fontsBySize);
            }
        }
    
        /// <summary>
        /// Gets the best suited font for the provided font size
        /// </summary>
        public Font GetBestFontForSize(int fontSize)
        {
            // An empty fontsBySize throws here.
            int smallestFontSize = smallestFont.fontSize;

            // If our font size requested is smaller than the smallest font
            // return smallest font.
            if (fontSize <= smallestFontSize)
            {
                return smallestFont;
            }

            // Do a binary search (assuming fontsBySize is sorted to find out font)
            int fontIndex = fontsBySize
                .BinarySearch(fontSize, FontSizeComparer);

            // if index is 0 or greater, then we have an exact match, return the matching font
            if (fontIndex >= 0)
            {
                return fontsBySize[fontIndex];
            }

            // at this point we can safely assume there is no exact match, therefore fontIndex
            // holds the bitwise negative of the next larger font index.
            int numSizes = fontsBySize.Length;
            // The complement gives the next larger index, so requests round up. With sizes 12, 16,
            // 24, a request for 20 gives index 2 (24), and 30 gives index 3, which falls back to
            // the largest.
            fontIndex = ~fontIndex;

            // if fontIndex >= number of font sizes then we are looking for a font larger than any
            // we have, therefore return largest font.
            return fontIndex >= numSizes
                ? largestFont
                : // otherwise return the font size at this index.
                fontsBySize[fontIndex];
        }
    }
}
