/*
 * Implements an eight-bit mask setting whose byte value is mirrored into eight MaskBit entries,
 * indexed 0 to 7, so each bit can be shown and edited on its own. Setting DefaultValue re-derives
 * every bit's default. A current value set through the base SetCurrentValue re-derives only the
 * enabled bits. Copy rebuilds the setting with deep copies of its bits.
 */
using System;
using System.Collections.Generic;

namespace ConfiguratorXmlData.SettingTypes
{
    [Serializable]
    public class Bit8MaskSetting : BitMaskSetting
    {
        public Bit8MaskSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel) : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Bit8MaskType)
        {
            // Bit i gets Index i, which the RecalculateBits methods treat as its position counted
            // from the least significant end.
            for (int i = 0; i < 8; i++)
            {
                ListOfBits.Add(new MaskBit(i));
            }
        }

        public byte DefaultValue
        {
            get { return GetUInt8Value(_defaultValue); }
            // Storing the raw default refreshes the per-bit defaults at once, so ListOfBits stays
            // in line with DefaultValue.
            set {  _defaultValue = value;
                   RecalculateBitsOfDefaultValue();
            }
        }

       
        public byte RealValue
        {
            get { return GetUInt8Value(_realValue); }
            // Unlike DefaultValue, this setter leaves ListOfBits untouched.
            set
                { _realValue = value;}
        }
        public override string StringDefaultValue
        {
            get
            {
                return DefaultValue.ToString();
            }
        }
        public override string StringCurrentValueForSaveInFile
        {
            get
            {
                // When no current value has been read, the fixed text ### is written in its place.
                if (HasCurrentValue)
                {
                    return CurrentValue.ToString();
                }

                else return "###";
            }
        }

        public override Setting Copy()
        {
            // Object initializer assignments run in order. DefaultValue first recalculates the
            // constructor's fresh bits, then ListOfBits replaces them with copies of this
            // setting's bits. The current value is not carried over.
            return new Bit8MaskSetting(Id, ModbusAddress, Name, Description, AccessLevel)
                                {
                                    DefaultValue = DefaultValue, GroupId = GroupId,
                                    DeviceId = DeviceId, UpdateInterval = UpdateInterval, NoDefaultValue = NoDefaultValue,
                                    ListOfBits = GetCopyOfBits(), ReadModbusCommand = ReadModbusCommand
                                };
        }

        /// <summary>
        /// Expects ListOfBits to hold at least eight entries, and copies each MaskBit through its
        /// own Copy method.
        /// </summary>
        private List<MaskBit> GetCopyOfBits()
        {
            List<MaskBit> list = new List<MaskBit>();
            for (int i = 0; i < 8; i++)
            {
                list.Add(ListOfBits[i].Copy());
            }
            return list;
        }
        public override void RecalculateBitsOfDefaultValue()
        {
            // The byte becomes an eight-character binary string with the most significant bit
            // first, so the character for the bit with Index n sits at position 7 - n. For
            // example, a default of 5 gives 00000101, which makes bits 0 and 2 true and the rest
            // false.
            string str = Convert.ToString((byte)_defaultValue, 2).PadLeft(8,'0');
            for (int i = 0; i < 8; i++)
            {
                ListOfBits[i].DefaultValue = (str[7 - ListOfBits[i].Index] == '1');
            }
        }
        public override void RecalculateBitsOfCurrentValue()
        {
            // A null current value leaves the bits as they were.
            if (_currentValue != null)
            {
                string str = Convert.ToString((byte)_currentValue, 2).PadLeft(8,'0');
                for (int i = 0; i < 8; i++)
                {
                    // Disabled bits keep their previous CurrentValue.
                    if (ListOfBits[i].Enabled) {
                        ListOfBits[i].CurrentValue = (str[7 - ListOfBits[i].Index] == '1');
                    }
                }
            }
        }

        /// <summary>
        /// Mask settings have no unit, and assignments are ignored.
        /// </summary>
        public override string SettingUnit { get { return string.Empty; } set { }}
    }
}
