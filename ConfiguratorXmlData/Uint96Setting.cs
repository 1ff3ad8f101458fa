/*
 * Holds an unsigned 96-bit value as a BigInteger and shows it in decimal or as a 24-digit hex
 * number. Its value is never written to the settings file, and BytesAmount fixes its size at 12
 * bytes.
 */
using System;
using System.Numerics;

namespace ConfiguratorXmlData
{
    [Serializable]
    public class Uint96Setting : IntSetting
    {
        public Uint96Setting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Uint96Type)
        {
            // Marks the value as unsigned for readers of Signed.
            _signed = false;
        }

        public BigInteger CurrentValue
        {
            get { return GetBigIntegerValue(_currentValue); }
            set { _currentValue = value; }
        }

        public BigInteger DefaultValue
        {
            get { return GetBigIntegerValue(_defaultValue); }
            set { _defaultValue = value; }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get { return "###"; }
        }

        public override Setting Copy()
        {
            // Copies the raw _defaultValue field instead of going through DefaultValue, so the
            // stored object reaches the copy without a BigInteger conversion. The current value is
            // not copied.
            var copy = new Uint96Setting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                _defaultValue = _defaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                Unit = Unit,
                ReadModbusCommand = ReadModbusCommand
            };
            return copy;
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";

                if (ValueDisplayFormat == ValueDisplayFormat.Hex)
                {
                    // BigInteger's "X" format adds a leading 0 when the top digit is 8 or more, so
                    // 255 gives "0FF". Trimming drops that digit and padding restores 24 digits,
                    // so 255 prints as "0x", then 22 zeros, then "FF". Zero trims to empty and
                    // pads to 24 zeros.
                    string result = CurrentValue.ToString("X").TrimStart('0');
                    result = result.PadLeft(24, '0');
                    return result.Insert(0, "0x");
                }
                else if (ValueDisplayFormat == ValueDisplayFormat.Dec)
                {
                    return CurrentValue.ToString();
                }

                // Any display format other than Hex or Dec gives empty text.
                return string.Empty;
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                return StringCurrentValue;
            }
        }

        public override int BytesAmount
        {
            // 96 bits are 12 bytes.
            get { return 12; }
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
