/*
 * Reads settings back from a unit served by UnitLine through the read entities, then checks
 * values, status texts, log entries and the request frames the unit received. Each test seeds the
 * unit with register and coil values, opens a port to it and builds settings at those registers.
 * The periodic test also uses the static pause switch on BaseExchangeEntity, so it always releases
 * that switch in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConfiguratorXmlData;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using SettingsValuesExchange;
using Xunit;

namespace ConfiguratorLpg.Tests.Exchange
{
    /// <summary>
    /// xUnit runs tests in the same collection one at a time, so the static pause switch is never
    /// used by two of these tests at once.
    /// </summary>
    [Collection("Exchange")]
    public class ReadTests : ExchangeTest
    {
        [Fact]
        public void ReadsEveryKindWithStringsAndArraysInParts()
        {
            var text = "Газ-" + new string('x', 51);
            // Each Scalars row gives a value type, a register and that register's contents, and
            // index 4 holds the text expected after the read. In the byte array, register k holds
            // 2k+1 in its low byte and 2k+2 in its high byte, so register 0 is 0x0201.
            var seeds = Scalars.SelectMany(r => Seeds((int)r[1], (int[])r[2]))
                .Concat(Seeds(100, TextRegisters(text)))
                .Concat(Seeds(200, Enumerable.Range(1000, 30)))
                .Concat(Seeds(300, Enumerable.Range(0, 30).Select(k => (2 * k + 1) | (2 * k + 2) << 8)))
                .Concat(new[] { "c50=1" }).ToArray();
            using (var unit = new UnitLine(seeds))
            using (var port = Open(unit))
            {
                // Read order follows this list, with the scalars first, so Take(Scalars.Length)
                // below picks exactly the scalar settings.
                var settings = Scalars.Select(r => Build((SettingValueType)r[0], (int)r[1])).ToList();
                var str = (StringSetting)Build(SettingValueType.StringType, 100);
                // 60 bytes span 30 registers, which are fetched as 25 and then 5 (the frames at
                // 100 and 125 below).
                str.MaxLength = 60;
                var a16 = (Uint16ArraySetting)Build(SettingValueType.Uint16ArrayType, 200);
                a16.Length = 30;
                var a8 = (Uint8ArraySetting)Build(SettingValueType.Uint8ArrayType, 300);
                a8.Length = 60;
                var flag = Build(SettingValueType.BoolType, 50);
                settings.AddRange(new[] { str, a16, a8, flag });

                // GetSettingsValue returns how many settings were read, and every one of them has
                // to succeed here.
                Assert.Equal(settings.Count, new MultipleSettingsReadEntity(port, Window, 1, settings, Window).GetSettingsValue());

                Assert.Equal(Scalars.Select(r => (string)r[4]), settings.Take(Scalars.Length).Select(Text));
                Assert.Equal(text, str.StringCurrentValue);
                Assert.Equal(new[] { 1000, 1029 }, new[] { a16.GetCurrentValue(0), a16.GetCurrentValue(29) }.Select(v => (int)v));
                // Element 0 is the low byte of register 0 (1) and element 59 the high byte of
                // register 29 (60), so bytes are unpacked low byte first.
                Assert.Equal(new[] { 1, 60 }, new[] { a8.GetCurrentValue(0), a8.GetCurrentValue(59) }.Select(v => (int)v));
                Assert.Equal("True", Text(flag));
                // Each 30-register block goes out as two function-4 reads, first 25 registers and
                // then 5.
                foreach (var part in new[] { Frame(4, 100, 25), Frame(4, 125, 5), Frame(4, 200, 25), Frame(4, 225, 5), Frame(4, 300, 25), Frame(4, 325, 5) })
                    unit.WaitForLine(part);
                Assert.Equal(settings.Count, Window.Steps);
                // The Uint8 scalar is requested from slave 01 with function 04, address 000A and
                // count 0001.
                AssertColumns(Window.Entry("Запрос на чтение Uint8Type"), "0104000A0001");
                AssertColumns(Window.Entry("0104020012"), "0104020012");
            }
        }

        [Fact]
        public void ReadFailsOnNoReplyBadCrcExceptionReplyAndLostPort()
        {
            using (var unit = new UnitLine("10=5"))
            using (var port = Open(unit))
            {
                var setting = Build(SettingValueType.Uint16Type, 10);
                // No reply: the unit is slave 1, the request goes to slave 2.
                Assert.Equal(0, new MultipleSettingsReadEntity(port, Window, 2, new List<Setting> { setting }).GetSettingsValue());
                Assert.Equal("Устройство не отвечает", setting.ValueStatus);

                // Bad CRC: a reply left unread on the line runs into the next one.
                var stale = new ReadInputRegistersCommand(1, 10, 1).GetMessageBytes();
                port.Write(stale, 0, stale.Length);
                // A reply to the stray request is 7 bytes: slave, function, byte count, one 2-byte
                // register and a 2-byte CRC. Waiting for all 7 puts the whole stale reply in front
                // of the next read's reply.
                PumpUntil(() => port.BytesToRead == 7);
                Assert.Equal(0, new MultipleSettingsReadEntity(port, Window, 1, new List<Setting> { setting }).GetSettingsValue());
                Assert.Equal("Ошибка контрольной суммы в ответе", setting.ValueStatus);
                // A failed check marks the setting's state Bad as well as setting its status text.
                Assert.Equal(SettingValueState.Bad, setting.ValueState);

                // Exception reply: registers past the end of the unit's table.
                var beyond = Build(SettingValueType.Uint32Type, 65535);
                // A Uint32 spans registers 65535 and 65536, and the second one lies past the
                // 16-bit address range, so the reply carries exception code 2.
                Assert.Equal(0, new MultipleSettingsReadEntity(port, Window, 1, new List<Setting> { beyond }).GetSettingsValue());
                Assert.Equal(ModbusErrorCodesHelper.GetInfo(2), beyond.ValueStatus);

                // A closed port is reopened and the read goes on.
                port.Close();
                // The entity reopens the port closed just above, so the read still returns 1 and
                // logs the recovery.
                Assert.Equal(1, new MultipleSettingsReadEntity(port, Window, 1, new List<Setting> { setting }).GetSettingsValue());
                Assert.Equal("5", Text(setting));
                Assert.NotNull(Window.Entry("Связь восстановлена."));

                // A port that cannot be reopened ends the read.
                var gone = new System.IO.Ports.SerialPort(unit.PortName + "-gone");
                // No port can be opened under this name, so nothing is read.
                Assert.Equal(0, new MultipleSettingsReadEntity(gone, Window, 1, new List<Setting> { setting }).GetSettingsValue());
                Assert.NotNull(Window.Entry("Не удалось установить значение настройки"));
            }
        }

        [Fact]
        public void PeriodicReadingKeepsIntervalsForceUpdateAndPause()
        {
            using (var unit = new UnitLine("10=7", "11=8"))
            using (var port = Open(unit))
            {
                var fast = Build(SettingValueType.Uint16Type, 10);
                // With an interval of 50 this setting is polled again and again. At 600000 the
                // slow one stays at its first read for the whole test, and 0 below means it is
                // never polled.
                fast.UpdateInterval = 50;
                var slow = Build(SettingValueType.Uint16Type, 11);
                slow.UpdateInterval = 600000;
                var never = Build(SettingValueType.Uint16Type, 12);
                never.UpdateInterval = 0;
                var entity = new SettingsReadEntity(port, Window, new[] { fast, slow, never }.Select(s => new SettingTimeoutAction(s)).ToList(), 1);
                entity.Start();
                try
                {
                    // The test waits for at least three polls of register 10 before it counts the
                    // others, so an ignored interval would show up as extra reads.
                    PumpUntil(() => Count(unit, Frame(4, 10, 1)) >= 3 && Window.Shown >= 3);
                    Assert.Equal(1, Count(unit, Frame(4, 11, 1)));
                    Assert.Equal(0, Count(unit, Frame(4, 12, 1)));
                    Assert.Equal(new[] { "7", "8" }, new[] { Text(fast), Text(slow) });
                    AssertColumns(Window.Entry("Запрос на чтение"), "0104000");
                    AssertColumns(Window.Entry("Чтение успешно"), "010402");

                    // A setting with no timer is skipped; the next one is still raised.
                    entity.ForceUpdate(new List<Setting> { Build(SettingValueType.Uint16Type, 13), slow });
                    // Register 13 has no timer in this entity and is passed over. The slow setting
                    // is read a second time although its interval is far from up.
                    PumpUntil(() => Count(unit, Frame(4, 11, 1)) == 2);

                    BaseExchangeEntity.PauseMainThread();
                    // The 100 ms sleep lets a request already in flight finish before the baseline
                    // count of "<- " lines is taken.
                    Thread.Sleep(100);
                    var requests = Count(unit, "<- ");
                    Thread.Sleep(300);
                    Assert.Equal(requests, Count(unit, "<- "));
                    BaseExchangeEntity.UnpauseMainThread();
                    PumpUntil(() => Count(unit, "<- ") > requests);
                }
                finally
                {
                    // Unpausing again here makes sure a failed assertion never leaves the static
                    // switch paused for later tests. After Stop, the test waits until the entity
                    // reports that it is no longer working.
                    BaseExchangeEntity.UnpauseMainThread();
                    entity.Stop();
                    PumpUntil(() => !entity.IsWorking);
                }
            }
        }
    }
}
