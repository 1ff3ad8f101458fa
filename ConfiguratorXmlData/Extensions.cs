using System;
using System.Linq;

namespace ConfiguratorXmlData
{
    public static class Extensions
    {
        /// <summary>
        /// Gives the byte as eight '0'/'1' characters, most significant bit first; passing the
        /// result through Reverse puts bit 0 first, the order ConvertBitStringIntoByteInBackOrder
        /// reads.
        /// </summary>
        public static string ConvertByteIntoBitString(this byte byteVal)
        {
            string bitString = Convert.ToString(byteVal, 2);
            // Convert.ToString drops leading zeros, so 5 gives "101", padded here to "00000101".
            bitString = bitString.PadLeft(8, '0');
            return bitString;
        }
        /// <summary>
        /// Reverses the string character by character; a null string fails at ToCharArray.
        /// </summary>
        public static string Reverse(this string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
        public static byte ConvertBitStringIntoByteInBackOrder(this string bitString, int startIndex, int length)
        {
            // When startIndex is at or past the string's end and length is not negative, no bits
            // are read and a plain Exception is thrown.
            if (startIndex < bitString.Length || (startIndex + length) < bitString.Length)
            {
                byte result = 0;
                int power = 0;

                for (int i = startIndex; i < startIndex + length; i++)
                {
                    // Any character other than '1' counts as a zero bit, though its position still
                    // raises the power.
                    if (bitString[i] == '1')
                    {
                        // The character at startIndex weighs 1, the next 2, and so on; "0110" read
                        // from 0 with length 4 gives 6.
                        result += (byte)Math.Pow(2, power);
                    }
                    power++;
                }
                return result;
            }
            else
                throw new Exception();
        }


    }
}
