using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения настройке даты и времени.
    /// </summary>
    public class FrmSetDateTimeValue : FrmSetValueBase
    {
        // The unit counts years from 2000 in 6 bits.
        private readonly DateTimePicker dtpValue = new DateTimePicker { Name = "dtpValue",
            Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm:ss",
            MinDate = new DateTime(2000, 1, 1), MaxDate = new DateTime(2063, 12, 31, 23, 59, 59) };

        public FrmSetDateTimeValue(Setting setting)
            : this(new List<Setting> { setting })
        {
        }

        public FrmSetDateTimeValue(List<Setting> lstSetting)
            : base(lstSetting)
        {
            // No value, or one that is no valid date, starts from now.
            dtpValue.Value = ((DateTimeSetting)Setting).CurrentDateTimeValue ?? DateTime.Now;
            SetEditor(dtpValue, 22);
        }

        protected override object GetValue()
        {
            return new TorrelorNexusDateTime(dtpValue.Value);
        }

        protected override void ClearValue()
        {
            dtpValue.Value = DateTime.Now;
        }
    }
}
