/*
 * Checks, reads and writes a device's network connection settings (access point, user, password,
 * server and port), and checks, reads and displays its session schedule. Read methods build a
 * setting object at an address taken from the first entry of
 * CommonData.AccessInstance.LstLpgDevices and query it over the shared serial port, then copy the
 * value into a text box. Write methods send the text box contents back the same way, one setting
 * per request. The "All" methods disable their tab's buttons for the duration, run every per-field
 * step and re-enable the buttons in a finally block. Each per-field step reports its own failure
 * to the debug log, the status line and a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorLpg.Data;
using ConfiguratorXmlData;
using SettingsValuesExchange;

namespace ConfiguratorLpg
{
    public partial class FrmMain : Form, IMainWindowInterface
    {
        #region Вкладка "Настройки соединения"

        /// <summary>
        /// Checks the fields in a fixed order: access point, user, password, then server and port.
        /// The first empty field gets focus and its own message, and the method returns false.
        /// IsNullOrEmpty lets whitespace-only text through. Server and port are required only while
        /// the extra-settings checkbox is ticked.
        /// </summary>
        public bool CheckConnectionSettings()
        {
            if (String.IsNullOrEmpty(tbxApn.Text))
            {
                // Focus is set before the modal box is shown, so once the box is dismissed the
                // cursor is already in the field to correct.
                tbxApn.Focus();
                MessageBox.Show(@"Укажите точку доступа к сети.");
                return false;
            }
        
            if (String.IsNullOrEmpty(tbxUser.Text))
            {
                tbxUser.Focus();
                MessageBox.Show(@"Укажите пользователя.");
                return false;
            }

            if (String.IsNullOrEmpty(tbxPassword.Text))
            {
                tbxPassword.Focus();
                MessageBox.Show(@"Укажите пароль.");
                return false;
            }

            // When the checkbox is clear, server and port are not checked at all, even if the
            // boxes hold text.
            if (chbShowExtraConnectionSettings.Checked)
            {
                if (String.IsNullOrEmpty(tbxServer.Text))
                {
                    tbxServer.Focus();
                    MessageBox.Show(@"Укажите адрес сервера.");
                    return false;
                }
                if (String.IsNullOrEmpty(tbxPort.Text))
                {
                    tbxPort.Focus();
                    MessageBox.Show(@"Укажите порт.");
                    return false;
                }
                ushort port;
                // TryParse rejects empty text, signs, letters and values above UInt16.MaxValue,
                // which the 16-bit port register cannot hold. The parsed value itself is discarded.
                if (!UInt16.TryParse(tbxPort.Text, out port))
                {
                    tbxPort.Focus();
                    MessageBox.Show(@"Порт указан некорректно.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads all five connection fields from the device and then selects the matching operator
        /// preset in the combo box. Errors are reported inside each per-field reader, and any
        /// exception left over is swallowed by the empty catch. The finally block always re-enables
        /// the buttons.
        /// </summary>
        private void ReadAndDisplayAllConnectionSettings()
        {
            // Disabling the three buttons keeps a second read, write or tab change from starting
            // mid-exchange. DoEvents lets the disabled state paint before the serial I/O blocks
            // the UI thread.
            btnUpdateConnectionSettings.Enabled = btnApplyConnectionSettings.Enabled = btnGoToSmsSettings.Enabled = false;
            Application.DoEvents();

            try
            {
                // Clearing first means a field whose read fails shows blank rather than a value
                // left over from an earlier read.
                tbxApn.Text = tbxUser.Text = tbxPassword.Text = tbxServer.Text = tbxPort.Text = String.Empty;

                // The single & does not short-circuit, so all five reads run even after one fails.
                // Each field that can be read is still filled in, and each failure shows its own
                // message box. With && the reads after the first failure would be skipped.
                if (ReadAndDisplayApnSetting() & ReadAndDisplayUserSetting() & ReadAndDisplayPasswordSetting() &
                    ReadAndDisplayServerSetting() & ReadAndDisplayPortSetting())
                {
                    SetInfoMessage("Чтение настроек соединения успешно.");
                }
                else
                {
                    SetInfoMessage("Не удалось считать все настройки соединения.");
                }

                // The flag is held false only while SelectedIndex is assigned and is set back to
                // true straight after, so code that checks it can tell this assignment apart from
                // a user's choice.
                _changeOperatorSettings = false;
                cbxTelecomOperator.SelectedIndex = GetOperatorIndex(tbxApn.Text, tbxUser.Text, tbxPassword.Text);
                _changeOperatorSettings = true;
            }
            catch
            { }
            finally
            {
                btnUpdateConnectionSettings.Enabled = btnApplyConnectionSettings.Enabled = btnGoToSmsSettings.Enabled = true;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Reads the access point string and puts it in tbxApn. Returns true only when the device
        /// returned a value. A missing value and an exception give the same log line, status text
        /// and error box, and both return false.
        /// </summary>
        private bool ReadAndDisplayApnSetting()
        {
            AddLineIntoDebugLog("Чтение точки доступа к сети (APN)...");
            SetInfoMessage("Чтение точки доступа к сети (APN)...");
            try
            {
                 // The setting is built fresh on each call, at the address stored for device 0,
                 // with text capped at 32 characters. If the device list is empty, the indexer
                 // throws and the catch below turns that into a false result.
                 var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].ApnModbusAddress,
                    "Точка доступа к сети (APN)", "Точка доступа к сети (APN)", SettingAccessLevel.Lpg)
                    {
                        MaxLength = 32
                    };
                // Wraps the single setting in a one-element list for the multi-setting reader. The
                // 1 passed here is the same value used by every read and write in this file.
                MultipleSettingsReadEntity settingsReadEntity = new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1, new List<Setting> { setting });
                settingsReadEntity.GetSettingsValue();
                // HasCurrentValue is how the reader reports success. The text box is updated only
                // on this branch, so on failure it keeps the empty text set by the caller.
                if (setting.HasCurrentValue)
                {
                    AddLineIntoDebugLog("Чтение точки доступа к сети (APN) успешно.");
                    SetInfoMessage("Чтение точки доступа к сети (APN) успешно.");
                    tbxApn.Text = setting.StringCurrentValue;
                    return true;
                }
                AddLineIntoDebugLog("Не удалось прочесть значение точки доступа к сети (APN).");
                SetInfoMessage("Не удалось прочесть значение точки доступа к сети (APN).");
                MessageBox.Show("Не удалось прочесть значение точки доступа к сети (APN).", "Ошибка чтения", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
            catch(Exception)
            {
                // Reached when building the setting or talking to the device throws. The result is
                // reported exactly like a missing value.
                AddLineIntoDebugLog("Не удалось прочесть значение точки доступа к сети (APN).");
                SetInfoMessage("Не удалось прочесть значение точки доступа к сети (APN).");
                MessageBox.Show("Не удалось прочесть значение точки доступа к сети (APN).", "Ошибка чтения", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as the access point reader, using the user address and tbxUser. Capped at
        /// 32 characters.
        /// </summary>
        private bool ReadAndDisplayUserSetting()
        {
            AddLineIntoDebugLog("Чтение пользователя...");
            SetInfoMessage("Чтение пользователя...");
            try
            {
                var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].UserModbusAddress,
                    "Пользователь", "Пользователь", SettingAccessLevel.Lpg)
                    {
                        MaxLength = 32
                    };
                MultipleSettingsReadEntity settingsReadEntity =
                    new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1, new List<Setting> { setting });
                settingsReadEntity.GetSettingsValue();
                if (setting.HasCurrentValue)
                {
                    AddLineIntoDebugLog("Чтение пользователя успешно.");
                    SetInfoMessage("Чтение пользователя успешно.");
                    tbxUser.Text = setting.StringCurrentValue;
                    return true;
                }
                AddLineIntoDebugLog("Не удалось прочесть значение пользователя.");
                SetInfoMessage("Не удалось прочесть значение пользователя.");
                MessageBox.Show("Не удалось прочесть значение пользователя.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Не удалось прочесть значение пользователя.");
                SetInfoMessage("Не удалось прочесть значение пользователя.");
                MessageBox.Show("Не удалось прочесть значение пользователя.", "Ошибка чтения", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as the access point reader, using the password address and tbxPassword.
        /// Capped at 32 characters.
        /// </summary>
        private bool ReadAndDisplayPasswordSetting()
        {
            AddLineIntoDebugLog("Чтение пароля...");
            SetInfoMessage("Чтение пароля...");
            try
            {
                var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].PasswordModbusAddress,
                    "Пароль", "Пароль", SettingAccessLevel.Lpg)
                    {
                        MaxLength = 32
                    };
                MultipleSettingsReadEntity settingsReadEntity =
                    new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1, new List<Setting> { setting });
                settingsReadEntity.GetSettingsValue();
                if (setting.HasCurrentValue)
                {
                    AddLineIntoDebugLog("Чтение пароля успешно.");
                    SetInfoMessage("Чтение пароля успешно.");
                    tbxPassword.Text = setting.StringCurrentValue;
                    return true;
                }
                AddLineIntoDebugLog("Не удалось прочесть значение пароля.");
                SetInfoMessage("Не удалось прочесть значение пароля.");
                MessageBox.Show("Не удалось прочесть значение пароля.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Не удалось прочесть значение пароля.");
                SetInfoMessage("Не удалось прочесть значение пароля.");
                MessageBox.Show("Не удалось прочесть значение пароля.", "Ошибка чтения", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as the access point reader, using the server address and tbxServer. It runs
        /// whether or not the extra-settings checkbox is ticked.
        /// </summary>
        private bool ReadAndDisplayServerSetting()
        {
            AddLineIntoDebugLog("Чтение сервера...");
            SetInfoMessage("Чтение сервера...");
            try
            {
                var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].ServerModbusAddress,
                    "Сервер", "Сервер", SettingAccessLevel.Lpg)
                    {
                        MaxLength = 32
                    };
                MultipleSettingsReadEntity settingsReadEntity =
                    new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1, new List<Setting> { setting });
                settingsReadEntity.GetSettingsValue();
                if (setting.HasCurrentValue)
                {
                    AddLineIntoDebugLog("Чтение сервера успешно.");
                    SetInfoMessage("Чтение сервера успешно.");
                    tbxServer.Text = setting.StringCurrentValue;
                    return true;
                }
                AddLineIntoDebugLog("Не удалось прочесть значение сервера.");
                SetInfoMessage("Не удалось прочесть значение сервера.");
                MessageBox.Show("Не удалось прочесть значение сервера.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Не удалось прочесть значение сервера.");
                SetInfoMessage("Не удалось прочесть значение сервера.");
                MessageBox.Show("Не удалось прочесть значение сервера.", "Ошибка чтения", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Reads the port as a 16-bit number rather than a string, so no MaxLength applies. The
        /// value is shown as decimal text.
        /// </summary>
        private bool ReadAndDisplayPortSetting()
        {
            AddLineIntoDebugLog("Чтение порта...");
            SetInfoMessage("Чтение порта...");
            try
            {
                // Uint16Setting here and in WritePortSetting points at the same address, so the
                // read and the write agree on the register.
                var setting = new Uint16Setting(0, CommonData.AccessInstance.LstLpgDevices[0].PortModbusAddress, "Порт",
                    "Порт",  SettingAccessLevel.Lpg);
                MultipleSettingsReadEntity settingsReadEntity =
                    new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1, new List<Setting> { setting });
                settingsReadEntity.GetSettingsValue();
                if (setting.HasCurrentValue)
                {
                    AddLineIntoDebugLog("Чтение порта успешно.");
                    SetInfoMessage("Чтение порта успешно.");
                    // CurrentValue is formatted with ToString, so for example a stored 8080
                    // appears as "8080".
                    tbxPort.Text = setting.CurrentValue.ToString();
                    return true;
                }
                AddLineIntoDebugLog("Не удалось прочесть значение порта.");
                SetInfoMessage("Не удалось прочесть значение порта.");
                MessageBox.Show("Не удалось прочесть значение порта.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Не удалось прочесть значение порта.");
                SetInfoMessage("Не удалось прочесть значение порта.");
                MessageBox.Show("Не удалось прочесть значение порта.", "Ошибка чтения", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes all five connection fields from the text boxes to the device. One summary message
        /// reports whether every write succeeded. Button handling and the swallowing catch work as
        /// in ReadAndDisplayAllConnectionSettings.
        /// </summary>
        private void WriteAllConnectionSettings()
        {
            btnUpdateConnectionSettings.Enabled = btnApplyConnectionSettings.Enabled = btnGoToSmsSettings.Enabled = false;
            Application.DoEvents();
            try
            {
                // The non-short-circuit & sends every field in the order access point, user,
                // password, server, port, even after a failure. A failed field therefore gets its
                // own error box and then the summary box as well. Server and port are written
                // whatever the extra-settings checkbox says.
                if (WriteApnSetting() & WriteUserSetting() & WritePasswordSetting() & WriteServerSetting() &
                    WritePortSetting())
                {
                    SetInfoMessage("Запись настроек соединения успешна.");
                    AddLineIntoDebugLog("Запись настроек соединения успешна.");
                }
                else
                {
                    SetInfoMessage("Произошла ошибка при попытке записать настройки соединения.");
                    AddLineIntoDebugLog("Произошла ошибка при попытке записать настройки соединения.");
                    MessageBox.Show("Произошла ошибка при попытке записать настройки соединения.");
                }
            }
            catch
            { }
            finally
            {
                btnUpdateConnectionSettings.Enabled = btnApplyConnectionSettings.Enabled = btnGoToSmsSettings.Enabled = true;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Parses tbxPort and sends it to the port address. Returns true only when the writer
        /// reports success.
        /// </summary>
        private bool WritePortSetting()
        {
            AddLineIntoDebugLog("Запись порта...");
            SetInfoMessage("Запись порта...");
            try
            {
                var setting = new Uint16Setting(0, CommonData.AccessInstance.LstLpgDevices[0].PortModbusAddress, "Порт",
                    "Порт",  SettingAccessLevel.Lpg);
                SingleSettingWriteEntity settingsWriteEntity =
                    new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, setting);
                // UInt32.Parse throws on empty or non-numeric text, for example when the
                // extra-settings checkbox was clear and the port box is blank. The catch below
                // turns that into the usual error box and a false result.
                var writeResult = settingsWriteEntity.WriteSettingValue(UInt32.Parse(tbxPort.Text));
                if (writeResult)
                {
                    AddLineIntoDebugLog("Запись порта выполнена.");
                    SetInfoMessage("Запись порта выполнена.");
                    return true;
                }

                AddLineIntoDebugLog("Ошибка записи порта");
                SetInfoMessage("Ошибка записи порта");
                MessageBox.Show("Не удалось записать значение порта.", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Ошибка записи порта");
                SetInfoMessage("Ошибка записи порта");
                MessageBox.Show("Не удалось записать значение порта.", "Ошибка записи", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sends tbxServer as a string setting capped at 32 characters. An empty box is sent as-is,
        /// because the validator checks the server only when the extra-settings checkbox is ticked.
        /// </summary>
        private bool WriteServerSetting()
        {
            AddLineIntoDebugLog("Запись сервера...");
            SetInfoMessage("Запись сервера...");
            try
            {
                var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].ServerModbusAddress,
                    "Сервер", "Сервер", SettingAccessLevel.Lpg)
                {
                    MaxLength = 32
                };
                SingleSettingWriteEntity settingsWriteEntity =
                    new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, setting);
                // WriteSettingValue returns a bool that means success. Anything thrown during the
                // write is handled by the catch below.
                var writeResult = settingsWriteEntity.WriteSettingValue(tbxServer.Text);
                if (writeResult)
                {
                    AddLineIntoDebugLog("Запись сервера выполнена.");
                    SetInfoMessage("Запись сервера выполнена.");
                    return true;
                }

                AddLineIntoDebugLog("Ошибка записи сервера");
                SetInfoMessage("Ошибка записи сервера");
                MessageBox.Show("Не удалось записать значение сервера.", "Ошибка записи", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Ошибка записи сервера");
                SetInfoMessage("Ошибка записи сервера");
                MessageBox.Show("Не удалось записать значение сервера.", "Ошибка записи", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sends tbxApn to the access point address using the same write pattern as the other
        /// string settings, with a 32-character cap.
        /// </summary>
        private bool WriteApnSetting()
        {
            AddLineIntoDebugLog("Запись точки доступа к сети (APN)...");
            SetInfoMessage("Запись точки доступа к сети (APN)...");
            try
            {
                var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].ApnModbusAddress, "Точка доступа к сети (APN)",
                    "Точка доступа к сети (APN)",  SettingAccessLevel.Lpg)
                    {
                        MaxLength = 32
                    };
                SingleSettingWriteEntity settingsWriteEntity =
                    new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, setting);
                var writeResult = settingsWriteEntity.WriteSettingValue(tbxApn.Text);
                if (writeResult)
                {
                    AddLineIntoDebugLog("Запись точки доступа к сети (APN) выполнена.");
                    SetInfoMessage("Запись точки доступа к сети (APN) выполнена.");
                    return true;
                }

                AddLineIntoDebugLog("Ошибка записи точки доступа к сети (APN)");
                SetInfoMessage("Ошибка записи точки доступа к сети (APN)");
                MessageBox.Show("Не удалось записать значение точки доступа к сети (APN).", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Ошибка записи точки доступа к сети (APN)");
                SetInfoMessage("Ошибка записи точки доступа к сети (APN)");
                MessageBox.Show("Не удалось записать значение точки доступа к сети (APN).", "Ошибка записи", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sends tbxUser to the user address using the same write pattern, with a 32-character cap.
        /// </summary>
        private bool WriteUserSetting()
        {
            AddLineIntoDebugLog("Запись пользователя...");
            SetInfoMessage("Запись пользователя...");
            try
            {
                var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].UserModbusAddress,
                    "Пользователь", "Пользователь",  SettingAccessLevel.Lpg)
                    {
                        MaxLength = 32
                    };
                SingleSettingWriteEntity settingsWriteEntity =
                    new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, setting);
                var writeResult = settingsWriteEntity.WriteSettingValue(tbxUser.Text);
                if (writeResult)
                {
                    AddLineIntoDebugLog("Запись пользователя выполнена.");
                    SetInfoMessage("Запись пользователя выполнена.");
                    return true;
                }

                AddLineIntoDebugLog("Ошибка записи пользователя");
                SetInfoMessage("Ошибка записи пользователя");
                MessageBox.Show("Не удалось записать значение пользователя.", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Ошибка записи пользователя");
                SetInfoMessage("Ошибка записи пользователя");
                MessageBox.Show("Не удалось записать значение пользователя.", "Ошибка записи", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sends tbxPassword to the password address using the same write pattern, with a
        /// 32-character cap.
        /// </summary>
        private bool WritePasswordSetting()
        {
            AddLineIntoDebugLog("Запись пароля...");
            SetInfoMessage("Запись пароля...");
            try
            {
                var setting = new StringSetting(0, CommonData.AccessInstance.LstLpgDevices[0].PasswordModbusAddress, "Пароль",
                    "Пароль",  SettingAccessLevel.Lpg)
                    {
                        MaxLength = 32
                    };
                SingleSettingWriteEntity settingsWriteEntity =
                    new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, setting);
                var writeResult = settingsWriteEntity.WriteSettingValue(tbxPassword.Text);
                if (writeResult)
                {
                    AddLineIntoDebugLog("Запись пароля выполнена.");
                    SetInfoMessage("Запись пароля выполнена.");
                    return true;
                }

                AddLineIntoDebugLog("Ошибка записи пароля");
                SetInfoMessage("Ошибка записи пароля");
                MessageBox.Show("Не удалось записать значение пароля.", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Ошибка записи пароля");
                SetInfoMessage("Ошибка записи пароля");
                MessageBox.Show("Не удалось записать значение пароля.", "Ошибка записи", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Maps an access point, login and password triple to a combo box index. Each of three
        /// fixed triples gives 1, 2 or 3, and anything else gives 0.
        /// </summary>
        private int GetOperatorIndex(string apn, string login, string password)
        {
            // A preset matches only when all three strings match exactly, with case and whitespace
            // counted. A matching access point with a different password falls through to 0.
            if (apn == "internet.beeline.ru" && login == "beeline" && password == "beeline")
                return 1;
            if (apn == "internet.mts.ru" && login == "mts" && password == "mts")
                return 2;
            if (apn == "public.mc" && login == "internet" && password == "internet")
                return 3;

            // Index 0 is the result for any combination that is not one of the three presets,
            // including all-empty fields after failed reads.
            return 0;
        }

        #endregion

        #region Вкладка "Обмен данными"

        /// <summary>
        /// Checks and normalises the custom session interval. It does anything only when the
        /// interval is enabled and the custom-interval option is chosen. Otherwise it returns true
        /// without looking at the boxes.
        /// </summary>
        private bool CheckSessionSettings()
        {
            if (bchbUseInterval.Checked && rbtnOwnSessionInterval.Checked)
            {
                // Fails only when both boxes are empty. One empty box is allowed and is treated as
                // 0.
                if (String.IsNullOrEmpty(tbxSessionIntervalMinutes.Text) && String.IsNullOrEmpty(tbxSessionIntervalHours.Text))
                {
                    MessageBox.Show("Укажите интервал.");
                    tbxSessionIntervalMinutes.Focus();
                    return false;
                }

                // An empty minutes box is written back as "0", so the form shows the value that
                // was used.
                uint minutes = 0;
                if (!String.IsNullOrEmpty(tbxSessionIntervalMinutes.Text))
                {
                    if (!UInt32.TryParse(tbxSessionIntervalMinutes.Text, out minutes))
                    {
                        MessageBox.Show("Интервал (минуты) указан некорректно.");
                        tbxSessionIntervalMinutes.Focus();
                        return false;
                    }
                }
                else 
                    tbxSessionIntervalMinutes.Text = "0";


                uint hours = 0;
                if (!String.IsNullOrEmpty(tbxSessionIntervalHours.Text))
                {
                    if (!UInt32.TryParse(tbxSessionIntervalHours.Text, out hours))
                    {
                        MessageBox.Show("Интервал (часы) указан некорректно.");
                        tbxSessionIntervalHours.Focus();
                        return false;
                    }
                }
                else
                    tbxSessionIntervalHours.Text = "0";

                // Carries whole hours out of the minutes. For minutes 135 and hours 1: 135 % 60 =
                // 15 and 135 / 60 + 1 = 3, so the boxes become "15" and "3". Minutes below 60
                // leave both boxes unchanged, and hours have no upper limit.
                if (minutes >= 60)
                {
                    tbxSessionIntervalMinutes.Text = (minutes % 60).ToString();
                    tbxSessionIntervalHours.Text = (minutes / 60 + hours).ToString(); 
                }
            }
            return true;
        }

        /// <summary>
        /// Reads every session entry defined for device 0 plus the interval setting, then sorts the
        /// outcome into full success, partial success or total failure. ProcessSessionsWarning runs
        /// afterwards in all three cases.
        /// </summary>
        private void ReadAndDisplayAllSessionSettings()
        {
            btnUpdateSessionsSettings.Enabled = btnApplySessionsSettings.Enabled = btnBackToSmsSettings.Enabled = btnFinishConfiguration.Enabled = false;
            Application.DoEvents();
            try
            {
                // With no session entries defined, it returns before clearing or reading anything.
                // The finally block still re-enables the buttons.
                if (CommonData.AccessInstance.LstLpgDevices[0].LstSessionsSettings.Count == 0) return;
                // Displayed session values are cleared before reading, so entries whose reads fail
                // do not keep earlier values.
                ClearSessionSettingsValue();

                AddLineIntoDebugLog("Чтение настроек сеансов связи...");
                SetInfoMessage("Чтение настроек сеансов связи...");

                // Counts the entries that read fully, meaning both the flag and the time. Each
                // failed entry has already shown its own message box inside ReadSessionSetting.
                int successSessionSetting = 0;
                foreach (LpgSessionSetting lpgSessionSetting in CommonData.AccessInstance.LstLpgDevices[0].LstSessionsSettings)
                {
                    if (ReadSessionSetting(lpgSessionSetting))
                        successSessionSetting++;
                }
                // The interval is read after the loop, whatever the loop's results.
                bool successIntervalSetting = ReadSessionIntervalSetting();
                // Total failure needs zero entries and a failed interval. Full success needs every
                // entry plus the interval. Any other mix, such as zero entries with a good
                // interval, is reported as partial.
                if (successSessionSetting == 0 && !successIntervalSetting)
                {
                    AddLineIntoDebugLog("Не удалось считать настройки сеансов связи.");
                    SetInfoMessage("Не удалось считать настройки сеансов связи.");
                    MessageBox.Show("Не удалось считать настройки сеансов связи.");
                }
                else
                    if (successSessionSetting == CommonData.AccessInstance.LstLpgDevices[0].LstSessionsSettings.Count && successIntervalSetting)
                    {
                        AddLineIntoDebugLog("Все настройки сеансов связи успешно считаны.");
                        SetInfoMessage("Все настройки сеансов связи успешно считаны.");
                    }
                    else
                    {
                        AddLineIntoDebugLog("Некоторые настройки сеансов связи не были считаны");
                        SetInfoMessage("Некоторые настройки сеансов связи не были считаны");
                        MessageBox.Show("Некоторые настройки сеансов связи не были считаны");
                    }

                // Runs after every outcome message, but it is skipped if an exception reached the
                // empty catch.
                ProcessSessionsWarning();
            }
            catch
            { }
            finally
            {
                btnUpdateSessionsSettings.Enabled = btnApplySessionsSettings.Enabled = btnBackToSmsSettings.Enabled = btnFinishConfiguration.Enabled = true;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Reads one session entry's enable flag and time in a single request and shows each part
        /// that came back. Returns true only when both were read.
        /// </summary>
        private bool ReadSessionSetting(LpgSessionSetting sessionSetting)
        {
            var boolSetting = new BoolSetting(0, sessionSetting.UseSessionModbusAddress, "Использовать выход на связь " + sessionSetting.Id, "Использовать выход на связь " + sessionSetting.Id, SettingAccessLevel.Lpg);
            var dateTimeSetting = new DateTimeSetting(0, sessionSetting.TimeOfSessionModbusAddress, "Время выхода на связь " + sessionSetting.Id, "Время выхода на связь " + sessionSetting.Id, SettingAccessLevel.Lpg);

            AddLineIntoDebugLog("Чтение настройки выхода на связь " + sessionSetting.Id);
            SetInfoMessage("Чтение настройки выхода на связь " + sessionSetting.Id);

            try
            {
                // Both settings go in one list, so they are fetched by a single reader call rather
                // than two.
                MultipleSettingsReadEntity settingsReadEntity = new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1,
                    new List<Setting> { boolSetting, dateTimeSetting });
                settingsReadEntity.GetSettingsValue();

                // Each part is displayed as soon as it has a value, so an entry can show its flag
                // but not its time, or the other way round, and still count as failed.
                if (boolSetting.HasCurrentValue)
                {
                    DisplayUseSessionFlagSetting((bool)boolSetting.CurrentValue, sessionSetting.Id);
                }

                if (dateTimeSetting.HasCurrentValue)
                {
                    DisplaySessionTimeSetting(dateTimeSetting.CurrentValue, sessionSetting.Id);
                }

                // A partial read falls through to the error report below, and the caller does not
                // count this entry as a success.
                if (boolSetting.HasCurrentValue && dateTimeSetting.HasCurrentValue)
                {
                    return true;
                }
                AddLineIntoDebugLog("Не удалось прочесть значение настройки сеанса связи " + sessionSetting.Id + ".");
                SetInfoMessage("Не удалось прочесть значение настройки сеанса связи " + sessionSetting.Id + ".");
                MessageBox.Show("Не удалось прочесть значение настройки сеанса связи " + sessionSetting.Id + ".", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Не удалось прочесть значение настройки сеанса связи " + sessionSetting.Id + ".");
                SetInfoMessage("Не удалось прочесть значение настройки сеанса связи " + sessionSetting.Id + ".");
                MessageBox.Show("Не удалось прочесть значение настройки сеанса связи " + sessionSetting.Id + ".", "Ошибка чтения", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        #endregion
    }
}
