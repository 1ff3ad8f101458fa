using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Общая часть форм присвоения значения настройки, по образцу FrmSetValueAsBits: название и
    /// описание настройки, редактор значения её вида, кнопки Очистить / Применить / Отмена.
    /// </summary>
    public abstract class FrmSetValueBase : Form
    {
        /// <summary>
        /// Настройки, которым присваивается одно значение; у формы одной настройки он один.
        /// </summary>
        protected readonly List<Setting> LstSetting;

        /// <summary>
        /// Редактор для видов, значение которых вводится текстом.
        /// </summary>
        protected readonly TextBox tbxValue = new TextBox { Name = "tbxValue" };

        private readonly Button[] _buttons;

        protected FrmSetValueBase(List<Setting> lstSetting)
        {
            LstSetting = lstSetting;
            Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            Text = "Присвоение значения настройки";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;

            // The list form shows the names of all its settings and the first one's description.
            TextBox tbxName = new TextBox { Name = "tbxName", Location = new Point(99, 12), Size = new Size(463, 22), ReadOnly = true,
                Text = string.Join(", ", lstSetting.Select(setting => setting.Name)) };
            RichTextBox rtbDescription = new RichTextBox { Location = new Point(99, 40), Size = new Size(463, 67),
                ReadOnly = true, BackColor = SystemColors.Control };
            rtbDescription.AppendText(Setting.Description);
            Controls.AddRange(new Control[] { NewLabel("Название:", 15), tbxName, NewLabel("Описание:", 43), rtbDescription });

            Button btnClearRealValue = NewButton("btnClearRealValue", "Очистить", Properties.Resources.ClearRealValue, 193);
            Button btnApply = NewButton("btnApply", "Применить", Properties.Resources.Ok, 318);
            Button btnCancel = NewButton("btnCancel", "Отмена", Properties.Resources.cancel, 443);
            btnClearRealValue.Click += (sender, e) => ClearValue();
            btnApply.Click += btnApply_Click;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Click += (sender, e) => Close();
            _buttons = new[] { btnClearRealValue, btnApply, btnCancel };
            Controls.AddRange(_buttons);
        }

        /// <summary>
        /// Настройка, чьё текущее значение показывает редактор (первая в списке).
        /// </summary>
        protected Setting Setting
        {
            get { return LstSetting[0]; }
        }

        /// <summary>
        /// Places the kind's editor under the description and the buttons under the editor.
        /// </summary>
        protected void SetEditor(Control editor, int height)
        {
            editor.Location = new Point(99, 113);
            editor.Size = new Size(463, height);
            Controls.Add(editor);
            ActiveControl = editor;
            foreach (Button button in _buttons)
                button.Top = 119 + height;
            ClientSize = new Size(571, 167 + height);
        }

        /// <summary>
        /// Значение из редактора; null, если ввод неверен (сообщение уже показано).
        /// </summary>
        protected abstract object GetValue();

        protected virtual void ClearValue()
        {
            tbxValue.Clear();
        }

        /// <summary>
        /// Runs a parse; a wrong format or a value out of range shows a message and gives null.
        /// </summary>
        protected object TryParse(Func<object> parse)
        {
            try
            {
                return parse();
            }
            catch (FormatException)
            {
                return BadEntry("Неверный формат значения.");
            }
            catch (OverflowException)
            {
                return BadEntry("Значение вне допустимого диапазона.");
            }
        }

        protected object BadEntry(string message)
        {
            MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return null;
        }

        /// <summary>
        /// Enter applies and Escape cancels from any editor, grids included, as in FrmSetValueAsBits.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            if (keyData == Keys.Return)
            {
                _buttons[1].PerformClick();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Callers read the result from Tag after DialogResult.OK; a bad entry keeps the form
            // open with Tag unset.
            object value = GetValue();
            if (value == null)
                return;
            Tag = value;
            DialogResult = DialogResult.OK;
            Close();
        }

        private static Label NewLabel(string text, int top)
        {
            return new Label { Text = text, AutoSize = true, Location = new Point(7, top), ForeColor = SystemColors.HotTrack,
                Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 204) };
        }

        private static Button NewButton(string name, string text, Image image, int left)
        {
            return new Button { Name = name, Text = text, Image = image, ImageAlign = ContentAlignment.MiddleRight,
                TextImageRelation = TextImageRelation.TextBeforeImage, Location = new Point(left, 113),
                Size = new Size(119, 36), UseVisualStyleBackColor = true };
        }
    }
}
