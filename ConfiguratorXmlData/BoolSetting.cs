/*
 * Holds a boolean setting in the base class's untyped value fields, reading them back through
 * GetBoolValue and writing them through the typed DefaultValue and RealValue properties. For
 * display, StringCurrentValue puts 1 or 0 before the matching state text. The text saved to file
 * is the plain CurrentValue, or "###" when HasCurrentValue is false. Copy builds a new instance
 * with the same identity, both state texts and the chart flag, but does not carry the current
 * value over.
 */
using System;

namespace ConfiguratorXmlData
{
    /// <summary>
    /// Boolean setting shown as 1 or 0 with an optional text for each state.
    /// </summary>
    [Serializable]
    public class BoolSetting : Setting
    {
        public BoolSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.BoolType)
        {
            // Default texts; an empty text shows only the digit.
            FalseValueDescription = "false";
            TrueValueDescription = "true";
        }

        public string FalseValueDescription { get; set; }

        public string TrueValueDescription { get; set; }

        public bool DefaultValue
        {
            get { return GetBoolValue(_defaultValue); }
            set { _defaultValue = value; }
        }

        public bool RealValue
        {
            get { return GetBoolValue(_realValue); }
            set { _realValue = value; }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        /// <summary>
        /// DefaultValue is copied through its typed property, so the copy receives the value as
        /// GetBoolValue returns it rather than the raw stored object.
        /// </summary>
        public override Setting Copy()
        {
            var copy = new BoolSetting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                FalseValueDescription = FalseValueDescription,
                TrueValueDescription = TrueValueDescription,
                ShowChart = ShowChart,
                ReadModbusCommand = ReadModbusCommand
            };
            return copy;
        }

        public override string StringCurrentValue
        {
            get
            {
                // A null current value shows the no-value text. For example, true with
                // TrueValueDescription "on" displays "1 - on", and false with a null description
                // displays "0".
                if (_currentValue == null)
                    return "Нет значения";
                else
                    return GetBoolValue(_currentValue)
                        ? (!string.IsNullOrEmpty(TrueValueDescription) ? "1 - " + TrueValueDescription : "1")
                        : (!string.IsNullOrEmpty(FalseValueDescription) ? "0 - " + FalseValueDescription : "0");
            }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                if (HasCurrentValue)
                {
                    // The file gets the plain value text, without the 1/0 form or descriptions
                    // used for display.
                    return CurrentValue.ToString();
                }
                else return "###";
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                // The unit is always empty, so the text with unit is the same as the text without
                // it.
                return StringCurrentValue;
            }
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
