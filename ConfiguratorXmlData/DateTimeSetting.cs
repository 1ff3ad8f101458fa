/*
 * Holds a date-time setting whose raw current value is turned into a TorrelorNexusDateTime for
 * display, or into a DateTime on request. The default is described only by DefaultValueType and
 * DefaulDateTimeValue, and the string default members return empty text. UseTimeOnly switches the
 * on-screen text to the time part, while the file text always uses the full date and time.
 */
using System;

namespace ConfiguratorXmlData
{
    /// <summary>
    /// Date-time setting whose read value is a TorrelorNexusDateTime; the default is described by
    /// DefaultValueType and DefaulDateTimeValue.
    /// </summary>
    [Serializable]
    public class DateTimeSetting : Setting
    {
        public DateTimeSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.DateTimeType)
        {
            DefaultValueType = DateTimeDefaultValueType.Absent;

            // new DateTime() is DateTime.MinValue; it is the value held while DefaultValueType is
            // Absent.
            DefaulDateTimeValue = new DateTime();
        }

        public DateTimeDefaultValueType DefaultValueType { get; set; }

        public DateTime DefaulDateTimeValue { get; set; }

        public Boolean UseTimeOnly { get; set; }

        public TorrelorNexusDateTime CurrentValue
        {
            get { return GetTorrelorNexusDateTime(_currentValue); }
            set { _currentValue = value; }
        }

        public DateTime? CurrentDateTimeValue
        {
            get
            {
                try
                {
                    TorrelorNexusDateTime currentValue = GetTorrelorNexusDateTime(_currentValue);

                    if (currentValue == null) return null;

                    // Years is treated as an offset from 2000, so Years = 7 gives year 2007.
                    return new DateTime(currentValue.Years + 2000
                        , currentValue.Months, currentValue.Days
                        , currentValue.Hours, currentValue.Minutes, currentValue.Seconds);
                }
                catch (Exception)
                {
                    // Any field out of range for DateTime, such as Months = 0 or Days = 31 in a
                    // 30-day month, makes the constructor throw. Any exception from reading the
                    // raw value is also caught here, and the property then reports no value
                    // instead of propagating the error.
                    return null;
                }
            }
        }

        public string DefaultValue
        {
            get { return string.Empty; }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue != null)
                {
                    // UseTimeOnly affects only this display text; StringCurrentValueForSaveInFile
                    // below ignores it.
                    if (UseTimeOnly)
                        return CurrentValue.TimeString;
                    else
                        return CurrentValue.DateTimeString;
                }
                else
                    return "Нет значения";
            }
        }

        /// <summary>
        /// Date-time values carry no unit, so the text with unit is the same as the plain current
        /// text.
        /// </summary>
        public override string StringCurrentValueWithUnit
        {
            get
            {
                return StringCurrentValue;
            }
        }

        public override string StringDefaultValue
        {
            get
            {
                return string.Empty;
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                if (HasCurrentValue)
                {
                    // File text always uses the full date-and-time string, whatever UseTimeOnly is
                    // set to.
                    return CurrentValue.DateTimeString;
                }
                else return "###";
            }
        }

        public override Setting Copy()
        {
            // The copy starts without a current value. Only the identity, grouping, polling and
            // default fields listed here carry over.
            var copy = new DateTimeSetting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                DefaultValueType = DefaultValueType,
                DefaulDateTimeValue = DefaulDateTimeValue,
                ReadModbusCommand = ReadModbusCommand
            };
            return copy;
        }

        public override string SettingUnit
        {
            get
            {
                return string.Empty;
            }

            set
            { }
        }
    }
}
