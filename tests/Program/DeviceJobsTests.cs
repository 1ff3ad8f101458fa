/*
 * Drives the main form page by page against a unit on a /dev/ttyUSB link. It checks what each page
 * reads from the unit, what it writes back, and how its input checks refuse bad entries. Each test
 * runs inside OnShownForm, and most call Identify first, which waits until the button to the
 * connection page is enabled. Controls are taken by field name with Field, and Click presses a
 * button, answers any message boxes and returns their texts. PumpUntil keeps the form's message
 * loop running while exchanges finish, and WithSetting runs a body with a program setting set to a
 * given value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static ConfiguratorLpg.Tests.Program.FrmMainTests;

namespace ConfiguratorLpg.Tests.Program
{
    /// <summary>
    /// The wizard's device jobs from the window against the unit stand-in, linked as /dev/ttyUSBn so
    /// that the program's port lookup lists it. Register map: ConfiguratorLpg/LpgDevices.xml.
    /// </summary>
    [Collection("FrmMain")]
    public class DeviceJobsTests
    {
        /// <summary>
        /// 0xE240 is 57920, and the high word 1 adds 65536, giving 123456.
        /// </summary>
        private const string SerialLow = "0=0xE240", SerialHigh = "1=1";    // 123456, low word first

        [Fact]
        public void Identification_KeepsTryingWhileNoUnitAnswersThenShowsTheSerialNumber()
        {
            // Both units in this test use the same link, so the second one is created only after
            // the first is disposed.
            const string link = "/dev/ttyUSB871";
            // The one-second retry interval lets two retries fit well inside PumpUntil's 20 s
            // limit, and debug mode is on so the retry messages can be read from rtbDebugLog.
            WithSetting("DebugMode", true, () => WithSetting("RecognizingIntervalSeconds", 1, () => OnShownForm(form =>
            {
                var log = Field<RichTextBox>(form, "rtbDebugLog");
                // This unit answers only as slave 2 while the form asks slave 1, so every
                // identification attempt goes unanswered.
                using (var silent = new UnitLine(2, link, SerialLow, SerialHigh))
                {
                    GoToIdentification(form);
                    PumpUntil(() => Count(log.Text, "Устройство не обнаружено. Повторный поиск через 1 с.") >= 2);
                    // The identification request reads two input registers from address 0 of slave
                    // 1, the two words of the serial number.
                    Assert.True(silent.Lines.Count(l => l == "<- 01 04 00 00 00 02 71 CB") >= 2);
                    Assert.False(Field<Button>(form, "btnGoToConnectionSettings").Enabled);
                }
                // The next retry finds a slave-1 unit on the same link without any further click.
                using (new UnitLine(1, link, SerialLow, SerialHigh))
                {
                    PumpUntil(() => Field<Button>(form, "btnGoToConnectionSettings").Enabled);
                    Assert.Equal("123456", Field<TextBox>(form, "tbxSerialNumber").Text);
                    Assert.Equal("Устройство распознано. Серийный номер: 123456", Field<Label>(form, "labSerialNumber").Text);
                    Assert.True(Field<Button>(form, "btnRestoreDefaults").Enabled);
                }
            })));
        }

        [Fact]
        public void RestoreDefaults_WritesTheFlagCoilAndIdentifiesAgain()
        {
            using (var unit = new UnitLine(1, "/dev/ttyUSB872", SerialLow, SerialHigh))
            OnShownForm(form =>
            {
                Identify(form);
                // Answering Yes confirms the restore. The two boxes are the confirmation question
                // and the success notice.
                var boxes = Click(form, "btnRestoreDefaults", DialogResult.Yes);
                Assert.Equal(2, boxes.Length);
                Assert.StartsWith("Команда на восстановление заводских настроек успешно отправлена.", boxes[1]);
                // Restoring defaults sets coil 300 (0x012C) to FF00.
                unit.WaitForLine("<- 01 05 01 2C FF 00");
                Assert.Same(Field<TabPage>(form, "tpgIdentification"), Field<TabControl>(form, "tabControlMain").SelectedTab);
                PumpUntil(() => Field<Button>(form, "btnGoToConnectionSettings").Enabled);
                // Identification runs again after the restore, so the serial-number request
                // appears exactly twice in all.
                Assert.Equal(2, unit.Lines.Count(l => l == "<- 01 04 00 00 00 02 71 CB"));
            });
        }

        [Fact]
        public void ConnectionSettings_ShowsTheUnitsValuesAndWritesTheChosenOperator()
        {
            // Strings at 100, 120, 140 and 160 fill the four text fields, and register 180 holds
            // port 5000.
            var seeds = Chars(100, "internet.beeline.ru").Concat(Chars(120, "beeline")).Concat(Chars(140, "beeline"))
                .Concat(Chars(160, "lpg.example.net")).Concat(new[] { "180=5000", SerialLow, SerialHigh });
            using (new UnitLine(1, "/dev/ttyUSB873", seeds.ToArray()))
            OnShownForm(form =>
            {
                Identify(form);
                Assert.Empty(Click(form, "btnGoToConnectionSettings"));
                Assert.Equal(new[] { "internet.beeline.ru", "beeline", "beeline", "lpg.example.net", "5000" }, Connection(form));
                // Index 1 is the operator whose preset matches the seeded APN, user and password.
                Assert.Equal(1, Field<ComboBox>(form, "cbxTelecomOperator").SelectedIndex);

                // Picking operator 3 puts its preset in the first three fields and leaves server
                // and port as they were read.
                Field<ComboBox>(form, "cbxTelecomOperator").SelectedIndex = 3;
                Assert.Equal(new[] { "public.mc", "internet", "internet", "lpg.example.net", "5000" }, Connection(form));
                Field<CheckBox>(form, "chbShowExtraConnectionSettings").Checked = true;
                Field<TextBox>(form, "tbxPort").Text = "7000";
                // Going on to the SMS page writes the connection page, and no message box opens.
                Assert.Empty(Click(form, "btnGoToSmsSettings"));

                // Going back reads the page again from the unit.
                Assert.Empty(Click(form, "btnBackToConnectionSettings"));
                // The values come back from the unit, port 7000 included, which shows they were
                // written.
                Assert.Equal(new[] { "public.mc", "internet", "internet", "lpg.example.net", "7000" }, Connection(form));
                Assert.Equal(3, Field<ComboBox>(form, "cbxTelecomOperator").SelectedIndex);
            });
        }

        [Fact]
        public void SmsSettings_ShowsTheUnitsPhonesAndFlagsAndWritesThem()
        {
            // The phone is stored as a string at 200, and coil 303 seeded on makes only the first
            // alarm flag read as set.
            using (new UnitLine(1, "/dev/ttyUSB874", Chars(200, "+79161234567").Concat(new[] { "c303=1", SerialLow, SerialHigh }).ToArray()))
            OnShownForm(form =>
            {
                Identify(form);
                ShowPage(form, "tpgSmsSettings");
                Assert.Empty(Click(form, "btnUpdateSmsSettings"));
                // Empty phones show only the mask's fixed characters.
                Assert.Equal(new[] { "+7 (916) 123-45-67", "+7 (   )    -  -", "+7 (   )    -  -" }, Sms(form, "mtbxPhone", b => b.Text));
                Assert.Equal(new[] { true, false, false }, Sms(form, "bchbSendAlarmSms", b => ((CheckBox)b).Checked));

                Field<CheckBox>(form, "bchbSendAlarmSms0").Checked = false;
                Field<CheckBox>(form, "bchbSendAlarmSms2").Checked = true;
                // Ten digits fill the mask after the fixed +7.
                Field<MaskedTextBox>(form, "mtbxPhone2").Text = "9035556677";
                Assert.Empty(Click(form, "btnApplySmsSettings"));
                // Reading the page again shows the phones and flags just written.
                Assert.Empty(Click(form, "btnUpdateSmsSettings"));
                Assert.Equal(new[] { "+7 (916) 123-45-67", "+7 (   )    -  -", "+7 (903) 555-66-77" }, Sms(form, "mtbxPhone", b => b.Text));
                Assert.Equal(new[] { false, false, true }, Sms(form, "bchbSendAlarmSms", b => ((CheckBox)b).Checked));
            });
        }

        [Fact]
        public void SessionSettings_ShowsTheUnitsScheduleWritesItBackAndWarnsOfFrequentSessions()
        {
            // 09:30:00 with zero date fields; the page shows unit times three hours later.
            using (new UnitLine(1, "/dev/ttyUSB875", "190=0x9780", "c301=1", "181=90", SerialLow, SerialHigh))
            OnShownForm(form =>
            {
                Identify(form);
                ShowPage(form, "tpgSessionSettings");
                var warning = Field<Label>(form, "labConnectionWarning");
                Assert.Empty(Click(form, "btnUpdateSessionsSettings"));
                Assert.Equal(new TimeSpan(12, 30, 0), Field<DateTimePicker>(form, "dtpSessionTime0").Value.TimeOfDay);
                Assert.Equal(new TimeSpan(3, 0, 0), Field<DateTimePicker>(form, "dtpSessionTime1").Value.TimeOfDay);
                // Only the first session and the interval come back enabled.
                Assert.Equal(new[] { true, false, true }, new[] { "bchbUseSession0", "bchbUseSession1", "bchbUseInterval" }.Select(n => Field<CheckBox>(form, n).Checked));
                Assert.True(Field<RadioButton>(form, "rbtnOwnSessionInterval").Checked);
                // Register 181 holds 90 minutes, which the page shows as 1 hour 30 minutes.
                Assert.Equal("1:30", Field<TextBox>(form, "tbxSessionIntervalHours").Text + ":" + Field<TextBox>(form, "tbxSessionIntervalMinutes").Text);
                Assert.True(warning.Visible);    // two sources

                // With session 0 off, only the interval remains, and 90 minutes still raises the
                // warning. The 24-hour choice clears it and the 12-hour choice raises it again.
                Field<CheckBox>(form, "bchbUseSession0").Checked = false;
                Assert.True(warning.Visible);    // 90 minutes
                Field<RadioButton>(form, "rbtnSessionInterval24Hours").Checked = true;
                Assert.False(warning.Visible);
                Field<RadioButton>(form, "rbtnSessionInterval12Hours").Checked = true;
                Assert.True(warning.Visible);
                Assert.Empty(Click(form, "btnApplySessionsSettings"));
                // The re-read keeps the 12-hour choice and the disabled session, and session 0's
                // time is unchanged.
                Assert.Empty(Click(form, "btnUpdateSessionsSettings"));
                Assert.True(Field<RadioButton>(form, "rbtnSessionInterval12Hours").Checked);
                Assert.False(Field<CheckBox>(form, "bchbUseSession0").Checked);
                Assert.Equal(new TimeSpan(12, 30, 0), Field<DateTimePicker>(form, "dtpSessionTime0").Value.TimeOfDay);

                Field<CheckBox>(form, "bchbUseInterval").Checked = false;
                Assert.False(warning.Visible);
                // Finishing moves to the final tab, and the later re-read showing the interval off
                // confirms the page was written on the way.
                Assert.Empty(Click(form, "btnFinishConfiguration"));
                Assert.Same(Field<TabPage>(form, "tpgFinishConfiguration"), Field<TabControl>(form, "tabControlMain").SelectedTab);
                ShowPage(form, "tpgSessionSettings");
                Assert.Empty(Click(form, "btnUpdateSessionsSettings"));
                Assert.False(Field<CheckBox>(form, "bchbUseInterval").Checked);
            });
        }

        [Fact]
        public void ExchangeLog_ShowsEachFrameInHexInTheBoxAndLogTxt()
        {
            // Removing Log.txt first leaves only this test's lines in the file compared below.
            File.Delete("Log.txt");
            try
            {
                using (new UnitLine(1, "/dev/ttyUSB876", SerialLow, SerialHigh))
                WithSetting("DebugMode", true, () => WithSetting("KeepTextLog", true, () => OnShownForm(form =>
                {
                    Identify(form);
                    string log = Field<RichTextBox>(form, "rtbDebugLog").Text;
                    // A request row holds " >> ", the frame in hex including its CRC 71CB, and
                    // then the log text.
                    Assert.Contains(" >> 01040000000271CB Запрос на чтение Серийный номер\n", log);
                    // The reply is slave 01, function 04, 4 bytes, words E240 and 0001, and CRC
                    // 0DE8, decoded as 123456.
                    Assert.Contains(" >> 010404E24000010DE8 Чтение успешно: 123456\n", log);
                    Assert.Equal(log, File.ReadAllText("Log.txt"));
                })));
            }
            finally
            {
                File.Delete("Log.txt");
            }
        }

        [Fact]
        public void Checks_RefuseBadEntriesWithTheirMessageAndWriteNothing()
        {
            using (var unit = new UnitLine(1, "/dev/ttyUSB877", SerialLow, SerialHigh))
            OnShownForm(form =>
            {
                Identify(form);
                Action<string, string> text = (box, value) => Field<TextBoxBase>(form, box).Text = value;
                // The cases run in order and build on each other. Each change fills the field
                // named in the previous message or adds a new bad entry, and only the first
                // problem is reported. That is why the port emptied first is only complained of
                // once APN, user, password and server are filled in.
                var cases = new (string page, string button, Action change, string message)[]
                {
                    ("tpgConnectionSettings", "btnApplyConnectionSettings", () => text("tbxPort", ""), "Укажите точку доступа к сети."),
                    ("tpgConnectionSettings", "btnGoToSmsSettings", () => text("tbxApn", "a"), "Укажите пользователя."),
                    ("tpgConnectionSettings", "btnApplyConnectionSettings", () => text("tbxUser", "u"), "Укажите пароль."),
                    ("tpgConnectionSettings", "btnApplyConnectionSettings", () =>
                    {
                        text("tbxPassword", "p");
                        Field<CheckBox>(form, "chbShowExtraConnectionSettings").Checked = true;
                    }, "Укажите адрес сервера."),
                    ("tpgConnectionSettings", "btnApplyConnectionSettings", () => text("tbxServer", "s"), "Укажите порт."),
                    ("tpgConnectionSettings", "btnApplyConnectionSettings", () => text("tbxPort", "-1"), "Порт указан некорректно."),
                    ("tpgSmsSettings", "btnApplySmsSettings", () => text("mtbxPhone1", "916123"), "Телефон для настройки 2 введен некорректно."),
                    ("tpgSmsSettings", "btnGoToSessionSettings", () =>
                    {
                        text("mtbxPhone1", "");
                        // Clearing phone 2 and turning on alarms for phone 3 asks for phone 3
                        // itself.
                        Field<CheckBox>(form, "bchbSendAlarmSms2").Checked = true;
                    }, "Укажите телефон для настройки 3"),
                    ("tpgSessionSettings", "btnApplySessionsSettings", () =>
                    {
                        Field<CheckBox>(form, "bchbUseInterval").Checked = true;
                        Field<RadioButton>(form, "rbtnOwnSessionInterval").Checked = true;
                    }, "Укажите интервал."),
                    ("tpgSessionSettings", "btnFinishConfiguration", () => text("tbxSessionIntervalMinutes", "x"), "Интервал (минуты) указан некорректно."),
                    ("tpgSessionSettings", "btnApplySessionsSettings", () =>
                    {
                        // 135 minutes is accepted, but the hours box now holds "x", which is
                        // refused.
                        text("tbxSessionIntervalMinutes", "135");
                        text("tbxSessionIntervalHours", "x");
                    }, "Интервал (часы) указан некорректно."),
                };
                foreach (var c in cases)
                {
                    ShowPage(form, c.page);
                    c.change();
                    // Each refused click shows exactly one box with the expected message and
                    // leaves the same page selected.
                    Assert.Equal(new[] { c.message }, Click(form, c.button));
                    Assert.Same(Field<TabPage>(form, c.page), Field<TabControl>(form, "tabControlMain").SelectedTab);
                }
                // No write of any kind (functions 5, 6 or 16) reached the unit while entries were
                // being refused.
                Assert.DoesNotContain(unit.Lines, l => l.StartsWith("<- 01 05") || l.StartsWith("<- 01 06") || l.StartsWith("<- 01 10"));

                // Minutes of an hour or more are carried into the hours before the interval is written.
                text("tbxSessionIntervalHours", "1");
                Assert.Empty(Click(form, "btnApplySessionsSettings"));
                // 1 hour plus 135 minutes is 3 h 15 min, so the boxes are rewritten and 195
                // minutes (0x00C3) goes to register 181 (0x00B5).
                Assert.Equal("3:15", Field<TextBox>(form, "tbxSessionIntervalHours").Text + ":" + Field<TextBox>(form, "tbxSessionIntervalMinutes").Text);
                unit.WaitForLine("<- 01 06 00 B5 00 C3");
            });
        }

        private static void GoToIdentification(FrmMain form)
        {
            // The identification page is reached through a button on the second preparation page.
            ShowPage(form, "tpgPrepare2");
            Field<Button>(form, "btnGoToIdentification").PerformClick();
        }

        private static void Identify(FrmMain form)
        {
            GoToIdentification(form);
            PumpUntil(() => Field<Button>(form, "btnGoToConnectionSettings").Enabled);
        }

        private static void ShowPage(FrmMain form, string page)
        {
            Field<TabControl>(form, "tabControlMain").SelectedTab = Field<TabPage>(form, page);
        }

        /// <summary>Clicks a button of the page shown; returns the texts of the boxes it opened, each closed with the answer.</summary>
        private static string[] Click(FrmMain form, string button, DialogResult answer = DialogResult.OK)
        {
            // A box is read through its private msgbox_text field when its type has one, and
            // otherwise through its Text.
            return WithModals(() => Field<Button>(form, button).PerformClick(), answer)
                .Select(box => (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) ?? box.Text)
                .ToArray();
        }

        private static void PumpUntil(Func<bool> done)
        {
            // The test fails after 20 s. Each pass handles pending window messages so the
            // exchanges' effects reach the form, then sleeps 20 ms.
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static string[] Connection(FrmMain form)
        {
            // The field order matches the arrays asserted above.
            return new[] { "tbxApn", "tbxUser", "tbxPassword", "tbxServer", "tbxPort" }.Select(n => Field<TextBox>(form, n).Text).ToArray();
        }

        private static T[] Sms<T>(FrmMain form, string prefix, Func<Control, T> value)
        {
            return Enumerable.Range(0, 3).Select(i => value(Field<Control>(form, prefix + i))).ToArray();
        }

        private static int Count(string text, string part)
        {
            // Counts non-overlapping matches by how much the text shrinks when they are removed. A
            // 2-character part found three times shortens the text by 6.
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }

        /// <summary>Seeds for a zero-terminated string: character 2k in the low byte of register k.</summary>
        private static IEnumerable<string> Chars(int register, string text)
        {
            // Adding two NULs means a NUL is always included. "beeline" becomes 9 bytes and four
            // registers, with byte 7 as the NUL and byte 8 dropped. "internet" becomes 10 bytes
            // and five registers, the last one zero.
            byte[] bytes = Encoding.ASCII.GetBytes(text + "\0\0");
            for (int k = 0; 2 * k + 1 < bytes.Length; k++)
                yield return (register + k) + "=" + (bytes[2 * k] | bytes[2 * k + 1] << 8);
        }
    }
}
