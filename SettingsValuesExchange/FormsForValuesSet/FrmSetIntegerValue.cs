using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения целочисленной настройке любой ширины и знака.
    /// </summary>
    public class FrmSetIntegerValue : FrmSetValueBase
    {
        /// <param name="flag">Every caller passes false; no use of it is known, so it changes nothing.</param>
        public FrmSetIntegerValue(Setting setting, bool flag)
            : this(new List<Setting> { setting })
        {
        }

        public FrmSetIntegerValue(List<Setting> lstSetting)
            : base(lstSetting)
        {
            // The decimal text of the typed value.
            tbxValue.Text = Setting.HasCurrentValue ? Setting.StringCurrentValueForSaveInFile : string.Empty;
            SetEditor(tbxValue, 22);
        }

        protected override object GetValue()
        {
            return TryParse(() =>
            {
                object value = Parse(tbxValue.Text.Trim());
                // Every setting of the list bounds the value by its own MinValue and MaxValue; an
                // unset bound compares false.
                double number = double.Parse(value.ToString());
                if (LstSetting.Any(setting => OutOfRange(number, setting)))
                    throw new OverflowException();
                return value;
            });
        }

        /// <summary>
        /// The typed value of the setting's width; a number too wide throws OverflowException.
        /// </summary>
        protected virtual object Parse(string text)
        {
            switch (Setting.Type)
            {
                case SettingValueType.Uint8Type:
                    return byte.Parse(text);
                case SettingValueType.Uint16Type:
                    return ushort.Parse(text);
                case SettingValueType.Uint32Type:
                    return uint.Parse(text);
                case SettingValueType.Uint64Type:
                    return ulong.Parse(text);
                case SettingValueType.Sint8Type:
                    return sbyte.Parse(text);
                case SettingValueType.Sint16Type:
                    return short.Parse(text);
                case SettingValueType.Sint32Type:
                    return int.Parse(text);
                default:
                    return long.Parse(text);
            }
        }

        protected virtual bool OutOfRange(double number, Setting setting)
        {
            IntSetting intSetting = (IntSetting)setting;
            return number < intSetting.MinValue || number > intSetting.MaxValue;
        }
    }
}
