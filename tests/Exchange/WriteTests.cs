/*
 * Writes setting values to a unit served by UnitLine and checks each frame the unit receives. It
 * covers three paths: one setting at a time, defaults restored in bulk, and saved values applied
 * through a device tree. Single registers go out with function 6, several registers with function
 * 16 and a boolean as a function-5 coil write. The 30-register strings and arrays here are sent as
 * two writes, 25 registers and then the rest.
 */
using System.Collections.Generic;
using System.Linq;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;
using SettingsValuesExchange;
using SettingsValuesExchange.ExchangeEntities;
using Xunit;

namespace ConfiguratorLpg.Tests.Exchange
{
    [Collection("Exchange")]
    public class WriteTests : ExchangeTest
    {
        [Fact]
        public void WritesOneSettingOfEveryKind()
        {
            using (var unit = new UnitLine())
            using (var port = Open(unit))
            {
                foreach (var r in Scalars)
                {
                    var setting = Build((SettingValueType)r[0], (int)r[1]);
                    var registers = (int[])r[2];
                    // Row index 3 holds the value to write, and the setting's name is the
                    // assertion message, so a failing row names itself.
                    Assert.True(new SingleSettingWriteEntity(port, Window, 1, setting).WriteSettingValue(r[3]), setting.Name);
                    // A one-register scalar is written with function 6, and a wider one with
                    // function 16 across all its registers.
                    unit.WaitForLine(Frame(registers.Length == 1 ? (byte)6 : (byte)16, (int)r[1], registers));
                }

                Assert.True(new SingleSettingWriteEntity(port, Window, 1, Build(SettingValueType.BoolType, 50)).WriteSettingValue(true));
                // true goes out as FF00 on coil 50.
                unit.WaitForLine(Frame(5, 50, 0xFF00));

                var text = "Газ" + new string('y', 57);
                var str = (StringSetting)Build(SettingValueType.StringType, 100);
                str.MaxLength = 64;
                Assert.True(new SingleSettingWriteEntity(port, Window, 1, str).WriteSettingValue(text));
                var textRegisters = TextRegisters(text);
                // The text takes two function-16 writes: the first 25 registers start at 100 and
                // the rest start at 125.
                unit.WaitForLine(Frame(16, 100, textRegisters.Take(25).ToArray()));
                unit.WaitForLine(Frame(16, 125, textRegisters.Skip(25).ToArray()));

                var a16 = (Uint16ArraySetting)Build(SettingValueType.Uint16ArrayType, 200);
                a16.Length = 30;
                Assert.True(new SingleSettingWriteEntity(port, Window, 1, a16).WriteSettingValue(Enumerable.Range(2000, 30).Select(v => (ushort)v).ToArray()));
                unit.WaitForLine(Frame(16, 200, Enumerable.Range(2000, 25).ToArray()));
                unit.WaitForLine(Frame(16, 225, Enumerable.Range(2025, 5).ToArray()));

                var a8 = (Uint8ArraySetting)Build(SettingValueType.Uint8ArrayType, 300);
                a8.Length = 60;
                Assert.True(new SingleSettingWriteEntity(port, Window, 1, a8).WriteSettingValue(Enumerable.Range(1, 60).Select(v => (byte)v).ToArray()));
                // Bytes are packed two per register, with element 2k in the low byte and element
                // 2k+1 in the high byte. With values 1 to 60, register 0 is 0x0201.
                var byteRegisters = Enumerable.Range(0, 30).Select(k => (2 * k + 1) | (2 * k + 2) << 8).ToArray();
                unit.WaitForLine(Frame(16, 300, byteRegisters.Take(25).ToArray()));
                unit.WaitForLine(Frame(16, 325, byteRegisters.Skip(25).ToArray()));
            }
        }

        [Fact]
        public void RestoresEveryDefault()
        {
            using (var unit = new UnitLine())
            using (var port = Open(unit))
            {
                var number = (Uint16Setting)Build(SettingValueType.Uint16Type, 10);
                number.DefaultValue = 500;
                var signed = (Sint16Setting)Build(SettingValueType.Sint16Type, 11);
                signed.DefaultValue = -3;
                var apn = (StringSetting)Build(SettingValueType.StringType, 100);
                apn.MaxLength = 32;
                apn.DefaultValue = "internet";
                var array = (Uint16ArraySetting)Build(SettingValueType.Uint16ArrayType, 200);
                array.Length = 3;
                array.DefaultValue = 7;
                var flag = (BoolSetting)Build(SettingValueType.BoolType, 50);
                flag.DefaultValue = true;
                var settings = new List<Setting> { number, signed, apn, array, flag };

                var entity = new RestoreDefaultsEntity(port, Window, Window, 1, settings);
                entity.PerformRestore();

                // Each of the five settings is written once, so the success count and the progress
                // steps both come to 5.
                Assert.Equal(settings.Count, entity.SuccessfulWritesCount);
                Assert.Equal(settings.Count, Window.Steps);
                unit.WaitForLine(Frame(6, 10, 500));
                // -3 goes out as its 16-bit two's complement, 0xFFFD.
                unit.WaitForLine(Frame(6, 11, 0xFFFD));
                unit.WaitForLine(Frame(16, 100, TextRegisters("internet")));
                // An array default is one value repeated for each element, here 7 three times for
                // Length 3.
                unit.WaitForLine(Frame(16, 200, 7, 7, 7));
                unit.WaitForLine(Frame(5, 50, 0xFF00));
            }
        }

        [Fact]
        public void WritesSavedValuesAndSkipsWhatDoesNotParse()
        {
            using (var unit = new UnitLine())
            using (var port = Open(unit))
            {
                // Saved values are looked up through device, super group and group, so the
                // settings have to sit in this tree.
                var device = new Device(1, "LPG") { SlaveId = 1 };
                var group = new Group(1, "Связь");
                group.LstSettings.AddRange(new[] { Build(SettingValueType.Uint16Type, 10), Build(SettingValueType.Sint8Type, 11), Build(SettingValueType.StringType, 100), Build(SettingValueType.Uint16Type, 12) });
                ((StringSetting)group.LstSettings[2]).MaxLength = 32;
                var superGroup = new SuperGroup(1, "Все");
                superGroup.LstGroups.Add(group);
                device.LstSuperGroups.Add(superGroup);
                // The ids 10, 11, 12 and 100 match the registers the settings were built at, and
                // 99 matches none. The entry for 12 is not a number.
                var values = new List<SavedSettingValue>
                {
                    new SavedSettingValue(10, "1234", "", ""),
                    new SavedSettingValue(12, "не число", "", ""),
                    new SavedSettingValue(11, "-2", "", ""),
                    new SavedSettingValue(100, "Газ", "", ""),
                    new SavedSettingValue(99, "1", "", ""),
                };

                // Three of the five entries are written. Entry 12 fails to parse and entry 99 has
                // no setting; both are logged and the other entries still go out.
                Assert.Equal(3, new WriteSettingsFromFileEntity(port, Window, device, values, Window).WriteSettingsValues());

                unit.WaitForLine(Frame(6, 10, 1234));
                // -2 in an 8-bit signed setting is written as 0xFE, its 8-bit two's complement,
                // not as 0xFFFE.
                unit.WaitForLine(Frame(6, 11, 0xFE));
                unit.WaitForLine(Frame(16, 100, TextRegisters("Газ")));
                // Register 12 receives no write at all.
                Assert.Equal(0, Count(unit, Frame(6, 12, 0)));
                Assert.DoesNotContain(Window.ComLog, e => e[3] == "True");
                Assert.Contains("Не удалось распарсить значение настройки Uint16Type", Window.Log);
                Assert.Contains("Настройка с id = 99 не обнаружена.", Window.Log);
            }
        }
    }
}
