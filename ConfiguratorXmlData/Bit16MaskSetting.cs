/*
 * Represents a 16-bit mask setting whose number is mirrored into 16 MaskBit entries, one for each
 * bit position. The constructor creates bits with indexes 0 to 15. Later code reads ListOfBits[i]
 * for i up to 15, so the list must hold exactly those 16 entries. Setting DefaultValue rewrites
 * every bit's DefaultValue. RecalculateBitsOfCurrentValue pushes the stored current value into
 * enabled bits only. Copy reproduces the bit layout and defaults but carries no read value.
 */
using System;
using System.Collections.Generic;
using ConfiguratorXmlData.SettingTypes;

namespace ConfiguratorXmlData
{
    [Serializable]
    public class Bit16MaskSetting : BitMaskSetting
    {
        public Bit16MaskSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel)
            : base(id, modbusAddress, name, description, accessLevel, SettingValueType.Bit16MaskType)
        {
            // Создаём по 16 бит на каждое число
            for (var i = 0; i < 16; i++)
            {
                // Each bit's Index equals its list position. The recalculation methods rely on
                // this when they pick a character of the binary string by Index.
                ListOfBits.Add(new MaskBit(i));
            }
        }

        public ushort DefaultValue
        {
            get { return GetUInt16Value(_defaultValue); }
            set
            {
                _defaultValue = value;
                // Keeps the per-bit defaults in step with the number. Assigning _defaultValue
                // alone would leave ListOfBits showing the old default.
                RecalculateBitsOfDefaultValue();
            }
        }

        public ushort RealValue
        {
            get { return GetUInt16Value(_realValue); }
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
                else return "###";
            }
        }

        public override Setting Copy()
        {
            // DefaultValue is assigned before ListOfBits, so the recalculation runs on the
            // constructor's fresh bits. Those bits are then replaced by copies that already carry
            // the source's bit defaults.
            return new Bit16MaskSetting(Id, ModbusAddress, Name, Description, AccessLevel)
            {
                DefaultValue = DefaultValue,
                GroupId = GroupId,
                DeviceId = DeviceId,
                UpdateInterval = UpdateInterval,
                NoDefaultValue = NoDefaultValue,
                ListOfBits = GetCopyOfBits(),
                ReadModbusCommand = ReadModbusCommand
            };
        }

        private List<MaskBit> GetCopyOfBits()
        {
            List<MaskBit> newBitsList = new List<MaskBit>();

            for (int i = 0; i < 16; i++)
            {
                // MaskBit.Copy leaves CurrentValue null, so the copied bits start unread.
                newBitsList.Add(ListOfBits[i].Copy());
            }

            return newBitsList;
        }

        public override void RecalculateBitsOfDefaultValue()
        {
            // Переводим в двоичный вид
            string binaryNumber = Convert.ToString((UInt16)_defaultValue, 2).PadLeft(16, '0');

            // Выставляем биты для числа по умолчанию
            // По факту идёт разворот в пределах размера перменной от младшего к старшему
            for (int i = 0; i < 16; i++)
            {
                // The binary string puts the most significant bit first, so character 15 - Index
                // holds bit Index. For a default of 5 the string ends in "101": bit 0 reads char
                // 15 = '1', bit 1 reads char 14 = '0', bit 2 reads char 13 = '1'.
                ListOfBits[i].DefaultValue = binaryNumber[15 - ListOfBits[i].Index] == '1';
            }
        }

        public override void RecalculateBitsOfCurrentValue()
        {
            // Without a read value there is nothing to spread into the bits, and unboxing null to
            // UInt16 below would throw.
            if (_currentValue == null) return;

            // Переводим в двоичный вид
            string binaryNumber = Convert.ToString((UInt16)_currentValue, 2).PadLeft(16, '0');

            // Bits that are not Enabled are skipped and keep whatever CurrentValue they already
            // had, which is null for freshly created bits.
            for (int i = 0; i < 16; i++)
            {
                // Рассчитываем значения только для тех, которые не заблокированы
                if (ListOfBits[i].Enabled)
                {
                    // Выставляем биты для текущего числа
                    // По факту идёт разворот в пределах размера перменной от младшего к старшему
                    ListOfBits[i].CurrentValue = binaryNumber[15 - ListOfBits[i].Index] == '1';
                }
            }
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
