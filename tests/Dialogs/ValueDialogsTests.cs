/*
 * Drives each edit dialog the way a caller does. The factory builds the dialog for a setting whose
 * current value is set, and the form is shown. The test finds the editor control by name, changes
 * it and clicks btnApply. Success is read from DialogResult and Tag. For rejected entries, the
 * test counts the message boxes a timer closes and checks that the form stays open with no Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Windows.Forms;
using ConfiguratorXml;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;
using SettingsValuesExchange.FormsForValuesSet;
using Xunit;

namespace ConfiguratorLpg.Tests.Dialogs
{
    /// <summary>
    /// The edit dialogs as a caller uses them: from FormForValueSetFactory, shown, edited, applied.
    /// </summary>
    public class ValueDialogsTests
    {
        /// <summary>
        /// Sets the current value before the dialog is built, because the editors copy it in their
        /// constructors.
        /// </summary>
        private static Setting With(Setting setting, object currentValue)
        {
            setting.SetCurrentValue(currentValue);
            return setting;
        }

        private static Setting NewSetting(SettingValueType type, object currentValue)
        {
            return With(SimpleSettingFactory.BuildSetting(1, 100, "Настройка", "Описание", SettingAccessLevel.ReadWrite, type), currentValue);
        }

        /// <summary>
        /// Uses Show rather than ShowDialog so the call returns and the test can edit and apply the
        /// open form.
        /// </summary>
        private static Form Open(Form form)
        {
            form.Show();
            return form;
        }

        /// <summary>
        /// Searches nested controls too; Single fails the test when the name is missing or
        /// repeated.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Apply(Form form)
        {
            Find<Button>(form, "btnApply").PerformClick();
        }

        /// <summary>
        /// btnApply_Click sets Tag and then DialogResult OK, so both together mark an accepted
        /// entry.
        /// </summary>
        private static void AssertApplied(Form form, object expected)
        {
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(expected, form.Tag);
        }

        public static TheoryData<Setting, string, string, object> TextKinds => new TheoryData<Setting, string, string, object>
        {
            // A signed value read back as its unsigned pattern shows signed.
            { NewSetting(SettingValueType.Sint16Type, (ushort)0xFFFF), "-1", "-300", (short)-300 },
            { NewSetting(SettingValueType.Uint64Type, ulong.MaxValue), "18446744073709551615", "5", 5UL },
            { NewSetting(SettingValueType.FloatType, 1.5f), 1.5f.ToString(), "2,25", 2.25f },
            { NewSetting(SettingValueType.Uint96Type, BigInteger.One << 90), (BigInteger.One << 90).ToString(), "79228162514264337593543950335", (BigInteger.One << 96) - 1 },
            { NewSetting(SettingValueType.IpType, 0xC0A80001u), "192.168.0.1", "10.0.0.2", 0x0A000002u },
            { With(new StringSetting(1, 100, "Строка", "Описание", SettingAccessLevel.ReadWrite) { MaxLength = 16 }, Encoding.GetEncoding(1251).GetBytes("Билайн")), "Билайн", "internet", "internet" },
        };

        [Theory, MemberData(nameof(TextKinds))]
        public void TextKindShowsCurrentValueAndHandsBackTheEntry(Setting setting, string shown, string entered, object expected)
        {
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(setting));
            TextBox tbxValue = Find<TextBox>(form, "tbxValue");
            Assert.Equal(shown, tbxValue.Text);
            tbxValue.Text = entered;
            Apply(form);
            AssertApplied(form, expected);
        }

        [Fact]
        public void BoolHandsBackTheCheckBox()
        {
            // The check box starts from the current value true, so unchecking it shows that Tag
            // comes from the box.
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(NewSetting(SettingValueType.BoolType, true)));
            CheckBox chbValue = Find<CheckBox>(form, "chbValue");
            Assert.True(chbValue.Checked);
            chbValue.Checked = false;
            Apply(form);
            AssertApplied(form, false);
        }

        [Fact]
        public void EnumHandsBackTheChosenPossibleValue()
        {
            // Combo items read as value, dash, name; index 0 is the first value added, 1, so Tag
            // is byte 1.
            EnumSetting setting = (EnumSetting)NewSetting(SettingValueType.EnumType, (byte)2);
            setting.AddPossibleValue(1, "Билайн");
            setting.AddPossibleValue(2, "МТС");
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(setting));
            ComboBox cbxValue = Find<ComboBox>(form, "cbxValue");
            Assert.Equal("2 - МТС", cbxValue.Text);
            cbxValue.SelectedIndex = 0;
            Apply(form);
            AssertApplied(form, (byte)1);
        }

        [Fact]
        public void DateTimeHandsBackThePickedTime()
        {
            Setting setting = NewSetting(SettingValueType.DateTimeType, new TorrelorNexusDateTime(new DateTime(2024, 5, 6, 7, 8, 9)));
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(setting));
            DateTimePicker dtpValue = Find<DateTimePicker>(form, "dtpValue");
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), dtpValue.Value);
            dtpValue.Value = new DateTime(2030, 1, 2, 3, 4, 5);
            Apply(form);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // Tag comes back as a TorrelorNexusDateTime whose DateTimeString gives day, month and
            // year, then the time with seconds.
            Assert.Equal("02.01.2030 03:04:05", ((TorrelorNexusDateTime)form.Tag).DateTimeString);
        }

        /// <summary>
        /// Column 1 of each row holds the element as text. Setting row 1 to 7 and applying must
        /// give an array of the setting's own element type, ushort or byte.
        /// </summary>
        public static TheoryData<Setting, string, object> ArrayKinds => new TheoryData<Setting, string, object>
        {
            { With(new Uint16ArraySetting(1, 100, "Массив", "Описание", SettingAccessLevel.ReadWrite) { Length = 3 }, new ushort[] { 1, 2, 3 }), "1 2 3", new ushort[] { 1, 7, 3 } },
            { With(new Uint8ArraySetting(1, 100, "Массив", "Описание", SettingAccessLevel.ReadWrite) { Length = 2 }, new byte[] { 4, 5 }), "4 5", new byte[] { 4, 7 } },
        };

        [Theory, MemberData(nameof(ArrayKinds))]
        public void ArrayHandsBackTheElementGrid(Setting setting, string shown, object expected)
        {
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(setting));
            DataGridView dgvValues = Find<DataGridView>(form, "dgvValues");
            Assert.Equal(shown, string.Join(" ", dgvValues.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[1].Value)));
            dgvValues.Rows[1].Cells[1].Value = "7";
            Apply(form);
            AssertApplied(form, expected);
        }

        /// <summary>
        /// Row k of dgvBitValues is bit k and the last row is the top bit, so 0x81 shows 1, 0, ...,
        /// 1. Setting row 1 adds bit 1, giving 0x83, and 0x8001 likewise becomes 0x8003.
        /// </summary>
        public static TheoryData<Setting, object> MaskKinds => new TheoryData<Setting, object>
        {
            { NewSetting(SettingValueType.Bit8MaskType, (byte)0x81), (byte)0x83 },
            { NewSetting(SettingValueType.Bit16MaskType, (ushort)0x8001), (ushort)0x8003 },
        };

        [Theory, MemberData(nameof(MaskKinds))]
        public void MaskHandsBackTheBitRows(Setting setting, object expected)
        {
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(setting));
            DataGridView dgvBitValues = Find<DataGridView>(form, "dgvBitValues");
            DataGridViewRowCollection rows = dgvBitValues.Rows;
            Assert.Equal(new[] { "1", "0", "1" }, new[] { rows[0], rows[1], rows[rows.Count - 1] }.Select(row => row.Cells[1].Value));
            rows[1].Cells[1].Value = "1";
            Apply(form);
            AssertApplied(form, expected);
        }

        /// <summary>
        /// Each of these is opened directly in FrmSetValueAsBits and applied without edits.
        /// </summary>
        public static TheoryData<Setting> KindsShownAsBits => new TheoryData<Setting>
        {
            NewSetting(SettingValueType.EnumType, (byte)5),
            NewSetting(SettingValueType.UnixTimestamp, 86400u),
            NewSetting(SettingValueType.DateTimeType, new TorrelorNexusDateTime(new DateTime(2024, 5, 6, 7, 8, 9))),
            NewSetting(SettingValueType.IpType, 0xC0A80001u),
            NewSetting(SettingValueType.FloatType, 1.5f),
        };

        [Theory, MemberData(nameof(KindsShownAsBits))]
        public void ValueAsBitsHandsBackTheValueItShows(Setting setting)
        {
            Form form = Open(new FrmSetValueAsBits(setting));
            Apply(form);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // Applying untouched must return a value of the setting's own type with the same text,
            // so the value survives the trip through bits.
            Assert.IsType(setting.CurrentValue.GetType(), form.Tag);
            Assert.Equal(setting.CurrentValue.ToString(), form.Tag.ToString());
        }

        /// <summary>
        /// Each action enters one rejected value: 300 for a byte, 11 above MaxValue 10, a negative
        /// Uint96, a three-part IP, five chars for MaxLength 4, and an array cell that is not a
        /// number. The enum row applies a current value of 9, untouched, with no possible values
        /// added.
        /// </summary>
        public static TheoryData<Setting, Action<Form>> BadEntries => new TheoryData<Setting, Action<Form>>
        {
            { NewSetting(SettingValueType.Uint8Type, (byte)1), form => Find<TextBox>(form, "tbxValue").Text = "300" },
            { With(new Sint32Setting(1, 100, "Число", "Описание", SettingAccessLevel.ReadWrite) { MaxValue = 10 }, 1), form => Find<TextBox>(form, "tbxValue").Text = "11" },
            { NewSetting(SettingValueType.Uint96Type, BigInteger.One), form => Find<TextBox>(form, "tbxValue").Text = "-1" },
            { NewSetting(SettingValueType.IpType, 1u), form => Find<TextBox>(form, "tbxValue").Text = "1.2.3" },
            { With(new StringSetting(1, 100, "Строка", "Описание", SettingAccessLevel.ReadWrite) { MaxLength = 4 }, new byte[] { 0x41 }), form => Find<TextBox>(form, "tbxValue").Text = "ABCDE" },
            { NewSetting(SettingValueType.EnumType, (byte)9), form => { } },
            { With(new Uint16ArraySetting(1, 100, "Массив", "Описание", SettingAccessLevel.ReadWrite) { Length = 2 }, new ushort[] { 1, 2 }), form => Find<DataGridView>(form, "dgvValues").Rows[0].Cells[1].Value = "x" },
        };

        [Theory, MemberData(nameof(BadEntries))]
        public void BadEntryShowsMessageAndKeepsDialogOpen(Setting setting, Action<Form> enterBad)
        {
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(setting));
            enterBad(form);
            // The message box is modal; a timer ticking inside its loop closes it.
            int messages = 0;
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Only forms whose type is named MessageBoxForm are closed and counted. ToList
                    // copies them first because closing a form changes OpenForms.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(open => open.GetType().Name == "MessageBoxForm").ToList())
                    {
                        messages++;
                        box.Close();
                    }
                };
                timer.Start();
                // Apply blocks inside the message box until the tick closes it, so the timer must
                // already be running.
                Apply(form);
            }
            // Exactly one message: the entry is rejected once and nothing else pops up.
            Assert.Equal(1, messages);
            Assert.True(form.Visible);
            Assert.Null(form.Tag);
            Assert.NotEqual(DialogResult.OK, form.DialogResult);
            // The form stays open after a rejected entry, so the test closes it itself.
            form.Close();
        }

        [Fact]
        public void ListEditsOneValueForAllItsSettings()
        {
            List<Setting> lstSetting = new List<Setting>
            {
                NewSetting(SettingValueType.Uint16Type, (ushort)5),
                NewSetting(SettingValueType.Uint16Type, (ushort)6),
            };
            lstSetting[0].Name = "Первая";
            lstSetting[1].Name = "Вторая";
            // One form serves two settings. The names are joined with a comma, the editor shows
            // only the first setting's value, and Tag is the single value for both.
            Form form = Open(FormForValueSetFactory.GetFormForSettingValueSet(lstSetting));
            Assert.Equal("Первая, Вторая", Find<TextBox>(form, "tbxName").Text);
            Assert.Equal("5", Find<TextBox>(form, "tbxValue").Text);
            Find<TextBox>(form, "tbxValue").Text = "7";
            Apply(form);
            AssertApplied(form, (ushort)7);
        }
    }
}
