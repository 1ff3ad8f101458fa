/*
 * A modal WinForms dialog that lets the user edit a setting's value one bit at a time. The
 * constructor picks a width of 8, 16, 32 or 64 bits from the setting type. It fills the grid with
 * one row per bit, least significant first, and writes the current value's bits into the rows when
 * the setting has one. On Apply, GetBinaryString reads the rows back most significant first, and
 * ValueForSet parses that string into the type kept in _valueType; the result goes into Tag with
 * DialogResult.OK. Escape or Cancel closes the form with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;

namespace SettingsValuesExchange.FormsForValuesSet
{
    /// <summary>
    /// Форма для выставления значения настройки в двоичном виде.
    /// </summary>
    public class FrmSetValueAsBits : Form
    {
        #region Fields

        /// <summary>
        /// Тип значение настройки.
        /// </summary>
        private SettingValueType _valueType;

        private Button btnClearRealValue;
        private Button btnApply;
        private Button btnCancel;
        private RichTextBox rtbDescription;
        private TextBox tbxName;
        private Label label3;
        private Label label2;
        /// <summary>
        /// Holds one row per bit: row i is bit i, with column 0 holding the bit number and column 1
        /// the "0"/"1" text. DisplayCurValue, GetBinaryString and the clear handler all rely on
        /// Rows.Count being the bit width.
        /// </summary>
        private DataGridView dgvBitValues;

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private IContainer components = null;

        private DataGridViewTextBoxColumn Column1;
        /// <summary>
        /// A combo column whose items are the strings "0" and "1", so every value written into it
        /// is one of those strings rather than a number.
        /// </summary>
        private DataGridViewComboBoxColumn Column4;

        #endregion

        /// <summary>
        /// Fills the read-only name and description and keeps the type for ValueForSet. It then
        /// builds the rows before DisplayCurValue runs, because DisplayCurValue indexes rows
        /// counting down from Rows.Count.
        /// </summary>
        public FrmSetValueAsBits(Setting setting)
        {
            InitializeComponent();
            Text = "Присвоение значения настройки";
            tbxName.Text = setting.Name;
            rtbDescription.AppendText(setting.Description);
            _valueType = setting.Type;

            // Byte-sized types and the enum get 8 rows, and the 16-bit types and 16-bit mask get
            // 16. The 32-bit integers, Unix timestamp, packed date-time, IP and float get 32, and
            // the 64-bit integers get 64.
            if (setting.Type == SettingValueType.Uint8Type || setting.Type == SettingValueType.Sint8Type ||
                setting.Type == SettingValueType.EnumType || setting.Type == SettingValueType.Bit8MaskType)
            {
                AddRows(8);
            }
            else if (setting.Type == SettingValueType.Uint16Type || setting.Type == SettingValueType.Sint16Type ||
                     setting.Type == SettingValueType.Bit16MaskType)
            {
                AddRows(16);
            }
            else if (setting.Type == SettingValueType.Uint32Type || setting.Type == SettingValueType.Sint32Type ||
                setting.Type == SettingValueType.UnixTimestamp || setting.Type == SettingValueType.DateTimeType ||
                     setting.Type == SettingValueType.IpType || setting.Type == SettingValueType.FloatType)
            {
                AddRows(32);
            }
            else if (setting.Type == SettingValueType.Uint64Type || setting.Type == SettingValueType.Sint64Type)
            {
                AddRows(64);
            }
            else
            {
                // Any other type gets no rows, and its current value is not displayed.
                Close();
                return;
            }

            DisplayCurValue(setting);
        }

        /// <summary>
        /// Добавление в таблицу данных необходимого кол-ва строк.
        /// </summary>
        /// <param name="bitsAmount">
        /// Кол-во бит.
        /// </param>
        private void AddRows(int bitsAmount)
        {
            // Each new row starts at "0", so a setting without a current value shows all zeros.
            // AddRows appends rows, so a second call would double the count.
            for (int i = 0; i < bitsAmount; i++)
            {
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(dgvBitValues);
                row.Cells[0].Value = i;
                row.Cells[1].Value = @"0";
                dgvBitValues.Rows.Add(row);
            }
        }

        /// <summary>
        /// Отображение в таблице текущего значения. 
        /// </summary>
        private void DisplayCurValue(Setting setting)
        {
            // Without a current value the rows keep the zeros that AddRows wrote.
            if (!setting.HasCurrentValue)
                return;
            // Every branch turns the value into a binary string padded with leading zeros to the
            // row count. Character i, most significant first, goes to row Count - i - 1. For a
            // Uint8 value of 5, "101" pads to "00000101"; i = 0 writes '0' to row 7 and i = 7
            // writes '1' to row 0, so rows 0 and 2 hold "1".
            if (setting.Type == SettingValueType.Uint8Type)
            {
                string binaryString = Convert.ToString(((Uint8Setting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(8, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Uint16Type)
            {
                string binaryString = Convert.ToString(((Uint16Setting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(16, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Uint32Type)
            {
                string binaryString = Convert.ToString(((Uint32Setting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(32, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Uint64Type)
            {
                // Convert.ToString has no ulong overload, so the 64-bit unsigned value goes
                // through a separate converter. Its string is then padded and laid out like the
                // others.
                string binaryString = UlongToBinaryStringConverter.Convert(((Uint64Setting)setting).CurrentValue);
                binaryString = binaryString.PadLeft(64, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Sint8Type)
            {
                // The cast to byte turns a negative value into its two's-complement bits in 8
                // digits: -1 becomes 255, which is "11111111".
                string binaryString = Convert.ToString((byte)((Sint8Setting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(8, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Sint16Type)
            {
                // For a negative short, int or long, Convert.ToString in base 2 already returns
                // the full two's-complement width of 16, 32 or 64 digits. Padding changes nothing
                // there, and the sign bit lands in the top row; the Sint32 and Sint64 branches
                // work the same way.
                string binaryString = Convert.ToString(((Sint16Setting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(16, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Sint32Type)
            {
                string binaryString = Convert.ToString(((Sint32Setting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(32, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Sint64Type)
            {
                string binaryString = Convert.ToString(((Sint64Setting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(64, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.EnumType)
            {
                string binaryString = Convert.ToString(((EnumSetting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(8, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.UnixTimestamp)
            {
                string binaryString = Convert.ToString((long)((UnixTimestampSetting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(32, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.DateTimeType)
            {
                TorrelorNexusDateTime value = ((DateTimeSetting)setting).CurrentValue;
                StringBuilder builder = new StringBuilder();
                // The fields are joined years first, so the years land in the highest rows and the
                // seconds in the lowest. The joined string is then padded on the left to 32
                // digits.
                builder.Append(value.YearsBitString);
                builder.Append(value.MonthsBitString);
                builder.Append(value.DaysBitString);
                builder.Append(value.HoursBitString);
                builder.Append(value.MinutesBitString);
                builder.Append(value.SecondsBitString);
                string binaryString = builder.ToString().PadLeft(32, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.IpType)
            {
                string binaryString = Convert.ToString((long)((IpAddressSetting)setting).CurrentValue, 2);
                binaryString = binaryString.PadLeft(32, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value =
                        binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.Bit8MaskType || setting.Type == SettingValueType.Bit16MaskType)
            {
                // The mask is held as a byte or a ushort; either fits an int.
                string binaryString = Convert.ToString(Convert.ToInt32(setting.CurrentValue), 2);
                // One branch serves both mask sizes, so the pad width comes from the row count,
                // which is 8 or 16.
                binaryString = binaryString.PadLeft(dgvBitValues.Rows.Count, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value = binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
            else if (setting.Type == SettingValueType.FloatType)
            {
                // The float's four bytes are reread as an int, which gives its IEEE 754 bit
                // pattern rather than a numeric conversion. For 1.0f that is 0x3F800000, which
                // sets rows 23 to 29. A negative float gives a negative int, whose base-2 string
                // already has all 32 digits with the sign bit in row 31.
                byte[] bytes = BitConverter.GetBytes(((FloatSetting)setting).CurrentValue);
                int floatBits = BitConverter.ToInt32(bytes, 0);
                string binaryString = Convert.ToString(floatBits, 2);
                binaryString = binaryString.PadLeft(32, '0');
                for (int i = 0; i < binaryString.Length; i++)
                {
                    dgvBitValues.Rows[dgvBitValues.Rows.Count - i - 1].Cells[1].Value =
                        binaryString[i] == '1'
                        ? "1"
                        : "0";
                }
            }
        }

        /// <summary>
        /// Получение двоичной записи интересного нам значения.
        /// </summary>
        /// <returns>
        /// Двоичная запись.
        /// </returns>
        private string GetBinaryString()
        {
            StringBuilder builder = new StringBuilder();
            // Walks from the last row down to row 0, so the string is most significant bit first,
            // the reverse of the layout DisplayCurValue writes. The string's length equals the row
            // count.
            for (int i = dgvBitValues.Rows.Count - 1; i >= 0; i--)
            {
                // Every cell value is the string "0" or "1", set by AddRows, DisplayCurValue, the
                // clear handler or the combo.
                builder.Append(dgvBitValues.Rows[i].Cells[1].Value.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Parses the grid's bit string into the value type the setting uses. The signed parses
        /// read a full-width string as two's complement, so "11111111" for Sint8 gives -1, the same
        /// value DisplayCurValue showed. A type without a case returns the int 0.
        /// </summary>
        public object ValueForSet
        {
            get
            {
                string binaryString = GetBinaryString();
            switch (_valueType)
            {
                    case SettingValueType.Uint8Type:
                    case SettingValueType.EnumType:
                    case SettingValueType.Bit8MaskType:
                        // These types always have eight rows, so the eight-digit string always
                        // fits a byte.
                        return Convert.ToByte(binaryString, 2);
                    case SettingValueType.Uint16Type:
                    case SettingValueType.Bit16MaskType:
                        return Convert.ToUInt16(binaryString, 2);
                    case SettingValueType.Uint32Type:
                    case SettingValueType.UnixTimestamp:
                    case SettingValueType.IpType:
                        return Convert.ToUInt32(binaryString, 2);
                    case SettingValueType.DateTimeType:
                        // The rows hold the packed fields, years in the highest bits, as the
                        // packed-value constructor reads them.
                        return new TorrelorNexusDateTime(Convert.ToUInt32(binaryString, 2));
                    case SettingValueType.FloatType:
                        // The IEEE 754 bits back into a float, as DisplayCurValue took them out.
                        return BitConverter.ToSingle(BitConverter.GetBytes(Convert.ToUInt32(binaryString, 2)), 0);
                    case SettingValueType.Uint64Type:
                        return Convert.ToUInt64(binaryString, 2);
                    case SettingValueType.Sint8Type:
                        return Convert.ToSByte(binaryString, 2);
                    case SettingValueType.Sint16Type:
                        return Convert.ToInt16(binaryString, 2);
                    case SettingValueType.Sint32Type:
                        return Convert.ToInt32(binaryString, 2);
                    case SettingValueType.Sint64Type:
                        return Convert.ToInt64(binaryString, 2);
                    default:
                        return 0;
            }
        }
        }

        /// <summary>
        /// Обработка сообщений для формы.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape sets Cancel and closes the form. Return clicks Apply, which parses the bits
            // and closes with OK. The base handler still runs for both keys.
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            if (keyData == Keys.Return)
            {
                btnApply.PerformClick();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void btnClearRealValue_Click(object sender, EventArgs e)
        {
            // Resets every bit to "0". This button starts hidden in InitializeComponent.
            for (int i = 0; i < dgvBitValues.Rows.Count; i++)
            {
                dgvBitValues.Rows[i].Cells[1].Value = @"0";
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // btnCancel.DialogResult is also set to Cancel in InitializeComponent; this handler
            // sets it again and closes the form explicitly.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Tag is set before DialogResult, so the caller finds the parsed value in Tag once
            // ShowDialog returns OK.
            Tag = ValueForSet;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Освобождение использованных ресурсов.
        /// </summary>
        /// <param name="disposing">
        /// Кончаем ли мы работу?
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose call, not on the
            // finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the layout. AllowUserToAddRows is false, which keeps out the blank new-row line:
        /// its null cell would break GetBinaryString and shift the Count-based indexing in
        /// DisplayCurValue. Column 0 is read-only and not sortable, so row order stays in bit
        /// order. EditOnEnter opens a cell's "0"/"1" combo as soon as the cell is entered.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            btnClearRealValue = new Button();
            btnApply = new Button();
            btnCancel = new Button();
            rtbDescription = new RichTextBox();
            tbxName = new TextBox();
            label3 = new Label();
            label2 = new Label();
            dgvBitValues = new DataGridView();
            Column1 = new DataGridViewTextBoxColumn();
            Column4 = new DataGridViewComboBoxColumn();
            ((ISupportInitialize) (dgvBitValues)).BeginInit();
            SuspendLayout();
            // 
            // btnClearRealValue
            // 
            btnClearRealValue.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point,
                                              ((Byte) (204)));
            btnClearRealValue.Image = Properties.Resources.ClearRealValue;
            btnClearRealValue.ImageAlign = ContentAlignment.MiddleRight;
            btnClearRealValue.Location = new Point(193, 506);
            btnClearRealValue.Name = "btnClearRealValue";
            btnClearRealValue.Size = new Size(119, 36);
            btnClearRealValue.TabIndex = 9;
            btnClearRealValue.Text = "Очистить";
            btnClearRealValue.TextImageRelation = TextImageRelation.TextBeforeImage;
            btnClearRealValue.UseVisualStyleBackColor = true;
            btnClearRealValue.Visible = false;
            btnClearRealValue.Click += btnClearRealValue_Click;
            // 
            // btnApply
            // 
            btnApply.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (204)));
            btnApply.Image = Properties.Resources.Ok;
            btnApply.ImageAlign = ContentAlignment.MiddleRight;
            btnApply.Location = new Point(318, 506);
            btnApply.Name = "btnApply";
            btnApply.Size = new Size(119, 36);
            btnApply.TabIndex = 7;
            btnApply.Text = "Применить";
            btnApply.TextImageRelation = TextImageRelation.TextBeforeImage;
            btnApply.UseVisualStyleBackColor = true;
            btnApply.Click += btnApply_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (204)));
            btnCancel.Image = Properties.Resources.cancel;
            btnCancel.Location = new Point(443, 506);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(119, 36);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "Отмена";
            btnCancel.TextImageRelation = TextImageRelation.TextBeforeImage;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // rtbDescription
            // 
            rtbDescription.BackColor = SystemColors.Control;
            rtbDescription.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (204)));
            rtbDescription.Location = new Point(99, 40);
            rtbDescription.Name = "rtbDescription";
            rtbDescription.ReadOnly = true;
            rtbDescription.Size = new Size(463, 67);
            rtbDescription.TabIndex = 22;
            rtbDescription.Text = "";
            // 
            // tbxName
            // 
            tbxName.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (204)));
            tbxName.Location = new Point(99, 12);
            tbxName.Name = "tbxName";
            tbxName.ReadOnly = true;
            tbxName.Size = new Size(463, 22);
            tbxName.TabIndex = 21;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((Byte) (204)));
            label3.ForeColor = SystemColors.HotTrack;
            label3.Location = new Point(8, 43);
            label3.Name = "label3";
            label3.Size = new Size(85, 16);
            label3.TabIndex = 19;
            label3.Text = "Описание:";
            label3.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((Byte) (204)));
            label2.ForeColor = SystemColors.HotTrack;
            label2.Location = new Point(7, 15);
            label2.Name = "label2";
            label2.Size = new Size(86, 16);
            label2.TabIndex = 20;
            label2.Text = "Название:";
            label2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // dgvBitValues
            // 
            dgvBitValues.AllowUserToAddRows = false;
            dgvBitValues.AllowUserToDeleteRows = false;
            dgvBitValues.AllowUserToOrderColumns = true;
            dgvBitValues.AllowUserToResizeColumns = false;
            dgvBitValues.AllowUserToResizeRows = false;
            dgvBitValues.BackgroundColor = Color.White;
            dgvBitValues.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvBitValues.Columns.AddRange(new DataGridViewColumn[] {Column1, Column4});
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Window;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point,
                                                   ((Byte) (204)));
            dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = Color.Silver;
            dataGridViewCellStyle1.SelectionForeColor = Color.Black;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            dgvBitValues.DefaultCellStyle = dataGridViewCellStyle1;
            dgvBitValues.EditMode = DataGridViewEditMode.EditOnEnter;
            dgvBitValues.Location = new Point(212, 113);
            dgvBitValues.Name = "dgvBitValues";
            dgvBitValues.RowHeadersVisible = false;
            dgvBitValues.Size = new Size(164, 387);
            dgvBitValues.TabIndex = 23;
            // 
            // Column1
            // 
            Column1.Frozen = true;
            Column1.HeaderText = "Бит";
            Column1.Name = "Column1";
            Column1.ReadOnly = true;
            Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            Column1.Width = 30;
            // 
            // Column4
            // 
            Column4.Frozen = true;
            Column4.HeaderText = "Значение";
            Column4.Items.AddRange(new object[] {"0", "1"});
            Column4.Name = "Column4";
            // 
            // FrmSetValueAsBits
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(571, 554);
            Controls.Add(dgvBitValues);
            Controls.Add(rtbDescription);
            Controls.Add(tbxName);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(btnClearRealValue);
            Controls.Add(btnApply);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmSetValueAsBits";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "1";
            ((ISupportInitialize) (dgvBitValues)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
