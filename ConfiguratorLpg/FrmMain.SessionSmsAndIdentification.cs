/*
 * Moves the session and SMS settings between the form's controls and the unit over the shared
 * serial port, and searches the ports for a unit that answers with a serial number. Each setting
 * is built as a short-lived Setting object whose Modbus address comes from the first entry of
 * CommonData.AccessInstance.LstLpgDevices. That object is read with MultipleSettingsReadEntity or
 * written with SingleSettingWriteEntity. The WriteAll and ReadAndDisplayAll methods loop over
 * per-entry methods, count the successes and report all, some or none, while small switches map an
 * entry Id to its numbered control. Identification runs on a BackgroundWorker that opens each port
 * in turn into the shared SerialPort and reads the serial number on the window's thread; every
 * other method here talks through that same shared port.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using ConfiguratorLpg.Data;
using ConfiguratorLpg.Extensions;
using ConfiguratorXmlData;
using SettingsValuesExchange;

namespace ConfiguratorLpg
{
    public partial class FrmMain : Form, IMainWindowInterface
    {
        /// <summary>
        /// Reads the interval from the unit and mirrors it on the interval controls, returning true
        /// only when a value arrived. A missing value and an exception both show the same error box
        /// and return false, so the caller cannot tell them apart.
        /// </summary>
        private bool ReadSessionIntervalSetting()
        {
            AddLineIntoDebugLog("Чтение интервала выхода на связь...");
            SetInfoMessage("Чтение интервала выхода на связь...");

            try
            {
                // The address is taken from device entry 0; every setting in this file uses that
                // first entry.
                var intervalSetting = new Uint16Setting(
                    id: 0,
                    modbusAddress: CommonData.AccessInstance.LstLpgDevices[0].SessionIntervalMinutesModbusAddress,
                    name: "Интервал выхода на связь",
                    description: "Интервал выхода на связь",
                    accessLevel: SettingAccessLevel.NotAuthorized
                    );

                // The reader is given a list of one setting and fills in intervalSetting itself,
                // which HasCurrentValue then reports on.
                var reader = new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1, new List<Setting> { intervalSetting });
                reader.GetSettingsValue();

                if (intervalSetting.HasCurrentValue)
                {
                    AddLineIntoDebugLog("Чтение интервала выхода на связь успешно.");
                    SetInfoMessage("Чтение интервала выхода на связь успешно.");

                    // Zero is the value WriteSessionIntervalSetting sends when the use check box
                    // is cleared, so reading it back restores the cleared state.
                    if (intervalSetting.CurrentValue == 0)
                    {
                        bchbUseInterval.Checked = false;
                        tbxSessionIntervalHours.Text = tbxSessionIntervalMinutes.Text = string.Empty;
                    }
                    else
                    {
                        bchbUseInterval.Checked = true;

                        // The preset values are minutes: 360 is 6 × 60 and matches the 6-hour
                        // button, and 720, 1440 and 2880 match the others in the same way. The
                        // hour and minute boxes are emptied because only the own-interval case
                        // uses them.
                        if (intervalSetting.CurrentValue == 360)
                        {
                            rbtnSessionInterval6Hours.Checked = true;
                            tbxSessionIntervalHours.Text = tbxSessionIntervalMinutes.Text = string.Empty;
                        }
                        else if (intervalSetting.CurrentValue == 720)
                        {
                            rbtnSessionInterval12Hours.Checked = true;
                            tbxSessionIntervalHours.Text = tbxSessionIntervalMinutes.Text = string.Empty;
                        }
                        else if (intervalSetting.CurrentValue == 1440)
                        {
                            rbtnSessionInterval24Hours.Checked = true;
                            tbxSessionIntervalHours.Text = tbxSessionIntervalMinutes.Text = string.Empty;
                        }
                        else if (intervalSetting.CurrentValue == 2880)
                        {
                            rbtnSessionInterval48Hours.Checked = true;
                            tbxSessionIntervalHours.Text = tbxSessionIntervalMinutes.Text = string.Empty;
                        }
                        else
                        {
                            rbtnOwnSessionInterval.Checked = true;
                            // Integer division and remainder split the minute count. For example,
                            // 90 shows as 1 and 30, and 1500 shows as 25 and 0, so the hours box
                            // can exceed 23.
                            tbxSessionIntervalHours.Text = (intervalSetting.CurrentValue / 60).ToString();
                            tbxSessionIntervalMinutes.Text = (intervalSetting.CurrentValue % 60).ToString();
                        }
                    }

                    return true;
                }

                AddLineIntoDebugLog("Не удалось прочесть значение интервала выхода на связь.");
                SetInfoMessage("Не удалось прочесть значение интервала выхода на связь.");
                MessageBox.Show("Не удалось прочесть значение интервала выхода на связь.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Не удалось прочесть значение интервала выхода на связь.");
                SetInfoMessage("Не удалось прочесть значение интервала выхода на связь.");
                MessageBox.Show("Не удалось прочесть значение интервала выхода на связь.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Writes every session entry and then the interval, with the four navigation buttons
        /// disabled in the meantime. Exceptions are swallowed by the empty catch, so nothing is
        /// shown for them.
        /// </summary>
        private void WriteAllSessionSettings()
        {
            btnUpdateSessionsSettings.Enabled =
            btnApplySessionsSettings.Enabled =
            btnBackToSmsSettings.Enabled =
            btnFinishConfiguration.Enabled = false;

            // DoEvents lets the disabled buttons repaint before the serial writes block the
            // window's thread.
            Application.DoEvents();

            try
            {
                // With no session entries, the interval is not written either, because the return
                // skips everything below.
                if (CommonData.AccessInstance.LstLpgDevices[0].LstSessionsSettings.Count == 0) return;

                AddLineIntoDebugLog("Запись настроек выхода на связь...");
                SetInfoMessage("Запись настроек выхода на связь...");

                int counter = 0;

                foreach (LpgSessionSetting sessionSetting in CommonData.AccessInstance.LstLpgDevices[0].LstSessionsSettings)
                {
                    // Each entry is tried even after an earlier one fails. WriteSessionSetting
                    // shows its own box for each failure, so several boxes may appear in a row.
                    if (WriteSessionSetting(sessionSetting)) counter++;
                }

                // The interval is written after the entries, however many of them succeeded.
                bool intervalResult = WriteSessionIntervalSetting();

                // There are three outcomes: nothing written, everything written (every entry and
                // the interval), or a mix. With 2 entries, 1 success plus a written interval gives
                // the mixed message.
                if (counter == 0 && intervalResult == false)
                {
                    AddLineIntoDebugLog("Не удалось записать настройки выхода на связь.");
                    SetInfoMessage("Не удалось записать настройки выхода на связь.");
                    MessageBox.Show("Не удалось записать настройки выхода на связь.");
                }
                else if (counter == CommonData.AccessInstance.LstLpgDevices[0].LstSessionsSettings.Count && intervalResult)
                {
                    AddLineIntoDebugLog("Все настройки выхода на связь успешно записаны.");
                    SetInfoMessage("Все настройки выхода на связь успешно записаны.");
                }
                else
                {
                    AddLineIntoDebugLog("Некоторые настройки выхода на связь не были записаны.");
                    SetInfoMessage("Некоторые настройки выхода на связь не были записаны.");
                    MessageBox.Show("Некоторые настройки выхода на связь не были записаны.");
                }
            }
            catch
            {
            }
            finally
            {
                // Runs after an error and after the early return for a device with no sessions, so
                // the buttons are always turned back on.
                btnUpdateSessionsSettings.Enabled =
                btnApplySessionsSettings.Enabled =
                btnBackToSmsSettings.Enabled =
                btnFinishConfiguration.Enabled = true;

                Application.DoEvents();
            }
        }

        /// <summary>
        /// Writes the use flag and the time of one session entry as two separate writes. Both
        /// writes are attempted even when the first fails, and true needs both. The values come
        /// from the controls chosen by sessionSetting.Id, so an Id other than 0 or 1 writes false
        /// and a default TorrelorNexusDateTime.
        /// </summary>
        private bool WriteSessionSetting(LpgSessionSetting sessionSetting)
        {
            var useSessionSetting = new BoolSetting(
                id: 0,
                modbusAddress: sessionSetting.UseSessionModbusAddress,
                name: $"Использовать выход на связь {sessionSetting.Id}",
                description: $"Использовать выход на связь {sessionSetting.Id}",
                accessLevel: SettingAccessLevel.NotAuthorized
                );

            var sessionTimeSetting = new DateTimeSetting(
                id: 0,
                modbusAddress: sessionSetting.TimeOfSessionModbusAddress,
                name: $"Время выхода на связь {sessionSetting.Id}",
                description: $"Время выхода на связь {sessionSetting.Id}",
                accessLevel: SettingAccessLevel.NotAuthorized
                );

            AddLineIntoDebugLog($"Запись настройки выхода на связь {sessionSetting.Id}");
            SetInfoMessage($"Запись настройки выхода на связь {sessionSetting.Id}");

            try
            {
                var writerUse = new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, useSessionSetting);
                bool writeResultUse = writerUse.WriteSettingValue(GetUseSessionFlagFromControl(sessionSetting.Id));

                var writerTime = new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, sessionTimeSetting);
                bool writeResultTime = writerTime.WriteSettingValue(GetSessionTimeFromControl(sessionSetting.Id));

                if (writeResultUse && writeResultTime) return true;

                AddLineIntoDebugLog($"Ошибка записи настройки выхода на связь {sessionSetting.Id}");
                SetInfoMessage($"Не удалось записать значение настройки выхода на связь {sessionSetting.Id}");
                MessageBox.Show($"Не удалось записать значение настройки выхода на связь {sessionSetting.Id}", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog($"Ошибка записи настройки выхода на связь {sessionSetting.Id}");
                SetInfoMessage($"Не удалось записать значение настройки выхода на связь {sessionSetting.Id}");
                MessageBox.Show($"Не удалось записать значение настройки выхода на связь {sessionSetting.Id}", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Picks a minute count from the controls and writes it: 0 when the use box is cleared, the
        /// fixed count for a preset, otherwise hours and minutes combined. uint.Parse throws on an
        /// empty or non-numeric box, which lands in the catch and returns false with the error box.
        /// </summary>
        private bool WriteSessionIntervalSetting()
        {
            AddLineIntoDebugLog("Запись интервала выхода на связь...");
            SetInfoMessage("Запись интервала выхода на связь...");

            try
            {
                var intervalSetting = new Uint16Setting(
                    id: 0,
                    modbusAddress: CommonData.AccessInstance.LstLpgDevices[0].SessionIntervalMinutesModbusAddress,
                    name: "Интервал выхода на связь",
                    description: "Интервал выхода на связь",
                    accessLevel: SettingAccessLevel.NotAuthorized
                    );

                var writer = new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, intervalSetting);
                bool writeResult = false;

                if (bchbUseInterval.Checked)
                {
                    if (rbtnSessionInterval6Hours.Checked) writeResult = writer.WriteSettingValue(360);
                    else if (rbtnSessionInterval12Hours.Checked) writeResult = writer.WriteSettingValue(720);
                    else if (rbtnSessionInterval24Hours.Checked) writeResult = writer.WriteSettingValue(1440);
                    else if (rbtnSessionInterval48Hours.Checked) writeResult = writer.WriteSettingValue(2880);
                    else
                    {
                        // The result is minutes plus 60 times hours; for example, 2 hours and 15
                        // minutes give 135.
                        writeResult = writer.WriteSettingValue(uint.Parse(tbxSessionIntervalMinutes.Text) + 60 * uint.Parse(tbxSessionIntervalHours.Text));
                    }
                }
                else
                {
                    writeResult = writer.WriteSettingValue(0);
                }

                if (writeResult)
                {
                    AddLineIntoDebugLog("Запись интервала выхода на связь выполнена.");
                    SetInfoMessage("Запись интервала выхода на связь выполнена.");
                    return true;
                }

                AddLineIntoDebugLog("Ошибка записи интервала выхода на связь");
                SetInfoMessage("Ошибка записи интервала выхода на связь");
                MessageBox.Show("Не удалось записать значение интервала выхода на связь.", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog("Ошибка записи интервала выхода на связь");
                SetInfoMessage("Ошибка записи интервала выхода на связь");
                MessageBox.Show("Не удалось записать значение интервала выхода на связь.", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Resets session controls that are direct children of tpgSessionSettings and are visible.
        /// Controls are matched by name fragment, so renaming a control removes it from this reset.
        /// </summary>
        private void ClearSessionSettingsValue()
        {
            foreach (Control control in tpgSessionSettings.Controls)
            {
                if (control.Visible)
                {
                    // The cast expects any visible control whose name holds this fragment to be a
                    // DateTimePicker; continue skips the check box test for it.
                    if (control.Name.Contains("dtpSessionTime"))
                    {
                        (control as DateTimePicker).Value = DateTime.Today;
                        continue;
                    }

                    if (control.Name.Contains("bchbUseSession"))
                    {
                        (control as BigCheckBox).Checked = false;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Shows a time read from the unit in picker 0 or 1 and ignores any other id. Three hours
        /// are added here and subtracted in GetSessionTimeFromControl, so a time that is written
        /// and read back shows unchanged.
        /// </summary>
        private void DisplaySessionTimeSetting(TorrelorNexusDateTime value, int id)
        {
            switch (id)
            {
                case 0: dtpSessionTime0.Value = value.ConvertToTime().AddHours(3); break;
                case 1: dtpSessionTime1.Value = value.ConvertToTime().AddHours(3); break;
            }
        }

        /// <summary>
        /// Sets check box 0 or 1 from a flag read from the unit; any other id is ignored.
        /// </summary>
        private void DisplayUseSessionFlagSetting(bool value, int id)
        {
            switch (id)
            {
                case 0: bchbUseSession0.Checked = value; break;
                case 1: bchbUseSession1.Checked = value; break;
            }
        }

        /// <summary>
        /// Builds the time to write from a picker, shifted back three hours, so 12:00 on screen is
        /// passed on as 09:00. An index other than 0 or 1 gives a default TorrelorNexusDateTime.
        /// </summary>
        private TorrelorNexusDateTime GetSessionTimeFromControl(int index)
        {
            switch (index)
            {
                case 0: return new TorrelorNexusDateTime(dtpSessionTime0.Value.AddHours(-3));
                case 1: return new TorrelorNexusDateTime(dtpSessionTime1.Value.AddHours(-3));
                default: return new TorrelorNexusDateTime();
            }
        }

        /// <summary>
        /// Returns false for indexes other than 0 and 1, so WriteSessionSetting writes the flag as
        /// off for such an entry.
        /// </summary>
        private bool GetUseSessionFlagFromControl(int index)
        {
            switch (index)
            {
                case 0: return bchbUseSession0.Checked;
                case 1: return bchbUseSession1.Checked;
                default: return false;
            }
        }

        /// <summary>
        /// Sets the visibility of the connection warning from the session controls. The label shows
        /// when more than one of the two session flags and the interval flag is on. It also shows
        /// when the interval is the only one on and is set to 6 or 12 hours or to an own interval
        /// of at most 720 minutes. In all other cases it is hidden, including when nothing is on.
        /// </summary>
        private void ProcessSessionsWarning()
        {
            int sessionsSettingCount = 0;

            if (bchbUseSession0.Checked) sessionsSettingCount++;
            if (bchbUseSession1.Checked) sessionsSettingCount++;
            if (bchbUseInterval.Checked) sessionsSettingCount++;

            if (sessionsSettingCount > 1)
            {
                labConnectionWarning.Visible = true;
            }
            else
            {
                // Reached only when at most one flag is on, so a single session flag on its own
                // falls through to hiding the label.
                if (bchbUseInterval.Checked)
                {
                    if (rbtnSessionInterval12Hours.Checked ||
                        rbtnSessionInterval6Hours.Checked)
                    {
                        labConnectionWarning.Visible = true;
                        return;
                    }

                    if (rbtnOwnSessionInterval.Checked)
                    {
                        uint minutes = 0;
                        if (!string.IsNullOrEmpty(tbxSessionIntervalMinutes.Text))
                        {
                            // A failed TryParse leaves minutes at 0, so text that is not a number
                            // counts as zero instead of stopping the check.
                            uint.TryParse(tbxSessionIntervalMinutes.Text, out minutes);
                        }
                        uint hours = 0;
                        if (!string.IsNullOrEmpty(tbxSessionIntervalHours.Text))
                        {
                            uint.TryParse(tbxSessionIntervalHours.Text, out hours);
                        }

                        // Intervals of 720 minutes and below warn. For example, 12 hours 0 minutes
                        // gives 720 and shows the label, while 12 hours 1 minute gives 721 and
                        // hides it.
                        if (!(60 * hours + minutes > 720))
                        {
                            labConnectionWarning.Visible = true;
                            return;
                        }
                    }
                }

                labConnectionWarning.Visible = false;
            }
        }

        /// <summary>
        /// Checks each SMS entry's phone before writing and stops at the first bad entry with a
        /// message, returning false. Messages number entries as Id + 1, so entry 0 appears as 1. An
        /// empty list returns true.
        /// </summary>
        private bool CheckSmsSettings()
        {
            foreach (LpgSmsSetting smsSetting in CommonData.AccessInstance.LstLpgDevices[0].LstSmsSettings)
            {
                string phoneString = GetPhoneFromControl(smsSetting.Id);

                // The cleaned phone must be empty or exactly 12 characters. For example, text such
                // as +7 (912) 345-67-89 cleans to +79123456789, which is twelve characters and
                // passes, while a partly filled box cleans to fewer characters and fails.
                if (phoneString.Length != 12 && phoneString.Length != 0)
                {
                    MessageBox.Show($"Телефон для настройки {smsSetting.Id + 1} введен некорректно.");
                    return false;
                }

                // An entry with the alarm flag set must also have a phone; an empty phone alone is
                // accepted.
                if (GetSendAlarmSmsFlag(smsSetting.Id) && GetPhoneFromControl(smsSetting.Id) == string.Empty)
                {
                    MessageBox.Show($"Укажите телефон для настройки {smsSetting.Id + 1}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads every SMS entry and displays it. Buttons are disabled for the duration and
        /// re-enabled in the finally block, after any exception or early return.
        /// </summary>
        private void ReadAndDisplayAllSmsSettings()
        {
            btnUpdateSmsSettings.Enabled =
            btnApplySmsSettings.Enabled =
            btnBackToConnectionSettings.Enabled =
            btnGoToSessionSettings.Enabled = false;

            Application.DoEvents();

            try
            {
                if (CommonData.AccessInstance.LstLpgDevices[0].LstSmsSettings.Count == 0) return;

                // The controls are cleared first, so an entry that fails to read shows empty
                // rather than an older value. This also unchecks the bchbSendSms boxes, which this
                // read does not refill.
                ClearSmsSettingsValue();

                AddLineIntoDebugLog("Чтение настроек SMS...");
                SetInfoMessage("Чтение настроек SMS...");

                int counter = 0;

                foreach (LpgSmsSetting smsSetting in CommonData.AccessInstance.LstLpgDevices[0].LstSmsSettings)
                {
                    // ReadSmsSetting displays whatever part of an entry arrived, but it is counted
                    // here only when both values did.
                    if (ReadSmsSetting(smsSetting)) counter++;
                }

                if (counter == 0)
                {
                    AddLineIntoDebugLog("Не удалось считать настройки SMS.");
                    SetInfoMessage("Не удалось считать настройки SMS.");
                    MessageBox.Show("Не удалось считать настройки SMS.");
                }
                else if (counter == CommonData.AccessInstance.LstLpgDevices[0].LstSmsSettings.Count)
                {
                    AddLineIntoDebugLog("Все настройки SMS успешно считаны.");
                    SetInfoMessage("Все настройки SMS успешно считаны.");
                }
                else
                {
                    AddLineIntoDebugLog("Некоторые настройки SMS не были считаны");
                    SetInfoMessage("Некоторые настройки SMS не были считаны");
                    MessageBox.Show("Некоторые настройки SMS не были считаны");
                }
            }
            catch
            {
            }
            finally
            {
                btnUpdateSmsSettings.Enabled =
                btnApplySmsSettings.Enabled =
                btnBackToConnectionSettings.Enabled =
                btnGoToSessionSettings.Enabled = true;

                Application.DoEvents();
            }
        }

        /// <summary>
        /// Reads the phone and the alarm SMS flag of one entry in a single multi-setting request,
        /// with the phone limited to 16 characters. Each value that arrives is displayed even if
        /// the other is missing, and true needs both.
        /// </summary>
        private bool ReadSmsSetting(LpgSmsSetting smsSetting)
        {
            var phoneSetting = new StringSetting(
                id: 0,
                modbusAddress: smsSetting.PhoneNumberModbusAddress,
                name: $"Телефон {smsSetting.Id}",
                description: $"Телефон {smsSetting.Id}",
                accessLevel: SettingAccessLevel.NotAuthorized)
            { MaxLength = 16 };

            var sendAlarmSmsSetting = new BoolSetting(
                id: 0,
                modbusAddress: smsSetting.AlarmSmsModbusAddress,
                name: $"Флаг передачи аварийной SMS {smsSetting.Id}",
                description: $"Флаг передачи аварийной SMS {smsSetting.Id}",
                accessLevel: SettingAccessLevel.NotAuthorized
                );

            AddLineIntoDebugLog($"Чтение настройки SMS {smsSetting.Id}");
            SetInfoMessage($"Чтение настройки SMS {smsSetting.Id}");

            try
            {
                var reader = new MultipleSettingsReadEntity(CommonData.AccessInstance.SerialPort, this, 1, new List<Setting> { phoneSetting, sendAlarmSmsSetting });
                reader.GetSettingsValue();

                if (phoneSetting.HasCurrentValue)
                {
                    DisplaySmsSettingPhone(phoneSetting.StringCurrentValue, smsSetting.Id);
                }

                if (sendAlarmSmsSetting.HasCurrentValue)
                {
                    // The cast unboxes CurrentValue as bool, which a BoolSetting with a value is
                    // expected to hold.
                    DisplaySmsSettingSendAlarmSms((bool)sendAlarmSmsSetting.CurrentValue, smsSetting.Id);
                }

                if (phoneSetting.HasCurrentValue && sendAlarmSmsSetting.HasCurrentValue) return true;

                AddLineIntoDebugLog($"Не удалось прочесть значение настройки SMS {smsSetting.Id}.");
                SetInfoMessage($"Не удалось прочесть значение настройки SMS {smsSetting.Id}.");
                MessageBox.Show($"Не удалось прочесть значение настройки SMS {smsSetting.Id}.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog($"Не удалось прочесть значение настройки SMS {smsSetting.Id}.");
                SetInfoMessage($"Не удалось прочесть значение настройки SMS {smsSetting.Id}.");
                MessageBox.Show($"Не удалось прочесть значение настройки SMS {smsSetting.Id}.", "Ошибка чтения", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as WriteAllSessionSettings, but for the SMS entries and the SMS
        /// page's four buttons. There is no interval step, so the outcome depends only on how many
        /// entries were written.
        /// </summary>
        private void WriteAllSmsSettings()
        {
            btnUpdateSmsSettings.Enabled =
            btnApplySmsSettings.Enabled =
            btnBackToConnectionSettings.Enabled =
            btnGoToSessionSettings.Enabled = false;

            Application.DoEvents();

            try
            {
                if (CommonData.AccessInstance.LstLpgDevices[0].LstSmsSettings.Count == 0) return;

                AddLineIntoDebugLog("Запись настроек SMS...");
                SetInfoMessage("Запись настроек SMS...");

                int counter = 0;

                foreach (LpgSmsSetting smsSetting in CommonData.AccessInstance.LstLpgDevices[0].LstSmsSettings)
                {
                    if (WriteSmsSetting(smsSetting)) counter++;
                }

                if (counter == 0)
                {
                    AddLineIntoDebugLog("Не удалось записать настройки SMS.");
                    SetInfoMessage("Не удалось записать настройки SMS.");
                    MessageBox.Show("Не удалось записать настройки  SMS.");
                }
                else if (counter == CommonData.AccessInstance.LstLpgDevices[0].LstSmsSettings.Count)
                {
                    AddLineIntoDebugLog("Все настройки SMS успешно записаны.");
                    SetInfoMessage("Все настройки SMS успешно записаны.");
                }
                else
                {
                    AddLineIntoDebugLog("Некоторые настройки SMS не были записаны.");
                    SetInfoMessage("Некоторые настройки SMS не были записаны.");
                    MessageBox.Show("Некоторые настройки SMS не были записаны.");
                }
            }
            catch
            {
            }
            finally
            {
                btnUpdateSmsSettings.Enabled =
                btnApplySmsSettings.Enabled =
                btnBackToConnectionSettings.Enabled =
                btnGoToSessionSettings.Enabled = true;

                Application.DoEvents();
            }
        }

        /// <summary>
        /// Writes the cleaned phone and then the alarm flag of one entry; both writes are
        /// attempted, and true needs both. A box holding only the prefix or nothing writes an empty
        /// phone string.
        /// </summary>
        private bool WriteSmsSetting(LpgSmsSetting smsSetting)
        {
            var phoneSetting = new StringSetting(
                id: 0,
                modbusAddress: smsSetting.PhoneNumberModbusAddress,
                name: $"Телефон {smsSetting.Id}",
                description: $"Телефон {smsSetting.Id}",
                accessLevel: SettingAccessLevel.NotAuthorized)
            { MaxLength = 16 };

            var sendAlarmSmsSetting = new BoolSetting(
                id: 0,
                modbusAddress: smsSetting.AlarmSmsModbusAddress,
                name: $"Флаг передачи аварийной SMS {smsSetting.Id}",
                description: $"Флаг передачи аварийной SMS {smsSetting.Id}",
                accessLevel: SettingAccessLevel.NotAuthorized
                );

            AddLineIntoDebugLog($"Запись настройки SMS {smsSetting.Id}");
            SetInfoMessage($"Запись настройки SMS {smsSetting.Id}");

            try
            {
                var writerPhone = new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, phoneSetting);
                bool writeResultPhone = writerPhone.WriteSettingValue(GetPhoneFromControl(smsSetting.Id));

                var writerSendAlarmSms = new SingleSettingWriteEntity(CommonData.AccessInstance.SerialPort, this, 1, sendAlarmSmsSetting);
                bool writeResultSendAlarmSms = writerSendAlarmSms.WriteSettingValue(GetSendAlarmSmsFlag(smsSetting.Id));

                if (writeResultPhone && writeResultSendAlarmSms) return true;

                AddLineIntoDebugLog($"Ошибка записи настройки SMS {smsSetting.Id}");
                SetInfoMessage($"Ошибка записи настройки SMS {smsSetting.Id}");
                MessageBox.Show($"Не удалось записать значение настройки SMS {smsSetting.Id}", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            catch (Exception)
            {
                AddLineIntoDebugLog($"Ошибка записи настройки SMS {smsSetting.Id}");
                SetInfoMessage($"Ошибка записи настройки SMS {smsSetting.Id}");
                MessageBox.Show($"Не удалось записать значение настройки SMS {smsSetting.Id}", "Ошибка записи", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Clears visible phone boxes and SMS check boxes that are direct children of
        /// tpgSmsSettings. Like the session reset, it matches controls by name fragment.
        /// </summary>
        private void ClearSmsSettingsValue()
        {
            foreach (Control control in tpgSmsSettings.Controls)
            {
                if (control.Visible)
                {
                    if (control.Name.Contains("mtbxPhone"))
                    {
                        (control as MaskedTextBox).Text = string.Empty;
                        continue;
                    }

                    if (control.Name.Contains("bchbSendSms") || control.Name.Contains("bchbSendAlarmSms"))
                    {
                        (control as BigCheckBox).Checked = false;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Shows a read phone in box 0, 1 or 2; any other id is ignored.
        /// </summary>
        private void DisplaySmsSettingPhone(string value, int id)
        {
            switch (id)
            {
                case 0: mtbxPhone0.Text = value; break;
                case 1: mtbxPhone1.Text = value; break;
                case 2: mtbxPhone2.Text = value; break;
            }
        }

        /// <summary>
        /// Sets alarm box 0, 1 or 2 from a read flag; any other id is ignored.
        /// </summary>
        private void DisplaySmsSettingSendAlarmSms(bool value, int id)
        {
            switch (id)
            {
                case 0: bchbSendAlarmSms0.Checked = value; break;
                case 1: bchbSendAlarmSms1.Checked = value; break;
                case 2: bchbSendAlarmSms2.Checked = value; break;
            }
        }

        /// <summary>
        /// Returns an empty string for an unknown index, which CheckSmsSettings accepts as no
        /// phone.
        /// </summary>
        private string GetPhoneFromControl(int index)
        {
            switch (index)
            {
                case 0: return HandlePhone(mtbxPhone0);
                case 1: return HandlePhone(mtbxPhone1);
                case 2: return HandlePhone(mtbxPhone2);
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns false for an index outside 0 to 2, so such an entry is written with the alarm
        /// flag off.
        /// </summary>
        private bool GetSendAlarmSmsFlag(int index)
        {
            switch (index)
            {
                case 0: return bchbSendAlarmSms0.Checked;
                case 1: return bchbSendAlarmSms1.Checked;
                case 2: return bchbSendAlarmSms2.Checked;
                default: return false;
            }
        }

        /// <summary>
        /// Strips dashes, brackets, underscores and spaces, keeping the plus, the digits and
        /// anything else typed. A box with only the prefix, such as +7 (___) ___-__-__, strips to
        /// +7 and counts as no phone.
        /// </summary>
        private string HandlePhone(MaskedTextBox maskedText)
        {
            string phone = maskedText.Text.Replace("-", "").Replace("(", "").Replace(")", "").Replace("_", "").Replace(" ", "").Trim();
            return phone == "+7" ? string.Empty : phone;
        }

        /// <summary>
        /// Switches to the identification tab and starts a search. The next-step and restore
        /// buttons stay disabled until DeviceRecognizeWorker_RunWorkerCompleted gets a serial
        /// number.
        /// </summary>
        private void GoToDeviceIdentificationTab()
        {
            btnGoToConnectionSettings.Enabled = false;
            btnRestoreDefaults.Enabled = false;
            tabControlMain.SelectTab(tpgIdentification);
            labSerialNumber.Text = "Распознавание устройства...";
            tbxSerialNumber.Text = string.Empty;
            StartDeviceIdentification();
        }

        /// <summary>
        /// Runs on the worker thread and returns the candidate port names. It returns null when
        /// ComPortsCheck fills the not-found text or returns no list, and its progress lines reach
        /// the debug log through ReportProgress.
        /// </summary>
        private List<string> GetComPortNames()
        {
            _deviceRecognizeWorker.ReportProgress(0, "Определяется порт, к которому подключено устройство.");

            string notFoundList;
            var result = ComPortsCheck.GetAllComPorts(out notFoundList);

            if (!string.IsNullOrEmpty(notFoundList))
            {
                _deviceRecognizeWorker.ReportProgress(0, "Порт, к которому подключено устройство, не найден: " + notFoundList);
                return null;
            }

            if (result == null)
            {
                _deviceRecognizeWorker.ReportProgress(0, "Порт, к которому подключено устройство, не найден.");
                return null;
            }

            _deviceRecognizeWorker.ReportProgress(0, "Обнаружены порты, к которым может быть подключено устройство: " + ComPortsCheck.ConcatPortNames(result));

            return result;
        }

        /// <summary>
        /// Opens the named port at 57600 baud, leaving other settings at SerialPort's defaults, and
        /// stores it as the shared port before opening it. If Open throws, the shared port is the
        /// new unopened object, which the search loop's IsOpen check then leaves alone.
        /// </summary>
        private bool ConnectToComPort(string comName)
        {
            _deviceRecognizeWorker.ReportProgress(0, "Подключение к порту...");

            try
            {
                var port = new SerialPort(comName);
                port.BaudRate = 57600;
                CommonData.AccessInstance.SerialPort = port;
                CommonData.AccessInstance.SerialPort.Open();
                _deviceRecognizeWorker.ReportProgress(0, "Подключение к порту " + comName + " успешно.");
                return true;
            }
            catch (Exception exception)
            {
                _deviceRecognizeWorker.ReportProgress(0, "Ошибка открытия порта " + comName + ": " + exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the 32-bit serial number at the given address and returns it as a decimal string,
        /// or null when no value arrived. Exceptions from the reader reach the caller.
        /// _deviceRecognizeWorker must already exist, as StartDeviceIdentification ensures.
        /// </summary>
        public string GetSerialNumber(ushort modbusAddress)
        {
            _deviceRecognizeWorker.ReportProgress(0, "Чтение серийного номера...");
            // Percent 3 carries no text, so DeviceRecognizeWorker_ProgressChanged ignores it.
            _deviceRecognizeWorker.ReportProgress(3);

            Setting serialNumberSetting = new Uint32Setting(
                0,
                modbusAddress,
                "Серийный номер",
                "Серийный номер",
                SettingAccessLevel.OpenedForAll
            );

            MultipleSettingsReadEntity multipleSettingReader = new MultipleSettingsReadEntity(
                CommonData.AccessInstance.SerialPort,
                this,
                1,
                new List<Setting> { serialNumberSetting }
            );

            multipleSettingReader.GetSettingsValue();

            if (serialNumberSetting.HasCurrentValue)
            {
                _deviceRecognizeWorker.ReportProgress(0, "Чтение серийного номера успешно.");
                // Convert.ToUInt32 turns the boxed value into a number, so the string has no
                // leading zeros or separators, for example 1234567.
                return Convert.ToUInt32(serialNumberSetting.CurrentValue).ToString();
            }

            _deviceRecognizeWorker.ReportProgress(0, "Не удалось прочесть серийный номер.");
            return null;
        }

        /// <summary>
        /// No driver package or device API is used here: the wizard goes straight to
        /// identification, where the port lookup reports a missing port.
        /// </summary>
        private void CheckDriverAndGoToIdentificationTab()
        {
            GoToDeviceIdentificationTab();
        }

        private BackgroundWorker _deviceRecognizeWorker;

        /// <summary>
        /// Starts the search for the unit on the recognition worker. A search that is still
        /// running goes on and reports its result.
        /// </summary>
        private void StartDeviceIdentification()
        {
            // The worker is created once and its three handlers attached once, so repeated calls
            // do not stack handlers.
            if (_deviceRecognizeWorker == null)
            {
                _deviceRecognizeWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                _deviceRecognizeWorker.DoWork += DeviceRecognizeWorker_DoWork;
                _deviceRecognizeWorker.ProgressChanged += DeviceRecognizeWorker_ProgressChanged;
                _deviceRecognizeWorker.RunWorkerCompleted += DeviceRecognizeWorker_RunWorkerCompleted;
            }

            // RunWorkerAsync throws while the worker is busy, which is why the busy case is
            // skipped.
            if (!_deviceRecognizeWorker.IsBusy)
                _deviceRecognizeWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Only requests cancellation. DoWork stops at its next CancellationPending check, within
        /// about 100 ms during the pause, but a serial number read already in progress finishes
        /// first.
        /// </summary>
        private void StopDeviceIdentification()
        {
            if (_deviceRecognizeWorker != null && _deviceRecognizeWorker.IsBusy)
                _deviceRecognizeWorker.CancelAsync();
        }

        /// <summary>
        /// Tries every port in turn until a unit returns its serial number. When none answers, the
        /// search is repeated after RecognizingIntervalSeconds, until it is cancelled.
        /// </summary>
        private void DeviceRecognizeWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;

            while (!worker.CancellationPending)
            {
                List<string> portNames = GetComPortNames();

                if (portNames != null)
                {
                    foreach (string portName in portNames)
                    {
                        if (worker.CancellationPending)
                            break;

                        // The port tried before is closed before the next one is opened.
                        if (CommonData.AccessInstance.SerialPort != null && CommonData.AccessInstance.SerialPort.IsOpen)
                            CommonData.AccessInstance.SerialPort.Close();

                        // A port that fails to open is skipped, and the remaining ports are still
                        // tried.
                        if (!ConnectToComPort(portName))
                            continue;

                        try
                        {
                            // The read pumps window messages while it waits (Application.DoEvents), so it
                            // runs on the window's thread: under Mono's X11 driver a second thread pumping
                            // takes X events the window waits for (scrolling the log), and the window hangs.
                            string serialNumber = (string)Invoke(new Func<string>(() => GetSerialNumber(CommonData.AccessInstance.ModbusAddressSerialNumber)));
                            if (serialNumber != null)
                            {
                                // The port that answered stays open as the shared port, and the
                                // run ends with the serial number as its result.
                                e.Result = serialNumber;
                                return;
                            }
                        }
                        catch (Exception exception)
                        {
                            // An exception from the read, rethrown on this thread by Invoke, is
                            // logged and the next port is tried.
                            worker.ReportProgress(0, "Ошибка чтения серийного номера: " + exception.Message);
                        }
                    }
                }

                if (worker.CancellationPending)
                    break;

                // The wait lasts RecognizingIntervalSeconds; for example, 5 seconds is taken as 50
                // steps of 100 ms.
                worker.ReportProgress(0, "Устройство не обнаружено. Повторный поиск через " +
                    CommonData.AccessInstance.RecognizingIntervalSeconds + " с.");

                // The pause is taken in short steps so that a cancellation is noticed at once.
                for (int i = 0; i < CommonData.AccessInstance.RecognizingIntervalSeconds * 10 && !worker.CancellationPending; i++)
                    Thread.Sleep(100);
            }

            // Reached only through cancellation, since a found number returns earlier; marking the
            // run cancelled makes RunWorkerCompleted skip it.
            e.Cancel = true;
        }

        /// <summary>
        /// Percent 0 carries a line for the log; other percents carry no text.
        /// </summary>
        private void DeviceRecognizeWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The check on UserState keeps a text-less report, such as percent 3 or a null state,
            // out of the log.
            if (e.ProgressPercentage == 0 && e.UserState != null)
                AddLineIntoDebugLog(e.UserState.ToString());
        }

        /// <summary>
        /// Shows the serial number of the unit found and lets the wizard go on.
        /// </summary>
        private void DeviceRecognizeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Cancelled and e.Error are tested before e.Result because reading Result throws
            // when the run was cancelled or failed, and the short-circuit prevents that read.
            if (e.Cancelled || e.Error != null || e.Result == null)
                return;

            tbxSerialNumber.Text = (string)e.Result;
            labSerialNumber.Text = "Устройство распознано. Серийный номер: " + (string)e.Result;
            btnGoToConnectionSettings.Enabled = true;
            btnRestoreDefaults.Enabled = true;
        }
    }
}
