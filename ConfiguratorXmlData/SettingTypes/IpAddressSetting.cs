/*
 * Holds an IPv4 address as one unsigned 32-bit setting value and shows it in dotted form. The
 * typed DefaultValue, RealValue and CurrentValue properties read the stored objects as uint
 * through the base conversion helpers. StringCurrentValue splits the number into four bytes for
 * display, while the file-save text keeps the plain decimal number.
 */
using System;
using System.Text;

namespace ConfiguratorXmlData.SettingTypes
{
    [Serializable]
    public class IpAddressSetting : IntSetting
    {
        public IpAddressSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.IpType)
        {
            // Marks the integer value as unsigned, because an address uses all 32 bits.
            _signed = false;
        }

        public uint DefaultValue
        {
            get { return GetUInt32Value(_defaultValue); }
            set { _defaultValue = value; }
        }

        public uint RealValue
        {
            get { return GetUInt32Value(_realValue); }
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
                    return CurrentValue.ToString();
                }
                return "###";
            }
        }

        public uint CurrentValue
        {
            get { return GetUInt32Value(_currentValue); }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue == null) return "Нет значения";
                StringBuilder ipStrBuilder = new StringBuilder();
                byte[] bytes = BitConverter.GetBytes(Convert.ToUInt32(_currentValue));
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(bytes);
                ipStrBuilder.Append(bytes[0]);
                ipStrBuilder.Append('.');
                ipStrBuilder.Append(bytes[1]);
                ipStrBuilder.Append('.');
                ipStrBuilder.Append(bytes[2]);
                ipStrBuilder.Append('.');
                ipStrBuilder.Append(bytes[3]);
                return ipStrBuilder.ToString();
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get { return StringCurrentValue; }
        }

        /// <summary>
        /// Only the properties listed here carry over. The default goes through the uint setter, so
        /// the copy stores it as a uint.
        /// </summary>
        public override Setting Copy()
        {
            IpAddressSetting newObj = new IpAddressSetting(
                Id,
                ModbusAddress,
                Name,
                Description,
                AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ReadModbusCommand = ReadModbusCommand
            };
            return newObj;
        }

        public override int BytesAmount
        {
            // An address always occupies four bytes.
            get { return 4; }
        }

        public override string SettingUnit
        {
            get { return string.Empty; }
            set { }
        }
    }
}
