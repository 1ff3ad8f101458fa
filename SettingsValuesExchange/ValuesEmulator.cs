/*
 * Simulates changing values by moving a Setting's current value one step per call, where the step
 * depends on its declared type. An empty value is seeded with zero, false, the first enum entry or
 * a text with counter 0. Each later call moves it on: integers grow by their size in bytes, floats
 * by 0.1, booleans flip, the text counter rises, enums cycle through their list, and date-time
 * takes the current time. After each write, the helpers stamp LastTimeUpdate with the local time.
 * Repeated calls on one 16-bit setting give 0, 2, 4 and so on.
 */
using System;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;

namespace SettingsValuesExchange
{
    public class ValuesEmulator
    {
        /// <summary>
        /// Types not listed in this switch leave both the value and its timestamp untouched.
        /// </summary>
        public void EmulateValue(ref Setting setting)
        {
            switch (setting.Type)
            {
                case SettingValueType.Uint8Type:
                    EmulateUint8(ref setting);
                    break;
                case SettingValueType.Uint16Type:
                    EmulateUint16(ref setting);
                    break;
                case SettingValueType.Uint32Type:
                    EmulateUint32(ref setting);
                    break;
                case SettingValueType.Uint64Type:
                    EmulateUint64(ref setting);
                    break;
                case SettingValueType.Sint8Type:
                    EmulateSint8(ref setting);
                    break;
                case SettingValueType.Sint16Type:
                    EmulateSint16(ref setting);
                    break;
                case SettingValueType.Sint32Type:
                    EmulateSint32(ref setting);
                    break;
                case SettingValueType.Sint64Type:
                    EmulateSint64(ref setting);
                    break;
                case SettingValueType.FloatType:
                    EmulateFloat(ref setting);
                    break;
                case SettingValueType.BoolType:
                    EmulateBool(ref setting);
                    break;
                case SettingValueType.StringType:
                    EmulateString(ref setting);
                    break;
                case SettingValueType.DateTimeType:
                    EmulateDateTime(ref setting);
                    break;
                case SettingValueType.EnumType:
                    EmulateEnum(ref setting);
                    break;
            }
        }

        /// <summary>
        /// Adds 1 on each call; in an unchecked context the byte cast wraps, so 255 becomes 0.
        /// </summary>
        private void EmulateUint8(ref Setting setting)
        {
            if(setting.CurrentValue == null)
            {
                setting.SetCurrentValue((byte)0);
            }
            else
            {
                byte buf = (byte)setting.CurrentValue;              
                setting.SetCurrentValue((byte)(buf+1));
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateUint16(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue((UInt16)0);
            }
            else
            {
                UInt16 buf = (UInt16)setting.CurrentValue;
                // The step is 2 here, 4 for 32-bit and 8 for 64-bit, matching each type's size in
                // bytes; in an unchecked context 65534 + 2 wraps to 0.
                setting.SetCurrentValue((UInt16)(buf + 2));
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateUint32(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue((UInt32)0);
            }
            else
            {
                UInt32 buf = (UInt32)setting.CurrentValue;
                // buf + 4 is already uint arithmetic, so no cast is needed, and in an unchecked
                // context the sum wraps past 4294967295.
                setting.SetCurrentValue(buf + 4);
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateUint64(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue((UInt64)0);
            }
            else
            {
                UInt64 buf = (UInt64)setting.CurrentValue;
                setting.SetCurrentValue(buf + 8);
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateSint8(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue((sbyte)0);
            }
            else
            {
                sbyte buf = (sbyte)setting.CurrentValue;
                // After the cast, a signed 8-bit value wraps from 127 to -128 in an unchecked
                // context.
                setting.SetCurrentValue((sbyte)(buf + 1));
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateSint16(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue((Int16)0);
            }
            else
            {
                Int16 buf = (Int16)setting.CurrentValue;
                setting.SetCurrentValue((Int16)(buf + 2));
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateSint32(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                // The literal 0 is an int, which matches the Int32 cast used on later calls.
                setting.SetCurrentValue(0);
            }
            else
            {
                Int32 buf = (Int32)setting.CurrentValue;
                setting.SetCurrentValue(buf + 4);
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateSint64(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue((Int64)0);
            }
            else
            {
                Int64 buf = (Int64)setting.CurrentValue;
                setting.SetCurrentValue(buf + 8);
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateBool(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue(false);
            }
            else
            {
                bool buf = (bool)setting.CurrentValue;
                // Toggles on each call, giving false, true, false and so on.
                setting.SetCurrentValue(!buf);
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateFloat(ref Setting setting)
        {
            if (setting.CurrentValue == null)
            {
                setting.SetCurrentValue(0.0f);
            }
            else
            {
                Single buf = (Single)setting.CurrentValue;
                // 0.1 is not exact in float, so repeated additions drift, and ten steps from 0
                // need not give exactly 1.0.
                setting.SetCurrentValue(buf + 0.1f);
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateString(ref Setting setting)
        {
            // The text is stored as code page 1251 bytes, and the prefix "Строка " is seven
            // characters, which the Substring(7) below relies on.
            if (!setting.HasCurrentValue)
            {
                setting.SetCurrentValue(System.Text.Encoding.GetEncoding(1251).GetBytes("Строка 0"));
            }
            else
            {
                string buf = setting.StringCurrentValue;
                // Takes everything after the seven-character prefix as the counter: "Строка 5"
                // yields "5", and the next value is "Строка 6". A text shorter than seven
                // characters, or with a non-numeric tail, makes Substring or int.Parse throw.
                string sbuf = buf.Substring(7, buf.Length - 7);
                setting.SetCurrentValue(System.Text.Encoding.GetEncoding(1251).GetBytes("Строка " + (int.Parse(sbuf) + 1)));
            }
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateDateTime(ref Setting setting)
        {
            // Keeps no counter; each call wraps the current local time in the setting's date-time
            // type.
            setting.SetCurrentValue(new TorrelorNexusDateTime(System.DateTime.Now));
            setting.LastTimeUpdate = DateTime.Now;
        }

        private void EmulateEnum(ref Setting setting)
        {


            // Only EnumSetting instances can be cycled, and any other setting returns before the
            // timestamp is set.
            EnumSetting eSetting = setting as EnumSetting;

            if (eSetting == null)
            {
                return;
            }

            // An empty value is seeded with the first allowed entry, provided the list has any
            // entries.
            if (setting.CurrentValue == null
                && eSetting.LstOfPossibleValues.Count > 0)
            {
                setting.SetCurrentValue(eSetting.LstOfPossibleValues[0]);
            }
            else
            {
                // Finds the current value in the allowed list and moves to the next entry,
                // wrapping from last to first, so with [3, 7, 9] a value of 9 gives 3. A value
                // missing from the list is left as is, but its timestamp is still updated.
                int index = eSetting.LstOfPossibleValues.IndexOf((int)eSetting.CurrentValue);
                if (index != -1)
                {
                    if (index == eSetting.LstOfPossibleValues.Count - 1)
                    {
                        index = 0;
                    }
                    else
                    {
                        index++;
                    }
                    setting.SetCurrentValue(eSetting.LstOfPossibleValues[index]);
                }
            }
            setting.LastTimeUpdate = DateTime.Now;
        }



    }
}
