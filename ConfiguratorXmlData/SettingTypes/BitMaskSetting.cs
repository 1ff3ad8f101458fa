/*
 * Shares the bit-list handling of mask settings. It owns ListOfBits, sets how many bits are shown
 * from the value type, and formats the current value as one line per enabled bit. Subclasses
 * define how a raw value is split into bits. SetCurrentValue stores the raw value and then calls
 * that split.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ConfiguratorXmlData.SettingTypes
{
    [Serializable]
    public abstract class BitMaskSetting : Setting
    {
        public List<MaskBit> ListOfBits { get; set; }
        private int _bitsAmount;
        protected BitMaskSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel, SettingValueType valueType) : base(id, modbusAddress, name, description, accessLevel, valueType)
        {
            ListOfBits = new List<MaskBit>();
            // Any value type other than Bit8MaskType is treated as sixteen bits, and ListOfBits
            // must then hold at least that many entries.
            _bitsAmount = (valueType == SettingValueType.Bit8MaskType  ? 8 : 16);
        }

        public override string StringCurrentValue
        {
            get {
                // A fixed text is returned when no current value exists.
                if (_currentValue == null) return "Нет значения";
                var builder = new StringBuilder();
                
                    for (int i = 0; i < _bitsAmount; i++)
                    {
                        // Bits that are disabled or have no current value are left out. For
                        // example, if bit 0 is true with the description Pump and bit 1 is false
                        // with no description, the output starts with 1 - Pump and then 0 on the
                        // next line.
                        if (ListOfBits[i].Enabled && ListOfBits[i].CurrentValue != null)
                        {
                            builder.Append((bool)ListOfBits[i].CurrentValue ? "1" : "0");                            
                            if (string.IsNullOrEmpty(ListOfBits[i].Description))
                            { builder.Append(""); }
                            else
                            {
                                builder.Append(" - ");
                                builder.Append(ListOfBits[i].Description);
                            }
                            // The line break depends on the bit's index, not on whether later bits
                            // are printed. A break therefore follows the last printed line when
                            // higher bits are skipped.
                            if (i != (_bitsAmount - 1)) builder.AppendLine();
                        }
                    }
                    return builder.ToString();
                }
        }

        public override string StringCurrentValueWithUnit
        {
            get
            {
                // Mask values carry no unit, so this is the same as StringCurrentValue.
                return StringCurrentValue;
            }
        }
        public override void SetCurrentValue(object value)
        {
            _currentValue = value;
            // The raw value must be stored first, because the subclass reads it when splitting it
            // into bits.
            RecalculateBitsOfCurrentValue();
        }
        public abstract void RecalculateBitsOfDefaultValue();
        public abstract void RecalculateBitsOfCurrentValue();
        
    }
   
}
