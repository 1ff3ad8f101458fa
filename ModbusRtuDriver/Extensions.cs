using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Numerics;

namespace ModbusRtuDriver
{
    /// <summary>
    /// Byte and bit helpers for building Modbus frames and showing them as text.
    /// </summary>
    public static class Extensions
    {
        public static byte GetLoByte(this UInt16 val)
        {
            return (byte)(val & 0xff);
        }

        public static UInt16 SetLoByte(this UInt16 val, byte loByte)
        {
            return (UInt16)((val & 0xff00) + (loByte & 0xff));
        }
        
        public static byte GetHiByte(this UInt16 val)
        {
            return (byte)(val >> 8);
        }

        /// <summary>
        /// Replaces only the high byte; the low byte of val is kept.
        /// </summary>
        public static UInt16 SetHiByte(this UInt16 val, byte hiByte)
        {
            return (UInt16)((val & 0x00ff) + (hiByte << 8));
        }

        /// <summary>
        /// Dec renders the byte as one ASCII character, and bytes above 0x7F come out as '?'. Hex
        /// is padded to two digits, so 0x0A gives "0A".
        /// </summary>
        public static string GetString(this byte val, EncodingType encoding)
        {
            if (encoding == EncodingType.Dec)
            {
                return Encoding.ASCII.GetString(new byte[] { val });
            }
            else
            {
                var hex = val.ToString("X");
                if (hex.Length == 1)
                    return "0" + hex;
                else
                    return hex;
            }
        }

        /// <summary>
        /// Bit 0 is the least significant bit.
        /// </summary>
        public static bool GetBit(this byte b, int bitNumber)
        {
            if (bitNumber < 8)
            {
                return (b & (1 << bitNumber)) != 0;
            }

            throw new ArgumentOutOfRangeException("Номер бита в байте должен быть меньше 8.");
        }

        /// <summary>
        /// High byte of a coil value: 0xFF for on, 0 for off.
        /// </summary>
        public static byte GetCoilHi(this bool val)
        {
            return val ? (byte)0xff : (byte)0;
        }


        /// <summary>
        /// Packs states eight per byte, and the first state of each group becomes the least
        /// significant bit. For example, [true, false, false] gives "00000001", which is 0x01. The
        /// byte count is Count / 8 rounded up, so 8 states give 1 byte and 9 give 2.
        /// Missing positions are padded with false.
        /// </summary>
        public static List<byte> GetBytesForModbusCommand(this List<bool> lstBool)
        {
            var bytesCount = (lstBool.Count + 7) / 8;
            var completeArray = new bool[bytesCount * 8];

            var cnt = 0;
            for (var b = 0; b < bytesCount; b++)
            {
                // Filling from j = 7 down puts the earliest state at the right end of the group's
                // bit string.
                for (var j = 7; j >= 0; j--)
                {
                    completeArray[8 * b + j] = cnt < lstBool.Count ? lstBool[cnt++] : false;
                }
            }

            var strBits = new StringBuilder();
            for (var i = 0; i < completeArray.Length; i++)
            {
                strBits.Append(completeArray[i] ? "1" : "0");
            }

            var str = strBits.ToString();

            var resList = new List<byte>();
            for (var i = 0; i < bytesCount; i++)
            {
                resList.Add(ConvertStringOf8BitsIntoByte(str.Substring(i * 8, 8)));
            }

            return resList;

        }



        /// <summary>
        /// Convert.ToByte with base 2 throws FormatException for characters other than '0' and '1'.
        /// </summary>
        public static byte ConvertStringOf8BitsIntoByte(this string stringOfBits)
        {
            if (stringOfBits.Length != 8)
                throw new Exception("Невозможно конвертировать битовую строку в байт.");


            return Convert.ToByte(stringOfBits, 2);
        }

        /// <summary>Этот метод преобразует массив bytes в форматированную строку.</summary>
        /// <param name="bytes">Преобразуемый массив.</param>
        /// <param name="separator">Строка-разделитель для выводимых элементов.</param>
        /// <param name="encoding">Выбор системы кодирования строки-результата.</param>>
        /// <returns>Строку, сформированную из преобразованных элементов массива, разделённых выбранным разделителем в выбранной системе кодирования.</returns>
        public static string ConvertBytesIntoString(this byte[] bytes, string separator = "", EncodingType encoding = EncodingType.Hex)
        {
            var strBuilder = new StringBuilder();
            // The separator goes only between elements, so an empty array gives an empty string.
            for (var i = 0; i < bytes.Length; i++)
            {
                if (i != 0)
                    strBuilder.Append(separator);

                strBuilder.Append(bytes[i].GetString(encoding));
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// The rightmost character has weight 1, so "101" gives 5. Any character other than '1'
        /// adds nothing.
        /// </summary>
        public static BigInteger ConvertBitStringIntoBigInteger(this string bitString)
        {
            BigInteger res = 0;
            for (int i = bitString.Length - 1, j = 0; i >= 0; i--, j++)
            {
                if (bitString[i] == '1')
                {
                    res += (BigInteger)Math.Pow(2, j);
                }
            }


            return res;
        }



        /// <summary>
        /// Определяет, что целое число четное (в смысле деления на два: 2, 4, 6, 8, и так далее).
        /// </summary>
        public static bool IsEven(this int value)
        {
            return value % 2 == 0;
        }
    }

    

    
}
