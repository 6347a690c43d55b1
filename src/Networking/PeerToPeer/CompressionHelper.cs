using System;
using UnityEngine;

namespace Lanvivia.Networking.PeerToPeer {
    public static class CompressionHelper {

        /// <summary>
        /// The components must be non-empty and unit length. Every component except the last is
        /// stored as a sign bit plus numBitsPerComponent magnitude bits. The last keeps only its
        /// sign and is rebuilt from unit length. The total is 1 + (n-1)*(bits+1), which must fit in
        /// an int: 3 components at 14 bits use 31 bits.
        /// </summary>
        public static int CompressNormalisedComponents(float[] components, int numBitsPerComponent) {
            // If the number of bits per component is 0 then we just have 1 bit per component,
            // as we will use this bit to indicate sign (+ve or -ve).
            var mask = ((1 << numBitsPerComponent) - 1);
            // For example, 3 bits gives a scale of 8 and a mask of 7. A magnitude of exactly 1
            // scales to 8, which is kept at 7, the largest the bits hold.
            var componentScale = (1 << numBitsPerComponent);

            var componentsLength = components.Length;
            var lastComponentIndex = componentsLength - 1;

            // 1 bit or 0 bits indicating sign/ -ve or +ve (default to +ve, will set the bit to 1 if it is -ve)
            var result = components[lastComponentIndex] >= 0 ? 0 : 1;

            // Iterate on components in reverse: Iterating on components in this manner allows us to reconstruct the
            // value in the same order with the other decompression function.
            // Values will not be stored in the sequence as they are in the components array.
            // Notes on how the bits are set:
            // - Start with result = 0.
            // - Left shift (<<) : on first iteration there are no bits so this is effectively a no-op.
            // - Left shift (<<) : on second iteration there is 1 bit, so shift it to the left.
            // - Left shift (<<) : on third iteration there are 2 bits, so shift them to the left.
            // - Left shift (<<) : on fourth iteration there are 3 bits, so shift them to the left.
            // - etc.
            for (int i = lastComponentIndex - 1; i >= 0; i--) {
                // Shift before setting the sign bit below (to preserve the ordering of bits).
                result <<= 1;

                // Truncate instead of rounding, the decompression steps rely on this.
                var c = (int)(componentScale * components[i]); // e.g. component is x=0.8 with numBitsPerComponent equal to 3: 0.8f * 8 = 6.4f ; component x=-0.4 => -0.4f * 8 = -3.2f

                // The sign bit is set just below the magnitude bits of the same component, which
                // is the order Decompress pops them.
                if (c < 0) {
                    result |= 1;
                    c = -c;
                }

                // Worked example with 3 bits and (0.8, -0.4, +z): z sign 0, then y sign 1 and
                // magnitude 3 give 11, then x magnitude 6 gives 182 (binary 10110110).
                result <<= numBitsPerComponent;
                result |= Math.Min(c, mask);
            }

            return result;
        }

        /// <summary>
        /// Components must be preallocated to the length used when compressing, since the value
        /// does not store the count. Worked example: 182 at 3 bits decodes to x=0.75, y=-0.375,
        /// z=sqrt(0.296875)≈0.545.
        /// </summary>
        public static void DecompressNormalisedComponents(int value, int numBitsPerComponent, ref float[] components) {
            // If the number of bits per component is 0 then we just have 1 bit per component,
            // as we will use this bit to indicate sign (+ve or -ve).
            var mask = ((1 << numBitsPerComponent) - 1);
            var componentScale = (1 << numBitsPerComponent);
            // For example, 3 bits gives steps of 0.125.
            var sizeOfAComponent = 1.0f / componentScale; //[Scaling Factor] To convert the compressed representation back to a number between 0 and 1.

            var componentsLength = components.Length;
            var lastComponentIndex = componentsLength - 1;

            var sumOfSquared = 0.0f;

            // Iterate through all but the last index.
            for (int i = 0; i < lastComponentIndex; i++) {
                // Underlying implementation:
                // Since the value from the lowest bits (of "value") are popped off first (i.e. using the bit mask).
                // and since these are the values that we set last in the "CompressNormalisedComponents" method, hence we should get back the
                // same numbers again.
                var c = value & mask;

                // Popping off the bits from the "value" (variable shared/ used across iterations) which was used above.
                value >>= numBitsPerComponent;

                // Pop off the sign bit of this component.
                var isNegative = value & 1;
                // Each sign bit sits above its magnitude bits, mirroring the shift order in
                // Compress.
                value >>= 1;

                if (isNegative != 0) {
                    c = -c;
                }

                components[i] = c * sizeOfAComponent;
                // Truncation only shrinks magnitudes, so for a unit input this sum never exceeds 1
                // minus the last component squared, and the Sqrt argument stays non-negative.
                sumOfSquared += components[i] * components[i];
            }

            // Pop off the sign bit of the last component.
            var isLastNegative = value & 1;

            // The components are normalised, so the last one is computed by: Math.sqrt(1 - sum of the others squared)
            components[lastComponentIndex] = Mathf.Sqrt(1 - sumOfSquared);
            // The last component's sign bit is the top bit, set first during compression.
            if (isLastNegative != 0) {
                components[lastComponentIndex] = -components[lastComponentIndex];
            }
        }
    }
}
