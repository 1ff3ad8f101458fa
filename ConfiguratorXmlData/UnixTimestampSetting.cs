/*
 * Keeps an unsigned 32-bit count of seconds in the base class's current value and turns it into a
 * date by adding those seconds to 1970-01-01. StringCurrentValue and CurrentDateTimeValue repeat
 * the same conversion. The first formats the result as day.month.year with time, or as time only
 * when UseTimeOnly is set. The second returns the DateTime itself. The text saved to file always
 * uses the full date-and-time form. The default is described by DefaultValueType and
 * DefaulDateTimeValue, while DefaultValue and StringDefaultValue are always empty strings.
 */
using System;

namespace ConfiguratorXmlData
{
    /// <summary>
    /// Setting whose value is a 32-bit count of seconds since 1970-01-01, shown as a date and time.
    /// </summary>
    [Serializable]
    public class UnixTimestampSetting : Setting
    {
        public UnixTimestampSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.UnixTimestamp)
        {
            // A new setting starts with no default: the type is Absent and DefaulDateTimeValue is
            // DateTime.MinValue.
            DefaultValueType = DateTimeDefaultValueType.Absent;

            DefaulDateTimeValue = new DateTime();
        }

        public DateTimeDefaultValueType DefaultValueType { get; set; }

        public DateTime DefaulDateTimeValue { get; set; }

        /// <summary>
        /// This flag affects only StringCurrentValue. The saved text and CurrentDateTimeValue
        /// ignore it.
        /// </summary>
        public Boolean UseTimeOnly { get; set; }

        public string DefaultValue
        {
            get { return string.Empty; }
        }

        public UInt32 CurrentValue
        {
            // There is no setter here, so the value arrives only through the base class.
            get { return GetUInt32Value(_currentValue); }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue != null)
                {
                    UInt32 timestamp = GetUInt32Value(_currentValue);

                    // The epoch is built with DateTimeKind.Unspecified, so the result is shown as
                    // it stands, with no time-zone conversion.
                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    // An unsigned 32-bit count reaches 2106 at most, so AddSeconds stays in range.
                    // Example: 86400 gives 02.01.1970 00:00:00.
                    DateTime unixTime = epoch.AddSeconds(timestamp);

                    // With UseTimeOnly set, 3661 seconds shows only as 01:01:01. Without it, the
                    // date is shown before the time.
                    if (UseTimeOnly)
                        return unixTime.ToString("HH:mm:ss");
                    else
                        return unixTime.ToString("dd.MM.yyyy HH:mm:ss");
                }
                else
                    return "Нет значения"; ;
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                return StringCurrentValue;
            }
        }

        public DateTime? CurrentDateTimeValue
        {
            get
            {
                if (_currentValue != null)
                {
                    UInt32 timestamp = GetUInt32Value(_currentValue);

                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    // Returns the same DateTime that StringCurrentValue formats, but without the
                    // time-only choice, and null when no value has been read.
                    return epoch.AddSeconds(timestamp);
                }
                else
                    return null;
            }
        }

        public override string StringDefaultValue
        {
            // The default is never rendered as text, even when DefaultValueType and
            // DefaulDateTimeValue describe one.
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
                    // Relies on HasCurrentValue being true only when _currentValue is set,
                    // otherwise .Value throws.
                    return CurrentDateTimeValue.Value.ToString("dd.MM.yyyy HH:mm:ss");
                }
                else return "###";
            }
        }

        /// <summary>
        /// The current value and UseTimeOnly are not copied.
        /// </summary>
        public override Setting Copy()
        {
            // DefaulDateTimeValue is a DateTime struct, so the copy gets its own value rather than
            // a shared reference.
            var copy = new UnixTimestampSetting(Id, ModbusAddress, Name, Description, AccessLevel)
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
                // This setting has no unit, and values assigned to SettingUnit are discarded.
                return string.Empty;
            }

            set
            { }
        }
    }
}
