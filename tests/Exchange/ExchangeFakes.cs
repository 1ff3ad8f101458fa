/*
 * Shared scaffolding for the exchange tests. MainWindow stands in for every window interface the
 * exchange library calls back. It records log and port-log text and counts progress steps, blinks
 * and displayed values so tests can assert on them. ExchangeTest sets the read attempts, the
 * timeout and UI-thread worker events in its constructor, and puts back the previous
 * synchronization context in Dispose. Its static helpers open a unit's port, pump the message loop
 * until a condition holds, and build the expected request text, register values and seed strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ConfiguratorXmlData;
using SettingsValuesExchange;
using Xunit;

namespace ConfiguratorLpg.Tests.Exchange
{
    /// <summary>Test helper: the calling program's windows, as the exchange library sees them.</summary>
    public sealed class MainWindow : IMainWindowInterface, IAuxForm, IAutoRecognizeForm, ISecondaryModbusForm, ISetModbusAddressWindow
    {
        /// <summary>
        /// Each entry is {hex, ascii, info, isError as text}; Entry searches the info and hex
        /// columns.
        /// </summary>
        public readonly List<string[]> ComLog = new List<string[]>();   // hex, ascii, info, isError
        public readonly List<string> Log = new List<string>();          // event log and aux/recognize form texts
        /// <summary>
        /// Recognized stays -1 until DisplayQuantityOfRecognizedDevices reports a count.
        /// </summary>
        public int Shown, Steps, Blinks, Recognized = -1, WaitingEnded;

        /// <summary>
        /// Writes to Log and ComLog are locked and Shown and Blinks use Interlocked; the other
        /// counters are plain fields.
        /// </summary>
        public void AddMessageIntoLog(string message, LogMessageType type) { lock (Log) Log.Add(message); }
        /// <summary>
        /// The port name is dropped, so entries from every port go into one list.
        /// </summary>
        public void AddMessageIntoComLog(LogEntryType type, string hexBytes, string asciiBytes, string info, bool isError, string portName)
            => AddMessageIntoComLog(type, hexBytes, asciiBytes, info, isError);
        public void AddMessageIntoComLog(LogEntryType type, string hexBytes, string asciiBytes, string info, bool isError)
        { lock (ComLog) ComLog.Add(new[] { hexBytes, asciiBytes, info, isError.ToString() }); }
        public void DisplaySettingCurrentValue(Setting setting) => Interlocked.Increment(ref Shown);
        public void PerformProgressBarStep() => Steps++;
        public void AddMessageIntoLog(string text) { lock (Log) Log.Add(text); }
        public void DisplayQuantityOfRecognizedDevices(int quantity) => Recognized = quantity;
        public void DisplayInfo(string message) { lock (Log) Log.Add(message); }
        public void DeactivateWaitingMode() => WaitingEnded++;
        public void Blink() => Interlocked.Increment(ref Blinks);

        /// <summary>The last port log entry whose info contains <paramref name="part"/> or whose hex starts with it.</summary>
        public string[] Entry(string part) { lock (ComLog) return ComLog.LastOrDefault(e => e[2].Contains(part) || e[0].StartsWith(part)); }
    }

    /// <summary>Test helper: the UI thread the program runs the entities on, and the unit's line.</summary>
    public abstract class ExchangeTest : IDisposable
    {
        /// <summary>
        /// Captured before the constructor changes the context, and put back by Dispose.
        /// </summary>
        private readonly SynchronizationContext _old = SynchronizationContext.Current;
        protected readonly MainWindow Window = new MainWindow();

        protected ExchangeTest()
        {
            // As FrmMain sets them; RunWorkerAsync posts progress to the WinForms context that
            // Application.DoEvents pumps, as on the program's UI thread.
            BaseExchangeEntity.ReadAttempts = 40;
            BaseExchangeEntity.ReadTimeout = 4;
            Program.FrmMainTests.UseThisThreadForWorkerEvents();
        }

        public void Dispose() => SynchronizationContext.SetSynchronizationContext(_old);

        /// <summary>
        /// Opens at 57600 baud; the caller owns the returned port and must close it.
        /// </summary>
        protected static SerialPort Open(UnitLine unit)
        {
            var port = new SerialPort(unit.PortName, 57600);
            port.Open();
            return port;
        }

        /// <summary>
        /// DoEvents runs posted callbacks such as worker progress. The loop fails the test once
        /// timeoutMs passes with done still false.
        /// </summary>
        protected static void PumpUntil(Func<bool> done, int timeoutMs = 5000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Counts matching lines rather than finding one: a repeated line text counts each time.
        /// </summary>
        protected static int Count(UnitLine unit, string text) => unit.Lines.Count(l => l.Contains(text));

        /// <summary>A request as the stand-in prints it, without CRC: "&lt;- 01 10 00 14 00 02 04 56 78 12 34".</summary>
        protected static string Frame(byte fc, int address, params int[] registers)
        {
            var bytes = new List<int> { 1, fc, address >> 8, address & 0xFF };
            if (fc == 16) bytes.AddRange(new[] { 0, registers.Length, 2 * registers.Length });
            foreach (var r in registers) { bytes.Add(r >> 8); bytes.Add(r & 0xFF); }
            return "<- " + string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>The port log's hex column starts with <paramref name="hexStart"/>; the ascii column shows the same bytes as characters.</summary>
        protected static void AssertColumns(string[] entry, string hexStart)
        {
            // The hex column has no separators and is read two chars per byte, so "4142" must pair
            // with the ascii text "A B".
            Assert.StartsWith(hexStart, entry[0]);
            var bytes = Enumerable.Range(0, entry[0].Length / 2).Select(i => Convert.ToByte(entry[0].Substring(2 * i, 2), 16));
            Assert.Equal(string.Join(" ", bytes.Select(b => Encoding.ASCII.GetString(new[] { b }))), entry[1]);
        }

        /// <summary>
        /// The address serves as both the int and the ushort parameter, and the type name serves as
        /// both name and description.
        /// </summary>
        protected static Setting Build(SettingValueType type, int address)
            => SimpleSettingFactory.BuildSetting(address, (ushort)address, type.ToString(), type.ToString(), SettingAccessLevel.ReadWrite, type);

        /// <summary>
        /// Invariant culture keeps 1.5 as "1.5" whatever the machine culture is; date-time settings
        /// compare by their string form instead.
        /// </summary>
        protected static string Text(Setting s)
            => s is DateTimeSetting ? s.StringCurrentValue : Convert.ToString(s.CurrentValue, CultureInfo.InvariantCulture);

        /// <summary>Registers of a cp1251 text: char 2k in the low byte of register k, zero-terminated.</summary>
        protected static int[] TextRegisters(string text)
        {
            // "AB" gives bytes 41 42 00, so (3 + 1) / 2 = 2 registers: 0x4241 and 0x0000. The
            // terminator always adds at least one byte, and an odd byte count leaves a zero high
            // byte.
            var b = Encoding.GetEncoding(1251).GetBytes(text + "\0");
            return Enumerable.Range(0, (b.Length + 1) / 2).Select(k => b[2 * k] | (2 * k + 1 < b.Length ? b[2 * k + 1] << 8 : 0)).ToArray();
        }

        /// <summary>
        /// Gives one "register=value" string per word at consecutive addresses: Seeds(20, {0x5678,
        /// 0x1234}) gives "20=22136" and "21=4660".
        /// </summary>
        protected static string[] Seeds(int address, IEnumerable<int> registers)
            => registers.Select((r, i) => (address + i) + "=" + r).ToArray();

        /// <summary>Scalar kinds: type, address, registers (low word first but Uint96), value a caller
        /// writes, the value read back.</summary>
        protected static readonly object[][] Scalars =
        {
            new object[] { SettingValueType.Uint8Type, 10, new[] { 0x12 }, (byte)0x12, "18" },
            new object[] { SettingValueType.EnumType, 11, new[] { 2 }, (byte)2, "2" },
            new object[] { SettingValueType.Sint8Type, 12, new[] { 0xFE }, (byte)0xFE, "-2" },
            new object[] { SettingValueType.Uint16Type, 13, new[] { 0xBEEF }, (ushort)0xBEEF, "48879" },
            new object[] { SettingValueType.Sint16Type, 14, new[] { 0xFFFE }, (ushort)0xFFFE, "-2" },
            new object[] { SettingValueType.Bit8MaskType, 15, new[] { 0xA5 }, (byte)0xA5, "165" },
            new object[] { SettingValueType.Bit16MaskType, 16, new[] { 0x1234 }, (ushort)0x1234, "4660" },
            new object[] { SettingValueType.Uint32Type, 20, new[] { 0x5678, 0x1234 }, 0x12345678u, "305419896" },
            new object[] { SettingValueType.Sint32Type, 22, new[] { 0xFFFE, 0xFFFF }, 0xFFFFFFFEu, "-2" },
            new object[] { SettingValueType.FloatType, 24, new[] { 0x0000, 0x3FC0 }, 1.5f, "1.5" },
            new object[] { SettingValueType.UnixTimestamp, 26, new[] { 0xF100, 0x6553 }, 1700000000u, "1700000000" },
            new object[] { SettingValueType.IpType, 28, new[] { 0x0001, 0xC0A8 }, 0xC0A80001u, "3232235521" },
            new object[] { SettingValueType.DateTimeType, 30, new[] { 0x2A27, 0x6B1C }, new TorrelorNexusDateTime("14.12.2026 02:40:39"), "14.12.2026 02:40:39" },
            new object[] { SettingValueType.Uint64Type, 32, new[] { 0x7788, 0x5566, 0x3344, 0x1122 }, 0x1122334455667788UL, "1234605616436508552" },
            new object[] { SettingValueType.Sint64Type, 36, new[] { 0xFFFE, 0xFFFF, 0xFFFF, 0xFFFF }, -2L, "-2" },
            new object[] { SettingValueType.Uint96Type, 40, new[] { 1, 0, 0, 0, 0, 5 }, BigInteger.Pow(2, 80) + 5, "1208925819614629174706181" },
        };
    }
}
