/*
 * Extension methods that read a run of bits from a BitArray as an int, least significant bit
 * first.
 */
using System.Collections;
using System;

namespace Quaravel.ThirdParty {
    static class BitArrayExtensions {
        /* UTILITY FUNCTIONS TO SIMPLIFY BIT ARRAYS */

        public static int GetNumeral(this BitArray array, int startIndex, int bitLength) {
            // Bits past the end of the source are read as 0. Example: source bits 1,0,1 read from
            // index 0 with length 4 give 1 + 4 = 5.
            BitArray valueArray = new BitArray(bitLength);

            for (int offset = 0; offset < bitLength; offset++) {
                if (array.Length <= startIndex + offset) {
                    valueArray[offset] = false;
                }
                else {
                    bool bitValue = array.Get(startIndex + offset);
                    valueArray[offset] = bitValue;
                }
            }

            return valueArray.ToNumeral();
        }

        public static int ToNumeral(this BitArray array) {
            if (array == null) {
                UnityEngine.Debug.LogError("UniGif: ToNumeral - bit array is null. Returning 0 instead.");
                return 0;
            }
            if (array.Length > 32) {
                UnityEngine.Debug.LogError("UniGif: ToNumeral - Bit array must be at most 32 bits long. Returning 0 instead.");
                return 0;
            }

            // CopyTo packs element 0 into the lowest bit, so a full 32-bit array with its last bit
            // set yields a negative number. Null or longer arrays log an error and give 0.
            var result = new int[1];
            array.CopyTo(result, 0);
            return result[0];
        }
    }
}
