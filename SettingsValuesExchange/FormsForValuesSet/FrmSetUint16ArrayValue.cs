/*
 * Edits a 16-bit word array setting in a two-column grid, one row per element, with a read-only
 * index column. AddRows fills the rows. On apply, GetValue commits the edit and passes the trimmed
 * value cells to the virtual Parse inside TryParse, so a bad cell shows a message and the dialog
 * stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения настройке-массиву 16-битных слов: по строке на элемент.
    /// </summary>
    public class FrmSetUint16ArrayValue : FrmSetValueBase
    {
        private readonly DataGridView dgvValues = new DataGridView { Name = "dgvValues", AllowUserToAddRows = false,
            AllowUserToDeleteRows = false, RowHeadersVisible = false, BackgroundColor = Color.White };

        public FrmSetUint16ArrayValue(Setting setting)
            : base(new List<Setting> { setting })
        {
            dgvValues.Columns.Add("Column1", "Элемент");
            dgvValues.Columns.Add("Column2", "Значение");
            dgvValues.Columns[0].ReadOnly = true;
            SetEditor(dgvValues, 200);
            // FrmSetUint8ArrayValue adds the rows of its own setting.
            Uint16ArraySetting arraySetting = setting as Uint16ArraySetting;
            // When the setting is not a Uint16ArraySetting, as gives null and no rows are added
            // here; the derived form adds them.
            if (arraySetting != null)
                AddRows(arraySetting.Length, arraySetting.GetCurrentValue);
        }

        protected void AddRows(int length, Func<int, ushort> getCurrentValue)
        {
            for (int i = 0; i < length; i++)
                dgvValues.Rows.Add(i, Setting.HasCurrentValue ? getCurrentValue(i).ToString() : "0");
        }

        protected override object GetValue()
        {
            dgvValues.EndEdit();
            return TryParse(() => Parse(dgvValues.Rows.Cast<DataGridViewRow>()
                .Select(row => Convert.ToString(row.Cells[1].Value).Trim()).ToArray()));
        }

        protected virtual object Parse(string[] cells)
        {
            // An empty cell throws FormatException and a value above 65535 throws
            // OverflowException; TryParse turns both into messages.
            return cells.Select(cell => ushort.Parse(cell)).ToArray();
        }

        protected override void ClearValue()
        {
            foreach (DataGridViewRow row in dgvValues.Rows)
                row.Cells[1].Value = "0";
        }
    }
}
