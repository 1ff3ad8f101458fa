using System;
using ConfiguratorXmlData;

namespace ConfiguratorLpg.Extensions
{
    public static class TorrelorNexusDateTimeExtensions
    {
        /// <summary>
        /// The value's time of day on today's date. A unit may hold zero date fields, which no
        /// DateTimePicker accepts, so the date fields are not used.
        /// </summary>
        public static DateTime ConvertToTime(this TorrelorNexusDateTime value)
        {
            return DateTime.Today.Add(new TimeSpan(value.Hours, value.Minutes, value.Seconds));
        }
    }
}
