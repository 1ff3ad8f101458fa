/*
 * Holds an array of byte values read from the device. The array is sized by Length and displayed
 * as space-separated numbers in decimal or two-digit hex. SetCurrentValue fills it from index 0
 * and flags the setting as read. The values never reach the settings file: the file text is a
 * fixed "###" marker, and Copy keeps the size but not the contents.
 */
using System;
using System.Linq;
using System.Text;

namespace ConfiguratorXmlData
{
    [Serializable]
    public class Uint8ArraySetting : IntSetting
    {
        /// <summary>
        /// Set by the first element write and not reset here, so it shows only that some read took
        /// place.
        /// </summary>
        private bool _hasValues;

        public Uint8ArraySetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Uint8ArrayType)
        {
            // По умолчанию создаём одну ячейку
            _byteCurrentValues = new byte[1];
            _hasValues = false;
        }

        public ushort Length
        {
            get { return (ushort)_byteCurrentValues.Length; }
            set
            {
                // A Length of 0 is ignored, keeping at least one element.
                if (value < 1) return;

                // Увеличиваем
                if (_byteCurrentValues.Length < value)
                {
                    // Growing keeps the existing bytes, and the new ones start at 0.
                    Array.Resize(ref _byteCurrentValues, value);
                }
                // Уменьшаем
                else if (value < _byteCurrentValues.Length)
                {
                    // Shrinking keeps the leading bytes: [7, 8, 9] cut to 2 becomes [7, 8].
                    byte[] newArray = new byte[value];
                    for (int i = 0; i < value; i++)
                    {
                        newArray[i] = _byteCurrentValues[i];
                    }
                    _byteCurrentValues = newArray;
                }
            }
        }

        public bool HasCurrentValue
        {
            get { return _hasValues; }
        }

        /// <summary>
        /// The byte is widened to UInt16 on return, so results stay within 0 to 255.
        /// </summary>
        public UInt16 GetCurrentValue(int index)
        {
            if (index < _byteCurrentValues.Length)
            {
                return _byteCurrentValues[index];
            }
            else
                throw new Exception("Индекс выходит за границы масива");
        }

        public override void SetCurrentValue(object value)
        {
            // Anything other than a byte[] fails the cast. An input longer than Length throws once
            // its index passes the end, after the earlier bytes are stored; bytes beyond a shorter
            // input keep their old values.
            byte[] bytesValue = (byte[])value;
            for (int i = 0; i < bytesValue.Length; i++)
            {
                SetCurrentValue(i, bytesValue[i]);
            }
        }

        public void SetCurrentValue(int index, byte value)
        {
            if (index < _byteCurrentValues.Length)
            {
                _byteCurrentValues[index] = value;
                _hasValues = true;
            }
            else
            {
                throw new Exception("Индекс выходит за границы масива");
            }
        }

        public UInt16 DefaultValue
        {
            get { return GetUInt8Value(_defaultValue); }
            set { _defaultValue = value; }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        public override string StringCurrentValueForSaveInFile
        {
            // Returned for every instance, read or not.
            get { return "###"; }
        }

        public override Setting Copy()
        {
            // The copy has the same Length but zeroed bytes, and its HasCurrentValue is false.
            var copy = new Uint8ArraySetting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                Length = Length,
                NoDefaultValue = NoDefaultValue,
                ReadModbusCommand = ReadModbusCommand
            };
            return copy;
        }

        public override string StringCurrentValue
        {
            get
            {
                if (!_hasValues) return "Нет значения";

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < _byteCurrentValues.Length; i++)
                {
                    builder.Append(GetStringValue(i));
                    // A space goes only between elements, so [1, 200] in decimal reads "1 200".
                    if (i != _byteCurrentValues.Length - 1)
                    {
                        builder.Append(" ");
                    }
                }
                return builder.ToString();
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                return StringCurrentValue;
            }
        }

        public string GetStringValue(int index)
        {
            if (index >= _byteCurrentValues.Length) throw new Exception("Индекс выходит за границы масива");

            if (ValueDisplayFormat == ValueDisplayFormat.Hex)
            {
                // Padding to 2 digits gives every byte the same width, so 10 becomes "0x0A" and
                // 255 becomes "0xFF".
                string result = _byteCurrentValues[index].ToString("X");
                result = result.PadLeft(2, '0');
                return result.Insert(0, "0x");
            }
            else if (ValueDisplayFormat == ValueDisplayFormat.Dec)
            {
                return _byteCurrentValues[index].ToString();
            }

            // Any display format other than Hex or Dec gives empty text for the byte, though
            // StringCurrentValue still adds its separator.
            return string.Empty;
        }

        public override int BytesAmount
        {
            // Equals the element count, Length.
            get { return Length; }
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
