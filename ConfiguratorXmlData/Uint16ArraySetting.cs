/*
 * Holds an array of 16-bit values read from the device. The array is sized by Length and displayed
 * as space-separated numbers in decimal or hex. Values arrive through SetCurrentValue, which
 * writes from index 0 and flags the setting as read. The array never reaches the settings file:
 * its file text is a fixed "###" marker, and Copy carries the size but not the values.
 */
using System;
using System.Linq;
using System.Text;

namespace ConfiguratorXmlData
{
    [Serializable]
    public class Uint16ArraySetting : IntSetting
    {
        /// <summary>
        /// Set on the first element write and not reset here, so it only records that a read
        /// happened.
        /// </summary>
        private bool _hasValues;

        public Uint16ArraySetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Uint16ArrayType)
        {
            // По умолчанию создаём одну ячейку
            _ushortCurrentValues = new ushort[1];
            _hasValues = false;
        }

        public ushort Length
        {
            get { return (ushort)_ushortCurrentValues.Length; }
            set {
                // A Length of 0 is ignored, so at least one element always remains.
                if (value < 1) return;

                // Увеличиваем
                if (_ushortCurrentValues.Length < value)
                {
                    // Elements added by growing start at 0.
                    Array.Resize(ref _ushortCurrentValues, value);
                }
                // Уменьшаем
                else if (value < _ushortCurrentValues.Length)
                {
                    // Shrinking keeps the leading elements: [1, 2, 3] with Length 2 becomes [1,
                    // 2].
                    ushort[] newArray = new ushort[value];
                    for (int i = 0; i < value; i++)
                    {
                        newArray[i] = _ushortCurrentValues[i];
                    }
                    _ushortCurrentValues = newArray;
                }
            }
        }

        public bool HasCurrentValue
        {
            get { return _hasValues; }
        }

        public UInt16 GetCurrentValue(int index)
        {
            if (index < _ushortCurrentValues.Length)
            {
                return _ushortCurrentValues[index];
            }
            else
                throw new Exception("Индекс выходит за границы масива");
        }

        public override void SetCurrentValue(object value)
        {
            // The cast throws InvalidCastException unless a ushort[] is passed. An input longer
            // than Length throws at the first index past the end, after the earlier elements are
            // stored. Elements beyond a shorter input keep their old values.
            ushort[] ushortValue = (ushort[])value;
            for (int i = 0; i < ushortValue.Length; i++)
            {
                SetCurrentValue(i, ushortValue[i]);
            }
        }

        public void SetCurrentValue(int index, ushort value)
        {
            if (index < _ushortCurrentValues.Length)
            {
                _ushortCurrentValues[index] = value;
                _hasValues = true;
            }
            else
            {
                throw new Exception("Индекс выходит за границы масива");
            }
        }

        public UInt16 DefaultValue
        {
            get { return GetUInt16Value(_defaultValue); }
            set { _defaultValue = value; }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        public override string StringCurrentValueForSaveInFile
        {
            // Every instance returns this marker, whether or not values were read.
            get { return "###"; }
        }

        public override Setting Copy()
        {
            // The copy gets the same Length, but its elements are all 0 and HasCurrentValue is
            // false.
            var copy = new Uint16ArraySetting(Id, ModbusAddress, Name, Description, AccessLevel)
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
                for (int i = 0; i < _ushortCurrentValues.Length; i++)
                {
                    builder.Append(GetStringValue(i));
                    // Separators go only between elements, so [10, 255] in decimal reads "10 255".
                    if (i != _ushortCurrentValues.Length - 1)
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
            if (index >= _ushortCurrentValues.Length) throw new Exception("Индекс выходит за границы масива");

            if (ValueDisplayFormat == ValueDisplayFormat.Hex)
            {
                // "X" gives uppercase digits without padding. Padding to 4 digits shows each
                // element as a full 16-bit field, so 10 becomes "0x000A" and 255 becomes "0x00FF".
                string result = _ushortCurrentValues[index].ToString("X");
                result = result.PadLeft(4, '0');
                return result.Insert(0, "0x");
            }
            else if (ValueDisplayFormat == ValueDisplayFormat.Dec)
            {
                return _ushortCurrentValues[index].ToString();
            }

            // A display format other than Hex or Dec gives empty text for the element, which still
            // leaves its separator in StringCurrentValue.
            return string.Empty;
        }

        public override int BytesAmount
        {
            // Equals the number of elements, Length.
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
