/*
 * Keystroke filtering for the form's text boxes, plus a few window-level actions. CheckInput runs
 * from KeyPress handlers and, depending on the value type, suppresses or rewrites the pressed
 * character; it looks only at the current text length, not the caret position.
 * WriteRestoreDefaultFlag writes a boolean setting through the serial port held in
 * CommonData.AccessInstance and reports the outcome to the debug log, status line and a message
 * box. The IMainWindowInterface members forward to the form's own overloads with an extra
 * argument.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Windows.Forms;
using ConfiguratorXmlData;
using SettingsValuesExchange;

namespace ConfiguratorLpg
{
    /// <summary>
    /// Главное окно приложения
    /// </summary>
    public partial class FrmMain : Form, IMainWindowInterface
    {
        /// <summary>
        /// Проверка вводимого в текстовое поле значения
        /// </summary>
        private void CheckInput(TextBox textBox, KeyPressEventArgs e, InputValueType mode, int maxLength = 10000)
        {
            bool handled = false;
            char ch = e.KeyChar;

            // Once the text reaches maxLength characters, every key except Backspace is
            // suppressed; with maxLength 5, a 5-character text rejects a sixth digit. A mode
            // missing from the switch below leaves handled false, so the key is accepted.
            if (textBox.Text.Length > maxLength - 1 && ch != (char)Keys.Back)
                handled = true;
            else
            {
                switch (mode)
                {
                    case InputValueType.UnsignedInt:
                        if (!char.IsDigit(ch) && ch != (char)Keys.Back)
                            handled = true;
                        break;
                    case InputValueType.Int:
                        // A minus sign is accepted only when the box is empty, so it can only ever
                        // start the number.
                        if (textBox.Text.Length > 0)
                        {
                            if (!char.IsDigit(ch) && ch != (char)Keys.Back)
                                handled = true;
                        }
                        else
                        {
                            if (!char.IsDigit(ch) && ch != '-' && ch != (char)Keys.Back)
                                handled = true;
                        }
                        break;
                    case InputValueType.Float:
                        if (textBox.Text.Length != 0)
                        {
                            // Only one decimal separator is allowed, and comma and dot count as
                            // the same separator: with "1,5" in the box, typing '.' is rejected.
                            if ((textBox.Text.IndexOf(",") >= 0 || textBox.Text.IndexOf(".") >= 0) && (ch == ',' || ch == '.'))
                                handled = true;
                            else if (textBox.Text.IndexOf("-") == 0 && textBox.Text.Length == 1 && (ch == ',' || ch == '.'))
                                handled = true;
                            else
                            {
                                if (!char.IsDigit(ch) && ch != '.' && ch != ',' && ch != (char)Keys.Back)
                                    handled = true;
                            }
                        }
                        else
                        {
                            // An empty box accepts a digit or a minus but not a separator, so a
                            // float never starts with ',' or '.'.
                            if (!char.IsDigit(ch) && ch != '-' && ch != (char)Keys.Back)
                                handled = true;
                        }
                        break;
                    case InputValueType.HexValue:
                        // Each hex letter in either case, together with the Cyrillic letters
                        // listed beside it, is replaced in e.KeyChar by the uppercase Latin
                        // letter. The box therefore receives 'A'–'F' whatever keyboard layout is
                        // active.
                        if (ch == 'A' || ch == 'a' || ch == 'ф' || ch == 'Ф')
                            ch = e.KeyChar = 'A';
                        if (ch == 'B' || ch == 'b' || ch == 'и' || ch == 'И')
                            ch = e.KeyChar = 'B';
                        if (ch == 'C' || ch == 'c' || ch == 'С' || ch == 'с')
                            ch = e.KeyChar = 'C';
                        if (ch == 'D' || ch == 'd' || ch == 'В' || ch == 'в')
                            ch = e.KeyChar = 'D';
                        if (ch == 'E' || ch == 'e' || ch == 'У' || ch == 'у')
                            ch = e.KeyChar = 'E';
                        if (ch == 'F' || ch == 'f' || ch == 'А' || ch == 'а')
                            ch = e.KeyChar = 'F';

                        // The check runs after the rewrite, so only digits, Backspace and the six
                        // uppercase letters pass.
                        if (!char.IsDigit(ch) && ch != (char)Keys.Back && ch != 'A' && ch != 'B' && ch != 'C' && ch != 'D' && ch != 'E' &&
                            ch != 'F')
                            handled = true;

                        // The selection is cleared before the length check, so a full value can be
                        // replaced by selecting it and typing. Backspace deletes a selection itself.
                        if (textBox.SelectedText.Length != 0 && !handled && ch != (char)Keys.Back)
                        {
                            textBox.SelectedText = "";
                        }

                        // With more than three characters already present, further input is
                        // rejected, which caps a hex value at four characters. Because the
                        // selection was removed just above, selecting all four characters and
                        // typing a digit first empties the box, so the digit is accepted.
                        if (textBox.Text.Length > 3 && ch != (char)Keys.Back)
                            handled = true;
                        break;
                }
            }
            // Setting Handled to true stops the text box from inserting the character.
            e.Handled = handled;
        }

        /// <summary>
        /// Переход на страницу производителя МК
        /// </summary>
        private void linkLpgWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            linkLpgWebsite.LinkVisited = true;
            Process.Start("http://www.device-vendor.example/");
        }

        /// <summary>
        /// Записать флаг восстановления заводских установок
        /// </summary>
        private bool WriteRestoreDefaultFlag()
        {
            AddLineIntoDebugLog("Запись флага восстановления настроек по умолчанию...");
            SetInfoMessage("Запись флага восстановления настроек по умолчанию...");

            try
            {
                // The setting targets the restore-defaults Modbus address of the first entry in
                // LstLpgDevices.
                var restoreDefaultsFlagSetting = new BoolSetting(0,
                    CommonData.AccessInstance.LstLpgDevices[0].RestoreDefaultsFlagModbusAddress,
                    "Флаг восстановления настроек по умолчанию",
                    "Флаг восстановления настроек по умолчанию", SettingAccessLevel.ReadWrite);

                var writer = new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 0x01,restoreDefaultsFlagSetting);

                // true is the value being written; ok reports whether the write succeeded.
                bool ok = writer.WriteSettingValue(true);

                if (ok)
                {
                    AddLineIntoDebugLog("Запись флага восстановления настроек по умолчанию выполнена.");
                    SetInfoMessage("Запись флага восстановления настроек по умолчанию выполнена.");
                    return true;
                }

                AddLineIntoDebugLog("Ошибка записи флага восстановления настроек по умолчанию");
                SetInfoMessage("Ошибка записи флага восстановления настроек по умолчанию");
                MessageBox.Show("Не удалось записать значение флага восстановления настроек по умолчанию.", "Ошибка записи",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Ошибка записи флага восстановления настроек по умолчанию");
                SetInfoMessage("Ошибка записи флага восстановления настроек по умолчанию");
                MessageBox.Show("Не удалось записать значение флага восстановления настроек по умолчанию.", "Ошибка записи",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        //реализация интерфейса IMainWindowInterface
        public void AddMessageIntoComLog(LogEntryType type, string hexBytes, string asciiBytes, string info, bool isError, string portName)
        {
            // portName is not passed on; the call goes to the form's five-argument overload.
            AddMessageIntoComLog(type, hexBytes, asciiBytes, info, isError);
        }

        public void AddMessageIntoLog(string message, LogMessageType type)
        {
            // The third argument picks the window's overload; without it this would call itself.
            AddMessageIntoLog(message, type, true);
        }

        public void DisplaySettingCurrentValue(Setting setting)
        {
            // Forwards to the two-argument overload with true as the second argument.
            DisplaySettingCurrentValue(setting, true);
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components; it is disposed only on an explicit
            // Dispose, not during finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
