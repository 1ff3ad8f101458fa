/*
 * Holds a date and time as six byte fields, with the year stored as an offset from 2000. It can be
 * built from a fixed-layout text, a DateTime or a packed 32-bit value. FillSettings decodes the
 * packed form by assembling a 32-character bit string and cutting it into fields of 6, 6, 5, 5, 4
 * and 6 bits, for seconds through years. The string properties format the fields back out, either
 * as zero-padded dotted text or as bit strings padded to the same widths the packed layout uses.
 */
using System;
using System.Text;

namespace ConfiguratorXmlData
{
    public class TorrelorNexusDateTime
    {
        public TorrelorNexusDateTime()
        {
        }

        /// <summary>
        /// Reads fixed positions of "dd.MM.yyyy HH:mm:ss". For example, "05.03.2021 14:07:09" gives
        /// Days 5, Months 3, Years 21, Hours 14, Minutes 7 and Seconds 9.
        /// </summary>
        public TorrelorNexusDateTime(string dateTime)
        {
            try
            {
                Days = byte.Parse(dateTime.Substring(0, 2));
                Months = byte.Parse(dateTime.Substring(3, 2));
                int years = int.Parse(dateTime.Substring(6, 4));
                // The year is clamped to an offset of 0..225, so 1999 becomes 0 and 2300 becomes
                // 225.
                if (years <= 2000)
                    Years = 0;
                else if (years >= 2225)
                    Years = 225;
                else
                    Years = (byte)(years - 2000);
                Hours = byte.Parse(dateTime.Substring(11, 2));
                Minutes = byte.Parse(dateTime.Substring(14, 2));
                Seconds = byte.Parse(dateTime.Substring(17, 2));
            }
            catch
            {
                // Any failure, such as a short string or non-digit text, resets every field to
                // zero, including fields that were already parsed.
                Seconds = 0;
                Minutes = 0;
                Hours = 0;
                Days = 0;
                Months = 0;
                Years = 0;
            }
        }

        public TorrelorNexusDateTime(uint value)
        {
            var bytes = BitConverter.GetBytes(value);
            // This argument order makes FillSettings concatenate bytes[3], bytes[2], bytes[1] and
            // bytes[0] of the value's BitConverter bytes.
            FillSettings(bytes[1], bytes[0], bytes[3], bytes[2]);
        }

        public TorrelorNexusDateTime(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            FillSettings(byte1, byte2, byte3, byte4);
        }

        private void FillSettings(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            string bits = byte3.ConvertByteIntoBitString()
                + byte4.ConvertByteIntoBitString()
                + byte1.ConvertByteIntoBitString()
                + byte2.ConvertByteIntoBitString();
            // The 32 bits are split from offset 0 upward: seconds 0-5, minutes 6-11, hours 12-16,
            // days 17-21, months 22-25 and years 26-31. This limits the year offset to 0..63.
            bits = bits.Reverse();
            Seconds = bits.ConvertBitStringIntoByteInBackOrder(0, 6);
            Minutes = bits.ConvertBitStringIntoByteInBackOrder(6, 6);
            Hours = bits.ConvertBitStringIntoByteInBackOrder(12, 5);
            Days = bits.ConvertBitStringIntoByteInBackOrder(17, 5);
            Months = bits.ConvertBitStringIntoByteInBackOrder(22, 4);
            Years = bits.ConvertBitStringIntoByteInBackOrder(26, 6);
        }

        public TorrelorNexusDateTime(DateTime dateTime)
        {
            Seconds = (byte)dateTime.Second;
            Minutes = (byte)dateTime.Minute;
            Hours = (byte)dateTime.Hour;
            Days = (byte)dateTime.Day;
            Months = (byte)dateTime.Month;
            Years = (byte)(dateTime.Year - 2000);
        }

        public byte Seconds { get; set; }
        public byte Minutes { get; set; }
        public byte Hours { get; set; }
        public byte Days { get; set; }
        public byte Months { get; set; }
        public byte Years { get; set; }
        public string TimeString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Each time part is zero-padded to two digits, so 9:05:03 prints as "09:05:03".
                if (Hours < 10)
                    sb.Append("0" + Hours);
                else
                    sb.Append(Hours.ToString());
                sb.Append(":");
                if (Minutes < 10)
                    sb.Append("0" + Minutes);
                else
                    sb.Append(Minutes.ToString());
                sb.Append(":");
                if (Seconds < 10)
                    sb.Append("0" + Seconds);
                else
                    sb.Append(Seconds.ToString());
                return sb.ToString();
            }
        }

        public string DateTimeString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (Days < 10)
                    sb.Append("0" + Days);
                else
                    sb.Append(Days.ToString());
                sb.Append(".");
                if (Months < 10)
                    sb.Append("0" + Months);
                else
                    sb.Append(Months.ToString());
                sb.Append(".");
                // Years below 10 get an extra zero, so 7 prints as 2007 and 21 as 2021.
                if (Years < 10)
                    sb.Append("200" + Years);
                else
                    sb.Append("20" + Years);
                sb.Append(" ");
                sb.Append(TimeString);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Makes the same assignments as the DateTime constructor, but on an existing instance. For
        /// example, year 2024 is stored as 24.
        /// </summary>
        public void FromDateTime(DateTime dateTime)
        {
            Seconds = (byte)dateTime.Second;
            Minutes = (byte)dateTime.Minute;
            Hours = (byte)dateTime.Hour;
            Days = (byte)dateTime.Day;
            Months = (byte)dateTime.Month;
            Years = (byte)(dateTime.Year - 2000);
        }

        public string SecondsBitString
        {
            // The widths match the packed layout in FillSettings. Seconds use six bits here, so 5
            // seconds prints as "000101".
            get { return Convert.ToString(Seconds, 2).PadLeft(6, '0'); }
        }

        public string MinutesBitString
        {
            get { return Convert.ToString(Minutes, 2).PadLeft(6, '0'); }
        }

        public string HoursBitString
        {
            get { return Convert.ToString(Hours, 2).PadLeft(5, '0'); }
        }

        public string DaysBitString
        {
            get { return Convert.ToString(Days, 2).PadLeft(5, '0'); }
        }

        public string MonthsBitString
        {
            get { return Convert.ToString(Months, 2).PadLeft(4, '0'); }
        }

        public string YearsBitString
        {
            get { return Convert.ToString(Years, 2).PadLeft(6, '0'); }
        }

        public override string ToString()
        {
            return DateTimeString;
        }
    }
}
