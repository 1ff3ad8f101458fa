/*
 * Runs the single-purpose unit jobs against a unit served by UnitLine: reading and setting the
 * slave address, broadcasting an address, rebooting, the protection coil, recognizing a unit on a
 * port, and sending one query. Each test checks the job's result, the frame the unit received and
 * the matching log entry with its hex column.
 */
using System;
using System.IO.Ports;
using System.Linq;
using ConfiguratorXmlData;
using ModbusRtuDriver.CommandTypes;
using SettingsValuesExchange;
using Xunit;

namespace ConfiguratorLpg.Tests.Exchange
{
    [Collection("Exchange")]
    public class UnitJobsTests : ExchangeTest
    {
        [Fact]
        public void GetsAndSetsTheUnitAddress()
        {
            using (var unit = new UnitLine("100=1"))
            using (var port = Open(unit))
            {
                // The arguments are the port, the log window, address register 100, slave 1 and
                // the device name used in log texts.
                var entity = new DeviceAddressEntity(port, Window, 100, 1, "LPG");
                Assert.Equal((byte?)1, entity.GetDeviceAddress());
                AssertColumns(Window.Entry("Чтение адреса устройства успешно: 1"), "0104020001");
                Assert.True(entity.SetDeviceAddress(5));
                // Setting the address is a function-6 write of 5 to register 100.
                unit.WaitForLine(Frame(6, 100, 5));

                // Slave 2 gets no answer, so the result is false and the last log row's third
                // column holds the no-reply text.
                Assert.False(new DeviceAddressEntity(port, Window, 100, 2, "LPG").SetDeviceAddress(7));
                Assert.Equal("Не удалось установить адрес устройства: устройство не отвечает", Window.ComLog.Last()[2]);
                // A port that cannot be opened makes the address read return null.
                Assert.Null(new DeviceAddressEntity(new SerialPort(unit.PortName + "-gone"), Window, 100, 1, "LPG").GetDeviceAddress());
                Assert.Equal("Не удалось прочитать значение адреса устройства", Window.ComLog.Last()[2]);
            }
        }

        [Fact]
        public void BroadcastsTheAddressUntilStopped()
        {
            using (var unit = new UnitLine())
            using (var port = Open(unit))
            {
                var entity = new DeviceAddressContiniousSetEntity(port, Window, Window, 9, 50);
                entity.StartSendingBroadcastingQuery();
                // The broadcast goes to slave 0xFF with function 6 and writes 9 to register
                // 0xF000. It has to repeat at least three times, with the window blinking each
                // time, before it is stopped.
                PumpUntil(() => Count(unit, "<- FF 06 F0 00 00 09") >= 3 && Window.Blinks >= 3);
                entity.StopSendingBroadcastingQuery();
                PumpUntil(() => !entity.IsWorking);
                AssertColumns(Window.Entry("Отправка широковещательного сообщения для установки адреса опроса 9"), "FF06F0000009");
            }
        }

        [Fact]
        public void SendsTheRebootCoil()
        {
            using (var unit = new UnitLine())
            using (var port = Open(unit))
            {
                Assert.True(new DeviceRebootEntity(port, Window, 60, 1, "LPG").RebootDevice());
                // Reboot is a function-5 write to coil 60 (0x3C) with FF00, the Modbus value for
                // on.
                unit.WaitForLine(Frame(5, 60, 0xFF00));
                AssertColumns(Window.Entry("Отправка команды на перезагрузку устройства LPG"), "0105003CFF00");
            }
        }

        [Fact]
        public void ReadsAndSetsTheProtectionFlag()
        {
            using (var unit = new UnitLine("c70=1"))
            using (var port = Open(unit))
            {
                // Coil 70 is seeded on and reads as Running, while coil 71 has no seed and reads
                // as Stopped.
                Assert.Equal(ConfigurationState.Running, new ProtectionRegisterEntity(port, Window, 70, 1, "LPG").GetProtectionFlagValue());
                var entity = new ProtectionRegisterEntity(port, Window, 71, 1, "LPG");
                Assert.Equal(ConfigurationState.Stopped, entity.GetProtectionFlagValue());
                Assert.True(entity.SetProtectionStateValueTrue());
                // Setting the flag writes FF00 to coil 71, and the same entity then reads Running.
                unit.WaitForLine(Frame(5, 71, 0xFF00));
                Assert.Equal(ConfigurationState.Running, entity.GetProtectionFlagValue());
            }
        }

        [Fact]
        public void RecognizesTheUnitOnItsPort()
        {
            // A random link number keeps this unit from meeting a link left behind by another
            // test.
            var link = "/dev/ttyUSB" + new Random().Next(1000, 1000000);
            // The unit answers as slave 2, and register 57378 (0xE022) holds the device type.
            using (var unit = new UnitLine(2, link, "57378=0x0A01"))
            {
                var found = new RecognizeDeviceEntity(Window, Window, DeviceRecognizingType.KipProfLpg, link, null).GetRecognizedDeviceTypes();

                var device = Assert.Single(found);
                Assert.Equal(new object[] { link, (byte)2, (ushort?)0x0A01 }, new object[] { device.ComName, device.SlaveId, device.DeviceType });
                Assert.Equal(1, Window.Recognized);
                // Both slave 1 and slave 2 are asked for one input register at 0xE022, and only
                // slave 2 answers.
                unit.WaitForLine("<- 01 04 E0 22 00 01");
                unit.WaitForLine("<- 02 04 E0 22 00 01");
            }
        }

        [Fact]
        public void SendsOneQueryAndShowsTheReply()
        {
            using (var unit = new UnitLine("10=0x1234"))
            using (var port = Open(unit))
            {
                new SingleModbusQuerySend(port, Window, new ReadHoldingRegistersCommand(1, 10, 1)).Send();
                // Each send is followed by waiting until WaitingEnded reaches the next count,
                // since that counter tracks finished sends.
                PumpUntil(() => Window.WaitingEnded == 1);
                unit.WaitForLine("<- 01 03 00 0A 00 01");
                // The reply is slave 01, function 03, 2 bytes, then the seeded value 1234.
                AssertColumns(Window.Entry("Отправка команды успешна"), "0103021234");

                var raw = new ReadHoldingRegistersCommand(1, 10, 1).GetMessageBytes();
                new SingleModbusQuerySend(port, Window, raw).Send();
                PumpUntil(() => Window.WaitingEnded == 2);
                AssertColumns(Window.Entry("Получен ответ"), "0103021234");

                port.Close();
                // Unlike the read entity, a single query is not retried on a closed port. It only
                // logs the closed-port text.
                new SingleModbusQuerySend(port, Window, raw).Send();
                PumpUntil(() => Window.WaitingEnded == 3);
                Assert.NotNull(Window.Entry("Не удалось установить значение настройки: порт закрыт"));
            }
        }
    }
}
