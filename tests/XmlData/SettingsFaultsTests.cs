/*
 * Pins down how settings built by SimpleSettingFactory copy, convert, store and format their
 * values. The tests cover group and supergroup ids carried into copies, copies of settings that
 * have no default, range checks and storage types of defaults, and mask bits refreshed from an
 * untyped default. They also cover string and float text, display formats after a conversion, and
 * enum lists that a copy does not share. Each test builds its setting with Build and checks the
 * result through the public model.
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
    // Faults of issue 3 (items 1-10) and issue 15 (items 8, 21).
    public class SettingsFaultsTests
    {
        /// <summary>
        /// Every setting gets Modbus address 100, the same name and description, and open access;
        /// only the id and kind vary.
        /// </summary>
        static Setting Build(SettingValueType type, int id = 42) =>
            SimpleSettingFactory.BuildSetting(id, 100, "Имя", "Описание", SettingAccessLevel.OpenedForAll, type);

        /// <summary>
        /// Every SettingValueType value in declaration order, so the loops below also cover any
        /// kind added to the enum.
        /// </summary>
        static readonly SettingValueType[] AllKinds = Enum.GetValues(typeof(SettingValueType)).Cast<object>().Select(v => (SettingValueType)v).ToArray();

        [Fact]
        public void CopyKeepsTheGroupIdOfEveryKind()
        {
            foreach (var type in AllKinds)
            {
                var setting = Build(type);
                setting.SetDefaultValue(1);
                setting.GroupId = 5;
                Assert.True(5 == setting.Copy().GroupId, type.ToString());
            }

            // Id is assigned again after the settings are added, so the group pushes 5 into both
            // of them before copying.
            var group = new Group(5, "Группа") { LstSettings = { Build(SettingValueType.Uint16Type, 42), Build(SettingValueType.FloatType, 43) } };
            group.Id = 5;
            Assert.Equal(new[] { 5, 5 }, group.Copy().LstSettings.Select(s => s.GroupId));
        }

        [Fact]
        public void CopyWorksForSettingsWithoutDefault()
        {
            var group = new Group(5, "Группа");
            group.LstSettings.AddRange(AllKinds.Select(type => Build(type)));

            var copy = group.Copy();

            Assert.Equal(string.Join(",", AllKinds), string.Join(",", copy.LstSettings.Select(s => s.Type)));
            // Sint16 is checked as one sample: a setting with no default must still copy, and its
            // copy's default stays null.
            Assert.Null(copy.LstSettings.Single(s => s.Type == SettingValueType.Sint16Type).DefaultValue);
        }

        [Fact]
        public void SuperGroupCopyPushesItsIdIntoCopiedGroups()
        {
            var superGroup = new SuperGroup(3, "Раздел") { LstGroups = { new Group(1, "А"), new Group(2, "Б") } };
            superGroup.Id = 3;

            Assert.Equal(new[] { 3, 3 }, superGroup.Copy().LstGroups.Select(g => g.SuperGroupId));
        }

        [Fact]
        public void Uint16DefaultIsRangeCheckedAndStoredAsUint16()
        {
            var setting = Build(SettingValueType.Uint16Type);

            // 70000 is above ushort's maximum of 65535, so it must throw rather than wrap. 65535
            // itself is accepted.
            Assert.Throws<OverflowException>(() => setting.SetDefaultValue(70000));
            setting.SetDefaultValue(65535);
            // The int argument must be stored as a ushort, not kept boxed as an int.
            Assert.IsType<ushort>(setting.DefaultValue);
        }

        [Fact]
        public void UntypedDefaultRefreshesMaskBits()
        {
            var mask8 = (BitMaskSetting)Build(SettingValueType.Bit8MaskType);
            var mask16 = (BitMaskSetting)Build(SettingValueType.Bit16MaskType);

            // 5 is binary 0101, so bits 0 and 2 are true and bits 1 and 3 false, in both mask
            // widths.
            mask8.SetDefaultValue(5);
            mask16.SetDefaultValue(5);

            Assert.Equal(new[] { true, false, true, false }, mask8.ListOfBits.Take(4).Select(b => b.DefaultValue));
            Assert.Equal(new[] { true, false, true, false }, mask16.ListOfBits.Take(4).Select(b => b.DefaultValue));
        }

        [Fact]
        public void StringCurrentValueHoldsTheText()
        {
            var setting = (StringSetting)Build(SettingValueType.StringType);
            setting.MaxLength = 8;

            // The Windows-1251 bytes end with a zero byte, which must not appear in the text
            // value.
            setting.SetCurrentValue(Encoding.GetEncoding(1251).GetBytes("ABC\0"));

            Assert.Equal("ABC", setting.CurrentValue);
            // Reading through the base Setting type must give the same text as the typed property.
            Assert.Equal("ABC", ((Setting)setting).CurrentValue);
        }

        [Fact]
        public void BinBecomesDecWhenConvertedToKindsThatCannotShowBin()
        {
            var source = (Uint16Setting)Build(SettingValueType.Uint16Type);
            source.ValueDisplayFormat = ValueDisplayFormat.Bin;

            // Each target kind is one where a Bin format cannot be shown, so Dec is expected after
            // the conversion.
            foreach (var type in new[] { SettingValueType.Uint96Type, SettingValueType.Uint16ArrayType, SettingValueType.Uint8ArrayType })
            {
                Assert.Equal(ValueDisplayFormat.Dec, ((IntSetting)source.ConvertTo(type)).ValueDisplayFormat);
            }
        }

        [Fact]
        public void UnixTimestampShowsDateAndTimeWithoutTrailingSpace()
        {
            var setting = Build(SettingValueType.UnixTimestamp);
            // 86400 seconds is exactly one day after the Unix epoch, so the text is 2 January 1970
            // at midnight, separated by one space with nothing after it.
            setting.SetCurrentValue(86400u);

            Assert.Equal("02.01.1970 00:00:00", setting.StringCurrentValue);
        }

        [Fact]
        public void Uint96HexHasTwentyFourDigits()
        {
            var setting = (Uint96Setting)Build(SettingValueType.Uint96Type);
            setting.ValueDisplayFormat = ValueDisplayFormat.Hex;
            // 2^96 - 1 sets all 96 bits, which is 24 hex digits of F, and 96 bits occupy 12 bytes.
            setting.SetCurrentValue(BigInteger.Pow(2, 96) - 1);

            Assert.Equal("0x" + new string('F', 24), setting.StringCurrentValue);
            Assert.Equal(12, setting.BytesAmount);
        }

        [Fact]
        public void EnumCopyHasItsOwnValueLists()
        {
            var setting = (EnumSetting)Build(SettingValueType.EnumType);
            setting.AddPossibleValue(1, "Один");

            var copy = (EnumSetting)setting.Copy();
            // Adding a value to the copy must leave the original's value and description lists
            // unchanged.
            copy.AddPossibleValue(2, "Два");

            Assert.Equal(new[] { 1 }, setting.LstOfPossibleValues);
            Assert.Equal(new[] { "Один" }, setting.LstOfValuesDescriptions);
        }

        [Fact]
        public void FloatIsRoundedFromItsFullValue()
        {
            var setting = (FloatSetting)Build(SettingValueType.FloatType);
            setting.Precision = 4;
            // 1000.0625 is exact in binary because 0.0625 is 1/16, so precision 4 must show all
            // four decimals.
            setting.SetCurrentValue(1000.0625f);

            Assert.Equal("1000.0625", setting.StringCurrentValue);
        }
    }
}
