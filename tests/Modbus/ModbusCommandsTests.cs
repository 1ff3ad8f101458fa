/*
 * Checks the Modbus RTU command classes directly: each one must build the request frame from the
 * specification's examples, and read and write commands must validate and decode replies. Build
 * maps a function-code label to a command filled with those example arguments. Hex turns a
 * space-separated hex string into bytes for byte-level comparison.
 */
using System.Linq;
using ModbusRtuDriver;
using ModbusRtuDriver.CommandTypes;
using Xunit;

namespace ConfiguratorLpg.Tests.Modbus
{
    public class ModbusCommandsTests
    {
        /// <summary>
        /// The string is split on single spaces and each token is parsed as a base-16 byte.
        /// </summary>
        static byte[] Hex(string s) => s.Split(' ').Select(x => System.Convert.ToByte(x, 16)).ToArray();

        static ModbusRtuCommand Build(string kind)
        {
            switch (kind)
            {
                case "01": return new ReadCoilsCommand(0x11, 0x13, 0x25);
                case "02": return new ReadDiscreteInputsCommand(0x11, 0xC4, 0x16);
                case "03": return new ReadHoldingRegistersCommand(0x11, 0x6B, 3);
                case "04": return new ReadInputRegistersCommand(0x11, 0x08, 1);
                // A single coil set true is framed as FF00.
                case "05": var c5 = new WriteSingleCoilCommand(0x11, 0xAC); c5.AddValue(true); return c5;
                case "06": var c6 = new WriteSingleRegisterCommand(0x11, 0x01); c6.AddValue(3); return c6;
                case "0F":
                    var c15 = new WriteMultipleCoilCommand(0x11, 0x13);
                    // Ten coils pack low bit first: 1,0,1,1,0,0,1,1 gives 1+4+8+64+128 = 205 =
                    // 0xCD, and the last two (1,0) give 0x01. The frame therefore carries quantity
                    // 000A and byte count 02.
                    foreach (var b in new[] { 1, 0, 1, 1, 0, 0, 1, 1, 1, 0 }) c15.AddValue(b == 1);
                    return c15;
                case "0F8":
                    // Eight coils fill exactly one byte, so the frame has quantity 0008, byte
                    // count 01 and the single data byte CD.
                    var c15x8 = new WriteMultipleCoilCommand(0x01, 0x13);
                    foreach (var b in new[] { 1, 0, 1, 1, 0, 0, 1, 1 }) c15x8.AddValue(b == 1);
                    return c15x8;
                case "10":
                    var c16 = new WriteMultipleRegistersCommand(0x11, 0x01);
                    // Two registers give quantity 0002 and byte count 04.
                    c16.AddValue(0x000A); c16.AddValue(0x0102);
                    return c16;
                default: throw new System.ArgumentException(kind);
            }
        }

        // Request frames from the Modbus specification's examples (slave 0x11), CRC low byte first.
        [Theory]
        [InlineData("01", "11 01 00 13 00 25 0E 84")]
        [InlineData("02", "11 02 00 C4 00 16 BA A9")]
        [InlineData("03", "11 03 00 6B 00 03 76 87")]
        [InlineData("04", "11 04 00 08 00 01 B2 98")]
        [InlineData("05", "11 05 00 AC FF 00 4E 8B")]
        [InlineData("06", "11 06 00 01 00 03 9A 9B")]
        [InlineData("0F", "11 0F 00 13 00 0A 02 CD 01 BF 0B")]
        [InlineData("0F8", "01 0F 00 13 00 08 01 CD BA C3")]
        [InlineData("10", "11 10 00 01 00 02 04 00 0A 01 02 C6 F0")]
        public void EachCommandFramesTheSpecBytesAndShowsThemAsText(string kind, string expected)
        {
            var command = Build(kind);

            // The text form puts the given separator between hex bytes, and the byte form has to
            // hold the same bytes.
            Assert.Equal(expected, command.GetMessageString(EncodingType.Hex, " "));
            Assert.Equal(Hex(expected), command.GetMessageBytes());
        }

        [Fact]
        public void RegisterReplyIsValidatedAndDecoded()
        {
            var command = new ReadHoldingRegistersCommand(0x11, 0x6B, 3);
            // This is a good reply for three registers: byte count 06, six data bytes, then the
            // CRC.
            var good = Hex("11 03 06 AE 41 56 52 43 40 49 AD");
            var badCrc = Hex("11 03 06 AE 41 56 52 43 40 49 AE");
            // Function 0x83 is 0x03 with the high bit set, which marks an exception reply, here
            // with code 02.
            var exception = Hex("11 83 02 C1 34");
            // The byte count says 6, but only four data bytes come before the CRC, so the frame
            // has 10 bytes instead of 3 + 6 + 2 = 11.
            var tooShort = Hex("11 03 06 AE 41 56 52 43 D2 C8");

            Assert.Equal(string.Empty, command.ValidateAnswer(good));
            Assert.Equal(new ushort[] { 0xAE41, 0x5652, 0x4340 }, Enumerable.Range(0, 3).Select(i => (ushort)command.GetValue(good, i)));
            // Index 3 is past the three registers read, so the value is null.
            Assert.Null(command.GetValue(good, 3));
            Assert.Equal("Ошибка контрольной суммы в ответе", command.ValidateAnswer(badCrc));
            Assert.Equal("Ошибка 02: адрес недоступен.", command.ValidateAnswer(exception));
            Assert.Equal("Ошибка: число байт в ответе не совпадает с ожидаемым", command.ValidateAnswer(tooShort));
        }

        [Fact]
        public void CoilReplyIsDecodedBitByBitFromTheLowBit()
        {
            var command = new ReadCoilsCommand(0x11, 0x13, 0x25);
            // 0x25 = 37 coils need 5 data bytes: CD 6B B2 0E 1B.
            var reply = Hex("11 01 05 CD 6B B2 0E 1B 45 E6");

            Assert.Equal(string.Empty, command.ValidateAnswer(reply));
            // 0xCD = 1100 1101: coils 0..7 are 1 0 1 1 0 0 1 1; 0x1B holds coils 32..36.
            Assert.Equal(new[] { true, false, true, true, false, false, true, true },
                Enumerable.Range(0, 8).Select(i => (bool)command.GetValue(reply, i)));
            // 0x1B = 0001 1011, read from the low bit, gives 1, 1, 0, 1, 1 for coils 32 to 36.
            Assert.Equal(new[] { true, true, false, true, true },
                Enumerable.Range(32, 5).Select(i => (bool)command.GetValue(reply, i)));
        }

        [Fact]
        public void SingleCoilReplyMustEchoTheRequest()
        {
            var command = new WriteSingleCoilCommand(0x11, 0xAC);
            command.AddValue(true);

            Assert.Equal(string.Empty, command.ValidateAnswer(Hex("11 05 00 AC FF 00 4E 8B")));
            // An echo carrying 0000 where the request sent FF00 is refused.
            Assert.Equal("Ошибка: ответ не соответствует запросу", command.ValidateAnswer(Hex("11 05 00 AC 00 00 0F 7B")));
        }

        [Fact]
        public void ExceptionCodesGiveTheirTexts()
        {
            Assert.Equal(new[]
                {
                    "Ошибка 01: неверный код функции.",
                    "Ошибка 02: адрес недоступен.",
                    "Ошибка 03: недопустимое значение.",
                    "Ошибка 04: запрос не может быть обработан.",
                    "Ошибка: неизвестный код."
                },
                new byte[] { 1, 2, 3, 4, 9 }.Select(ModbusErrorCodesHelper.GetInfo));
        }
    }
}
