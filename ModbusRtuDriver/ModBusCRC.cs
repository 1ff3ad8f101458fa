/*
 * Computes the Modbus RTU CRC-16 of a byte array, either bit by bit or through a 256-entry lookup
 * table, and checks the CRC at the end of a response. All state is static: the reflected
 * polynomial 0xA001, the start value 0xFFFF and a lazily built table. Setting Polynom clears the
 * initialized flag, so the next table-based call rebuilds the table. CheckResponseCrc splits off
 * the last two bytes, runs GetTableCrc over the rest and compares the two.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ModbusRtuDriver
{
    public static class ModBusCRC
    {
        /// <summary>
        /// Holds the result of eight CRC steps for each possible byte value. It is built on first
        /// use by CRCTableInicialize.
        /// </summary>
        private static ushort[] CRCTable;
        private static bool isCRCTableInitialized;

        private static ushort _polynom;
        public static ushort Polynom
        {
            get
            {
                return _polynom;
            }
            set
            {
                // The table depends on the polynomial, so it is marked stale whenever the
                // polynomial changes.
                isCRCTableInitialized = false;
                _polynom = value;
            }
        }

        /// <summary>
        /// Start value for GetTableCrc and GetCrc. GetTableCrc2 always starts from 0xFF in both
        /// halves instead.
        /// </summary>
        public static ushort InitialValue { get; set; }

        static ModBusCRC()
        {
            Polynom = 0xA001;
            InitialValue = 0xFFFF;
            isCRCTableInitialized = false;
        }

        private static void CRCTableInicialize()
        {
            CRCTable = new ushort[256];

            ushort value;
            ushort temp;
            for (ushort i = 0; i < 256; i++)
            {
                value = 0;
                // Entry i is the CRC register after eight steps that start from zero with byte i.
                // At each step, the low bit of value XOR temp decides whether the polynomial is
                // XORed in after the right shift.
                temp = i;
                for (byte j = 0; j < 8; j++)
                {
                    unchecked
                    {
                        if (((value ^ temp) & 0x0001) == 0x0001)
                        {
                            value = (ushort)((value >> 1) ^ _polynom);
                        }
                        else
                        {
                            value >>= 1;
                        }
                        temp >>= 1;
                    }
                }

                CRCTable[i] = value;
            }

            isCRCTableInitialized = true;
        }

        public static ushort GetTableCrc(byte[] message)
        {
            if (!isCRCTableInitialized)
            {
                CRCTableInicialize();
                isCRCTableInitialized = true;
            }

            ushort crc;

            crc = InitialValue;

            byte index;

            for (int i = 0; i < message.Length; i++)
            {
                // The low byte of the register XOR the message byte picks the table entry. The
                // register then shifts right by one byte and the entry is XORed in, which gives
                // the same result as eight bit steps of GetCrc.
                index = (byte)(message[i] ^ crc);
                crc >>= 8;
                crc ^= CRCTable[index];
            }

            return crc;
        }

        public static ushort GetCrc(byte[] message)
        {
            ushort crc;
            crc = InitialValue;

            unchecked
            {
                for (int i = 0; i < message.Length; i++)
                {
                    // Bitwise form: each byte is XORed into the low half, then there are eight
                    // right shifts, XORing in the polynomial whenever a 1 bit falls out.
                    crc ^= message[i];
                    for (int j = 0; j < 8; j++)
                    {
                        crc = ((crc & 0x0001) != 0) ? (ushort)((crc >> 1) ^ _polynom) : (ushort)(crc >> 1);
                    }
                }
            }
            return crc;
        }

        public static ushort GetTableCrc2(byte[] message)
        {
            if (!isCRCTableInitialized)
            {
                CRCTableInicialize();
                isCRCTableInitialized = true;
            }

            unchecked
            {
                byte index;
                byte crcLo, crcHi;
                crcLo = 0xff;
                crcHi = 0xff;
                for (int i = 0; i < message.Length; i++)
                {
                    // Same table step as GetTableCrc, but with the register kept as separate low
                    // and high bytes.
                    index = (byte)(crcLo ^ message[i]);
                    crcLo = (byte)(crcHi ^ CRCTable[index]);
                    crcHi = (byte)(CRCTable[index] >> 8);
                }

                // On a little-endian machine, BitConverter makes crcHi the low half, so the result
                // has its bytes swapped compared with GetTableCrc. On a big-endian machine the two
                // match.
                byte[] crcBytes = new byte[2];
                crcBytes[0] = crcHi;
                crcBytes[1] = crcLo;

                return BitConverter.ToUInt16(crcBytes, 0);
            }
        }

        public static void test_GetTableCrc(byte[] message)
        {
            // Shows the table CRC in hexadecimal in a Windows Forms message box.
            MessageBox.Show(string.Concat("0x", GetTableCrc(message).ToString("X")));
        }

        public static bool CheckResponseCrc(byte[] response)
        {
            // The response needs at least two bytes; with fewer, the array size is negative and
            // the allocation throws.
            byte[] responseWoCrc = new byte[response.Length - 2];
            ushort crcInMessage;
            for (int i = 0; i < response.Length - 2; i++)
            {
                responseWoCrc[i] = response[i];
            }
            // The CRC is sent low byte first, so the second-to-last byte is the low half: trailing
            // bytes 0x34, 0x12 read as 0x1234.
            crcInMessage = (ushort)(response[response.Length - 2] | (response[response.Length - 1] << 8));
            if (GetTableCrc(responseWoCrc) == crcInMessage) return true;
            else return false;
        }
    }
}
