/*
 * Models a setting whose value is picked from a fixed list of integers, each paired with a text
 * description. The values and descriptions live in two parallel lists that AddPossibleValue fills
 * together. Display text is built by finding the current value in the value list and reading the
 * description at the same index. When there is no match, an optional shared fallback description
 * is used instead.
 */
using System;
using System.Collections.Generic;

namespace ConfiguratorXmlData.SettingTypes
{
    [Serializable]
    public class EnumSetting : Setting
    {
        public EnumSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.EnumType)
        {
            LstOfPossibleValues = new List<int>();
            LstOfValuesDescriptions = new List<string>();
            ValueDisplayFormat = ValueDisplayFormat.Dec;
            HasAbsentValue = false;
            AbsentValueDescription = string.Empty;
        }

        public ValueDisplayFormat ValueDisplayFormat { get; set; }

        /// <summary>
        /// Parallel to LstOfValuesDescriptions: the description for the value at index i sits at
        /// index i of the other list, so both lists must be changed together.
        /// </summary>
        public List<int> LstOfPossibleValues { get; set; }
        public List<string> LstOfValuesDescriptions { get; set; }
        public bool HasAbsentValue { get; set; }
        public string AbsentValueDescription { get; set; }

        /// <summary>
        /// Hides the base DefaultValue. The getter parses the stored object's text as a byte, so a
        /// stored value outside 0..255, a non-numeric one or a null one throws instead of
        /// returning.
        /// </summary>
        public new object DefaultValue
        {
            get { return byte.Parse(_defaultValue.ToString()); }
            set { _defaultValue = value; }
        }

        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                if (HasCurrentValue)
                {
                    return _currentValue.ToString();
                }
                else
                {
                    // "###" marks a missing value in the saved file in place of a number.
                    return "###";
                }
            }
        }

        public void AddPossibleValue(int value, string stringValue)
        {
            LstOfPossibleValues.Add(value);
            LstOfValuesDescriptions.Add(stringValue);
        }

        public byte CurrentValue
        {
            get { return GetUInt8Value(_currentValue); }
        }

        public override string StringCurrentValue
        {
            get
            {
                if (_currentValue != null)
                {
                    // Example: a current value of 10 gives "0x0A" in Hex, padded to at least two
                    // digits, or "10" in Dec. A value of 300 in Hex gives "0x12C", since padding
                    // never truncates.
                    var val = Convert.ToInt32(_currentValue);
                    string strVal = string.Empty;
                    if (ValueDisplayFormat == ValueDisplayFormat.Hex)
                    {
                        strVal = "0x" + val.ToString("X").PadLeft(2, '0');
                    }
                    else if (ValueDisplayFormat == ValueDisplayFormat.Dec)
                    {
                        strVal = val.ToString();
                    }

                    // If 10 is at index 1 of the value list and its description is "Auto", the
                    // result is "0x0A - Auto". An unlisted value falls back to the absent-value
                    // text, then to the bare number.
                    var index = LstOfPossibleValues.IndexOf(int.Parse(_currentValue.ToString()));
                    if (index>-1)
                        return strVal + " - " + LstOfValuesDescriptions[index];
                    if (HasAbsentValue)
                        return strVal + " - " + AbsentValueDescription;
                    return strVal;
                }

                return "Нет значения";
            }
        }

        public override string StringCurrentValueWithUnit
        {
            get { return StringCurrentValue; }
        }

        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }

        public override Setting Copy()
        {
            // The copy gets its own value and description lists, so editing one object's lists
            // leaves the other's alone.
            EnumSetting newObj = new EnumSetting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                _defaultValue = _defaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                ValueDisplayFormat = ValueDisplayFormat,
                HasAbsentValue = HasAbsentValue,
                AbsentValueDescription = AbsentValueDescription,
                LstOfPossibleValues = new List<int>(LstOfPossibleValues),
                LstOfValuesDescriptions = new List<string>(LstOfValuesDescriptions),
                NoDefaultValue = NoDefaultValue,
                ReadModbusCommand = ReadModbusCommand
            };
            return newObj;
        }

        public override string SettingUnit
        {
            get { return string.Empty; }
            set { }
        }
    }
}
