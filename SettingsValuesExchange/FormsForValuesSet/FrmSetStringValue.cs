using System.Collections.Generic;
using System.Linq;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения строковой настройке.
    /// </summary>
    public class FrmSetStringValue : FrmSetValueBase
    {
        public FrmSetStringValue(Setting setting)
            : this(new List<Setting> { setting })
        {
        }

        public FrmSetStringValue(List<Setting> lstSetting)
            : base(lstSetting)
        {
            // PlcCode is the stored text up to its first zero char, empty when there is none.
            tbxValue.Text = ((StringSetting)Setting).PlcCode;
            SetEditor(tbxValue, 22);
        }

        protected override object GetValue()
        {
            if (LstSetting.Cast<StringSetting>().Any(setting => tbxValue.Text.Length > setting.MaxLength))
                return BadEntry("Строка длиннее допустимой.");
            return tbxValue.Text;
        }
    }
}
