/*
 * Represents a signed 8-bit setting built on IntSetting, reading the base class's untyped fields
 * as SByte through GetSInt8Value. The current value is shown as decimal, two-digit hex or binary
 * according to ValueDisplayFormat. StringCurrentValueWithUnit adds Unit after it when the unit
 * holds visible text. The text saved to file is always the plain decimal value, or "###", whatever
 * the display format. BytesAmount reports one byte, and SettingUnit reads and writes Unit.
 */
using System;

namespace ConfiguratorXmlData
{
    /// <summary>
    /// Signed 8-bit integer setting.
    /// </summary>
    [Serializable]
    public class Sint8Setting : IntSetting
    {
        public Sint8Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Sint8Type)
        {
            // Sets the base class's signed flag, whereas the unsigned 96-bit setting sets it to
            // false.
            _signed = true;
        }

        public SByte CurrentValue
        {
            // No setter here; the current value is only set through the base class.
            get { return GetSInt8Value(_currentValue); }
        }

        public SByte DefaultValue
        {
            get { return GetSInt8Value(_defaultValue); }
            set { _defaultValue = value; }
        }

        public SByte RealValue
        {
            get { return GetSInt8Value(_realValue); }
            set { _realValue = value; }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                if (HasCurrentValue)
                {
                    // Saved in decimal even when the display format is Hex or Bin, so -1 is saved
                    // as "-1".
                    return CurrentValue.ToString();
                }
                else return "###";
            }
        }

        public override Setting Copy()
        {
            // Unlike the other integer settings shown, this copy also keeps ValueDisplayFormat.
            var copy = new Sint8Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                _defaultValue = _defaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ShowChart = ShowChart,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand,
                ValueDisplayFormat = this.ValueDisplayFormat
            };
            return copy;
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null)
                    return "Нет значения";

                // Hex and Bin get "0x" and "0b" prefixes. Any other format falls through to plain
                // decimal at the end.
                if (ValueDisplayFormat == ValueDisplayFormat.Hex)
                {
                    string result = CurrentValue.ToString("X");
                    // Hex of SByte uses two's complement, so -1 shows as "0xFF".
                    result = result.PadLeft(2, '0');
                    return result.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ValueDisplayFormat.Bin)
                {
                    // Widening to Int16 sign-extends, so a negative value gives a 16-digit result,
                    // e.g. -1 gives "0b1111111111111111"; only non-negative values fit 8 digits.
                    string result = Convert.ToString((Int16)CurrentValue, 2);
                    // Non-negative values are padded to eight digits, so 5 gives "0b00000101".
                    result = result.PadLeft(8, '0');
                    return result.Insert(0, "0b");
                }

                // Decimal output keeps the sign, so -5 shows as "-5".
                return CurrentValue.ToString();
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                if (_currentValue == null)
                    return "Нет значения";

                // The unit is appended only when it holds non-space text, e.g. "5 mA".
                if (!string.IsNullOrEmpty(SettingUnit) && !string.IsNullOrWhiteSpace(SettingUnit))
                {
                    return string.Format("{0} {1}", StringCurrentValue, SettingUnit);
                }
                else
                {
                    return StringCurrentValue;
                }
            }
        }

        public override int BytesAmount
        {
            // An 8-bit value takes one byte.
            get { return 1; }
        }

        public override string SettingUnit
        {
            get
            {
                // SettingUnit only forwards to Unit, so assigning either one changes the other.
                return Unit;
            }

            set
            {
                Unit = value;
            }
        }
    }
}
