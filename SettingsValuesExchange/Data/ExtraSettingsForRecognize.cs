/*
 * Plain settable properties that group serial port framing (baud rate, parity, data bits, stop
 * bits) with a command code and a register number.
 */
using System.IO.Ports;

namespace SettingsValuesExchange.Data
{
	public class ExtraSettingsForRecognize
	{
		public int Baudrate { get; set; }
		public Parity Parity { get; set; }
		public int DataBits { get; set; }
		public StopBits StopBits { get; set; }
		public int CommandCode { get; set; }
		public ushort Register { get; set; }
	}
}
