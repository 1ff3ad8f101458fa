/*
 * Exercises the settings model as a whole. Every SettingValueType is built, given a value and
 * rendered as text, and defaults are parsed from configuration text. Other tests show that groups
 * copy definitions without current values, that settings convert between kinds, and that ids flow
 * down from device to supergroup, group and setting. The rest show bit masks splitting values into
 * bits, the packed date-time round-tripping its bit layout, and a device choosing which settings
 * can be saved to a file. Build and WithValue create the settings, and WithValue applies an
 * optional preparation first.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Text;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;
using Xunit;

namespace ConfiguratorLpg.Tests.XmlData
{
    public class SettingsModelTests
    {
        static Setting Build(SettingValueType type, int id = 1) =>
            SimpleSettingFactory.BuildSetting(id, 100, "Имя", "Описание", SettingAccessLevel.OpenedForAll, type);

        static Setting WithValue(SettingValueType type, object value, Action<Setting> prepare = null)
        {
            var setting = Build(type);
            // The preparation runs before SetCurrentValue, so lengths, formats and enum entries
            // are already in place when the value is stored.
            prepare?.Invoke(setting);
            setting.SetCurrentValue(value);
            return setting;
        }

        [Fact]
        public void EachKindIsBuiltAndShowsItsValueAsText()
        {
            // Each case pairs a prepared setting with its expected text. Hex is 0x plus four
            // digits for 16 bits (255 gives 0x00FF), and bin is 0b plus 16 digits. Bools show "1 -
            // true", enums show the number and its description, and arrays are space-separated.
            // 86400 + 3723 seconds is one day plus 1 h 2 min 3 s, which the time-only option shows
            // as 01:02:03. 0xC0A80001 is printed in dotted order from its high byte.
            var cases = new (Setting setting, string text)[]
            {
                (WithValue(SettingValueType.Uint8Type, (byte)200), "200"),
                (WithValue(SettingValueType.Uint16Type, (ushort)255, s => ((IntSetting)s).ValueDisplayFormat = ValueDisplayFormat.Hex), "0x00FF"),
                (WithValue(SettingValueType.Uint32Type, 4000000000u), "4000000000"),
                (WithValue(SettingValueType.Uint64Type, ulong.MaxValue), "18446744073709551615"),
                (WithValue(SettingValueType.Sint8Type, (sbyte)-5), "-5"),
                (WithValue(SettingValueType.Sint16Type, (short)5, s => ((IntSetting)s).ValueDisplayFormat = ValueDisplayFormat.Bin), "0b0000000000000101"),
                (WithValue(SettingValueType.Sint32Type, -70000), "-70000"),
                (WithValue(SettingValueType.Sint64Type, -5000000000L), "-5000000000"),
                (WithValue(SettingValueType.FloatType, 2.5f), "2.5"),
                (WithValue(SettingValueType.BoolType, true), "1 - true"),
                (WithValue(SettingValueType.StringType, Encoding.GetEncoding(1251).GetBytes("Тест\0"), s => ((StringSetting)s).MaxLength = 8), "Тест"),
                (WithValue(SettingValueType.EnumType, (byte)2, s => ((EnumSetting)s).AddPossibleValue(2, "Два")), "2 - Два"),
                (WithValue(SettingValueType.DateTimeType, new TorrelorNexusDateTime(new DateTime(2024, 5, 17, 13, 45, 30))), "17.05.2024 13:45:30"),
                (WithValue(SettingValueType.UnixTimestamp, 86400u + 3723u, s => ((UnixTimestampSetting)s).UseTimeOnly = true), "01:02:03"),
                (WithValue(SettingValueType.Uint96Type, BigInteger.Pow(2, 80)), "1208925819614629174706176"),
                (WithValue(SettingValueType.Uint16ArrayType, new ushort[] { 1, 0x1234 }, s => ((Uint16ArraySetting)s).Length = 2), "1 4660"),
                (WithValue(SettingValueType.Uint8ArrayType, new byte[] { 10, 255 }, s => { ((Uint8ArraySetting)s).Length = 2; ((IntSetting)s).ValueDisplayFormat = ValueDisplayFormat.Hex; }), "0x0A 0xFF"),
                (WithValue(SettingValueType.IpType, 0xC0A80001u), "192.168.0.1"),
            };

            foreach (var (setting, text) in cases)
            {
                Assert.True(setting.HasCurrentValue, setting.Type.ToString());
                Assert.Equal(text, setting.StringCurrentValue);
            }
            // A setting with no current value shows the fixed placeholder text instead of a
            // number.
            Assert.Equal("Нет значения", Build(SettingValueType.Uint16Type).StringCurrentValue);
        }

        [Fact]
        public void DefaultsFromConfigurationTextAndRealValuesAreKept()
        {
            var uint8 = Build(SettingValueType.Uint8Type);
            var sint16 = Build(SettingValueType.Sint16Type);
            var text = Build(SettingValueType.StringType);
            // String defaults are parsed into the setting's own type, so "200" is stored as byte
            // 200.
            uint8.SetDefaultValue("200");
            sint16.SetDefaultValue("-300");
            text.SetDefaultValue("internet");

            Assert.Equal((byte)200, ((Uint8Setting)uint8).DefaultValue);
            Assert.Equal("-300", sint16.StringDefaultValue);
            Assert.Equal("internet", text.StringDefaultValue);
            // 256 does not fit a byte, so SetDefaultValue throws.
            Assert.Throws<OverflowException>(() => uint8.SetDefaultValue(256));

            var withUnit = (Uint16Setting)Build(SettingValueType.Uint16Type);
            withUnit.SettingUnit = "мин";
            withUnit.SetCurrentValue((ushort)30);
            withUnit.RealValue = 15;
            // RealValue is held apart from the current value, so the text with its unit still
            // shows 30, not 15.
            Assert.Equal("30 мин", withUnit.StringCurrentValueWithUnit);
            Assert.True(withUnit.HasRealValue);
            withUnit.ClearRealValue();
            Assert.False(withUnit.HasRealValue);
        }

        [Fact]
        public void GroupCopyCopiesDefinitionsButNotValues()
        {
            var setting = (Uint16Setting)Build(SettingValueType.Uint16Type, 42);
            setting.SetDefaultValue(7);
            setting.MaxValue = 100;
            setting.SetCurrentValue((ushort)9);
            var group = new Group(5, "Связь") { LstSettings = { setting } };

            var copy = group.Copy();
            var copied = (Uint16Setting)copy.LstSettings.Single();

            // The copied group's name gets a "(копия)" suffix.
            Assert.Equal("Связь(копия)", copy.Name);
            Assert.NotSame(setting, copied);
            // Id 42, address 100, default 7 and maximum 100 carry over to the copy; the current
            // value 9 does not.
            Assert.Equal((42, 100, (ushort)7, 100.0), (copied.Id, (int)copied.ModbusAddress, copied.DefaultValue, copied.MaxValue.Value));
            Assert.False(copied.HasCurrentValue);
        }

        [Fact]
        public void SettingIsConvertedToAnotherKind()
        {
            var source = (Uint8Setting)Build(SettingValueType.Uint8Type, 42);
            source.GroupId = 5;
            source.ValueDisplayFormat = ValueDisplayFormat.Hex;
            source.SetDefaultValue(200);
            source.ReadModbusCommand = 1;

            var asUint16 = (Uint16Setting)source.ConvertTo(SettingValueType.Uint16Type);
            var asSint8 = (Sint8Setting)source.ConvertTo(SettingValueType.Sint8Type);
            var asBool = (BoolSetting)source.ConvertTo(SettingValueType.BoolType);

            // Id, group id, default 200 and hex format carry over. The read command 1 becomes 4
            // for the uint16 target but stays 1 for bool, and default 200 becomes true for bool.
            Assert.Equal((42, 5, (ushort)200, ValueDisplayFormat.Hex, 4),
                (asUint16.Id, asUint16.GroupId, asUint16.DefaultValue, asUint16.ValueDisplayFormat, asUint16.ReadModbusCommand));
            Assert.Equal(0, asSint8.DefaultValue);   // 200 does not fit: falls back to 0
            Assert.Equal((true, 1), (asBool.DefaultValue, asBool.ReadModbusCommand));
            // Converting to the setting's own kind returns the same instance, not a copy.
            Assert.Same(source, source.ConvertTo(SettingValueType.Uint8Type));
        }

        [Fact]
        public void DeviceTreePushesIdsDown()
        {
            var setting = Build(SettingValueType.Uint16Type);
            var group = new Group(1, "Группа") { LstSettings = { setting } };
            var superGroup = new SuperGroup(1, "Раздел") { LstGroups = { group } };
            var device = new Device(1, "Блок") { LstSuperGroups = { superGroup } };

            // Ids are assigned top-down after the tree is built, and each setter pushes its id to
            // the nodes below, so the setting ends with device 9 and group 5.
            device.Id = 9;
            superGroup.Id = 3;
            group.Id = 5;

            Assert.Equal((9, 9, 9), (superGroup.DeviceId, group.DeviceId, setting.DeviceId));
            Assert.Equal(3, group.SuperGroupId);
            Assert.Equal(5, setting.GroupId);
            // AllSettings flattens the tree down to its single setting.
            Assert.Same(setting, device.AllSettings.Single());
        }

        [Fact]
        public void BitMasksSplitValuesIntoBits()
        {
            var mask16 = (Bit16MaskSetting)Build(SettingValueType.Bit16MaskType);
            var mask8 = (Bit8MaskSetting)Build(SettingValueType.Bit8MaskType);
            // Only bits 0, 1, 2 and 15 of the 16-bit mask are enabled and described, while every
            // bit of the 8-bit mask is enabled.
            foreach (var i in new[] { 0, 1, 2, 15 }) { mask16.ListOfBits[i].Enabled = true; mask16.ListOfBits[i].Description = "Бит " + i; }
            mask8.ListOfBits.ForEach(b => b.Enabled = true);

            // 0x8004 sets bits 2 and 15, and 0x8005 adds bit 0. The text lists only the enabled
            // bits, one line each with value and description.
            mask16.DefaultValue = 0x8004;
            mask16.SetCurrentValue((ushort)0x8005);
            // 0xA0 is binary 10100000, so bits 5 and 7 are set, and the list runs from bit 0
            // upward.
            mask8.SetCurrentValue((byte)0xA0);

            Assert.Equal(new[] { false, false, true, true }, new[] { 0, 1, 2, 15 }.Select(i => mask16.ListOfBits[i].DefaultValue));
            Assert.Equal("1 - Бит 0\r\n0 - Бит 1\r\n1 - Бит 2\r\n1 - Бит 15".Replace("\r\n", Environment.NewLine), mask16.StringCurrentValue);
            Assert.Equal(new bool?[] { false, false, false, false, false, true, false, true }, mask8.ListOfBits.Select(b => b.CurrentValue));
        }

        [Fact]
        public void PackedDateTimeUnpacksAndShowsItsBitLayout()
        {
            // years-2000 (6) | month (4) | day (5) | hour (5) | minute (6) | second (6), MSB first.
            uint packed = (24u << 26) | (5u << 22) | (17u << 17) | (13u << 12) | (45u << 6) | 30u;

            // Unpacking the word and packing the DateTime must agree. The six field bit strings,
            // year first, must join into the word's 32 binary digits.
            var unpacked = new TorrelorNexusDateTime(packed);
            var fromDate = new TorrelorNexusDateTime(new DateTime(2024, 5, 17, 13, 45, 30));
            var bits = fromDate.YearsBitString + fromDate.MonthsBitString + fromDate.DaysBitString
                       + fromDate.HoursBitString + fromDate.MinutesBitString + fromDate.SecondsBitString;

            Assert.Equal("17.05.2024 13:45:30", unpacked.DateTimeString);
            Assert.Equal(Convert.ToString(packed, 2).PadLeft(32, '0'), bits);
            // Parsing the dd.MM.yyyy HH:mm:ss text and printing it again gives back the same text.
            Assert.Equal("17.05.2024 13:45:30", new TorrelorNexusDateTime("17.05.2024 13:45:30").ToString());
        }

        [Fact]
        public void OnlyOpenPlainSettingsAreSelectedForSavingToFile()
        {
            var open = Build(SettingValueType.Uint16Type);
            var array = Build(SettingValueType.Uint16ArrayType);
            var restricted = SimpleSettingFactory.BuildSetting(3, 1, "n", "d", SettingAccessLevel.ReadWrite, SettingValueType.Uint8Type);
            var group = new Group(1, "Группа") { LstSettings = { open, array, restricted } };
            var device = new Device(1, "Блок") { LstSuperGroups = { new SuperGroup(1, "Раздел") { LstGroups = { group } } } };

            // Of the open uint16, the array and the ReadWrite uint8, only the open plain setting
            // is chosen.
            Assert.Same(open, device.AvailableForSaveInFileSettings.Single());
            // Without a current value the file text is "###", and once a value is set it is the
            // plain number.
            Assert.Equal("###", open.StringCurrentValueForSaveInFile);
            open.SetCurrentValue((ushort)1234);
            Assert.Equal("1234", open.StringCurrentValueForSaveInFile);
        }
    }
}
