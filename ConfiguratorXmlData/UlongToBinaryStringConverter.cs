using System;
using System.Text;

namespace ConfiguratorXmlData
{
    public static class UlongToBinaryStringConverter
    {
        /// <summary>
        /// Always returns 64 characters, most significant bit first, including leading zeros.
        /// </summary>
        public static string Convert(ulong val)
        {
            const int tot = sizeof(ulong) * 8;
            // size of the output; a considered solution of performance issues over memory savings  
            var builder = new StringBuilder(tot);
            for (int i = 0; i < tot; i++)  //shift bits
            {
                // Inserting at index 0 reverses the shift order, so the last bit shifted out lands
                // leftmost.
                builder.Insert(0, val & 0x1u);
                val >>= 1;
            }
            return builder.ToString();
        }
    } 
}
