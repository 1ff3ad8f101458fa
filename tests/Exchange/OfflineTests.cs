/*
 * Exercises exchange parts that need no unit on the line: the value emulator, the
 * TextBoxInputCheck key filters, and ReadCommandsManager decoding hand-built replies for string
 * and byte-array settings. The base class still sets the shared statics and the synchronization
 * context.
 */
using System.Linq;
using System.Windows.Forms;
using ConfiguratorXmlData;
using ConfiguratorXmlData.SettingTypes;
using ModbusRtuDriver.CommandTypes;
using SettingsValuesExchange;
using Xunit;

namespace ConfiguratorLpg.Tests.Exchange
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, so the shared statics that ExchangeTest
    /// sets do not overlap between them.
    /// </summary>
    [Collection("Exchange")]
    public class OfflineTests : ExchangeTest
    {
        [Fact]
        public void EmulatorStepsValuesWithoutAUnit()
        {
            var counter = Build(SettingValueType.Uint8Type, 1);
            var text = (StringSetting)Build(SettingValueType.StringType, 2);
            text.MaxLength = 16;
            var mode = (EnumSetting)Build(SettingValueType.EnumType, 3);
            mode.AddPossibleValue(4, "газ");
            mode.AddPossibleValue(9, "воздух");
            var flag = Build(SettingValueType.BoolType, 4);
            var emulator = new ValuesEmulator();
            foreach (var s in new[] { counter, text, mode, flag })
            {
                // A foreach variable cannot be passed by ref, so each setting is first copied to a
                // local.
                var setting = s;
                // Two steps per setting; the assert below gives the state expected after the
                // second.
                emulator.EmulateValue(ref setting);
                emulator.EmulateValue(ref setting);
            }

            Assert.Equal(new[] { "1", "Строка 1", "9", "True" }, new[] { Text(counter), text.StringCurrentValue, mode.CurrentValue.ToString(), Text(flag) });
        }

        [Fact]
        public void KeyFilterPassesOnlyWhatTheModeAllows()
        {
            bool Handled(string text, char key, InputValueType mode)
            {
                // Handled true means the key is blocked.
                var e = new KeyPressEventArgs(key);
                TextBoxInputCheck.CheckInput(new TextBox { Text = text }, e, mode, 4);
                return e.Handled;
            }

            // In order: '-' starts an Int, '-' after a digit is blocked, a letter is blocked for
            // UnsignedInt, ',' starts a Float fraction, '.' after one is blocked, backspace
            // passes, and a fifth digit is blocked with 4 as the last argument.
            Assert.Equal(new[] { false, true, true, false, true, false, true },
                new[] { Handled("", '-', InputValueType.Int), Handled("1", '-', InputValueType.Int), Handled("1", 'a', InputValueType.UnsignedInt),
                        Handled("1", ',', InputValueType.Float), Handled("1,5", '.', InputValueType.Float), Handled("12", '\b', InputValueType.UnsignedInt),
                        Handled("1234", '5', InputValueType.UnsignedInt) });

            var hex = new KeyPressEventArgs('ф');
            TextBoxInputCheck.CheckHexInput(new TextBox { Text = "1" }, hex);
            // 'ф' is let through but rewritten as 'A'.
            Assert.Equal(new object[] { false, 'A' }, new object[] { hex.Handled, hex.KeyChar });
            var bit = new KeyPressEventArgs('2');
            TextBoxInputCheck.CheckBinaryInput(new TextBox(), bit);
            Assert.True(bit.Handled);

            // Backspace over a selection is left to the box, which deletes just the selection.
            var selected = new TextBox { Text = "1A2B" };
            selected.Select(1, 2);
            var back = new KeyPressEventArgs('\b');
            TextBoxInputCheck.CheckHexInput(selected, back);
            Assert.Equal(new object[] { false, "1A2B" }, new object[] { back.Handled, selected.Text });
        }

        [Fact]
        public void WholeStringReplyDecodesAsCp1251()
        {
            Setting setting = Build(SettingValueType.StringType, 100);
            ((StringSetting)setting).MaxLength = 4;
            // Slave 1, function 4, 4 data bytes, two registers, then two zero CRC bytes; the text
            // takes the low byte of each register first.
            var reply = new byte[] { 1, 4, 4, 0xE0, 0xC3, 0x00, 0xE7, 0, 0 };

            Assert.True(new ReadCommandsManager().GetSettingValueFromDeviceAnswer(ref setting, reply, new ReadInputRegistersCommand(1, 100, 2)).IsSuccessful);
            Assert.Equal("Газ", setting.StringCurrentValue);
        }

        [Fact]
        public void WholeByteArrayReplyFillsTheArray()
        {
            Setting setting = Build(SettingValueType.Uint8ArrayType, 100);
            ((Uint8ArraySetting)setting).Length = 3;
            // Registers 0x2211 and 0x0033 give elements 0x11, 0x22, 0x33: low byte, then high
            // byte, and the last high byte falls past Length 3.
            var reply = new byte[] { 1, 4, 4, 0x22, 0x11, 0x00, 0x33, 0, 0 };

            Assert.True(new ReadCommandsManager().GetSettingValueFromDeviceAnswer(ref setting, reply, new ReadInputRegistersCommand(1, 100, 2)).IsSuccessful);
            Assert.Equal(new ushort[] { 0x11, 0x22, 0x33 }, new[] { 0, 1, 2 }.Select(i => ((Uint8ArraySetting)setting).GetCurrentValue(i)));
        }
    }
}
