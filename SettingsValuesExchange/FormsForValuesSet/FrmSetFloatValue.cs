using System.Collections.Generic;
using System.Globalization;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения настройке с плавающей точкой.
    /// </summary>
    public class FrmSetFloatValue : FrmSetIntegerValue
    {
        public FrmSetFloatValue(Setting setting, bool flag)
            : base(setting, flag)
        {
        }

        public FrmSetFloatValue(List<Setting> lstSetting)
            : base(lstSetting)
        {
        }

        /// <summary>
        /// Comma and dot both pass as the decimal mark, as TextBoxInputCheck lets either be typed.
        /// </summary>
        protected override object Parse(string text)
        {
            return float.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        protected override bool OutOfRange(double number, Setting setting)
        {
            FloatSetting floatSetting = (FloatSetting)setting;
            return number < floatSetting.MinValue || number > floatSetting.MaxValue;
        }
    }
}
