using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения логической настройке.
    /// </summary>
    public class FrmSetBoolValue : FrmSetValueBase
    {
        private readonly CheckBox chbValue = new CheckBox { Name = "chbValue" };

        /// <param name="flag">Every caller passes false; no use of it is known, so it changes nothing.</param>
        public FrmSetBoolValue(Setting setting, bool flag)
            : this(new List<Setting> { setting })
        {
        }

        public FrmSetBoolValue(List<Setting> lstSetting)
            : base(lstSetting)
        {
            chbValue.Text = ((BoolSetting)Setting).TrueValueDescription;
            chbValue.Checked = Setting.HasCurrentValue && Convert.ToBoolean(Setting.CurrentValue);
            SetEditor(chbValue, 24);
        }

        protected override object GetValue()
        {
            return chbValue.Checked;
        }

        protected override void ClearValue()
        {
            chbValue.Checked = false;
        }
    }
}
