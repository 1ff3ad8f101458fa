/*
 * Lets the user pick one of an enum setting's possible values, each listed with its description,
 * with the current value preselected; GetValue returns the pick as a byte, or BadEntry's result
 * when nothing is chosen.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма выбора значения настройки-перечисления из её возможных значений.
    /// </summary>
    public class FrmSetEnumValue : FrmSetValueBase
    {
        private readonly ComboBox cbxValue = new ComboBox { Name = "cbxValue", DropDownStyle = ComboBoxStyle.DropDownList };

        public FrmSetEnumValue(Setting setting)
            : base(new List<Setting> { setting })
        {
            EnumSetting enumSetting = (EnumSetting)setting;
            // Items keep the order of the possible values, so a selected index maps back to its
            // value at the same index; the descriptions list is read at every index and must be at
            // least as long.
            for (int i = 0; i < enumSetting.LstOfPossibleValues.Count; i++)
                cbxValue.Items.Add(enumSetting.LstOfPossibleValues[i] + " - " + enumSetting.LstOfValuesDescriptions[i]);
            // A value outside the list selects nothing.
            cbxValue.SelectedIndex = setting.HasCurrentValue ? enumSetting.LstOfPossibleValues.IndexOf(enumSetting.CurrentValue) : -1;
            SetEditor(cbxValue, 24);
        }

        protected override object GetValue()
        {
            if (cbxValue.SelectedIndex < 0)
                return BadEntry("Выберите значение.");
            // Enum values are held in one byte (Setting.SetDefaultValue).
            return (byte)((EnumSetting)Setting).LstOfPossibleValues[cbxValue.SelectedIndex];
        }

        protected override void ClearValue()
        {
            cbxValue.SelectedIndex = -1;
        }
    }
}
