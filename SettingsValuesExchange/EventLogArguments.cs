/*
 * Holds the data carriers passed as UserState through BackgroundWorker.ReportProgress:
 * EventLogArguments goes with code 0 to the event log, and ComLogArguments goes with code 1 to the
 * COM port log. BaseExchangeEntity unpacks them and hands their fields to the main window.
 */
using System.IO.Ports;
using ConfiguratorXmlData;
namespace SettingsValuesExchange
{
	/// <summary>
	/// Аргументы операции записи в журнал событий
	/// </summary>
	public class EventLogArguments
	{
		public EventLogArguments(LogMessageType messageType, string message)
		{
			MessageType = messageType;
			Message		= message;
		}

		public LogMessageType	MessageType	{ get; set; }
		public string			Message		{ get; set; }
	}

	/// <summary>
	/// Аргументы операции записи в журнал событий COM порта
	/// </summary>
	public class ComLogArguments
	{
		/// <summary>
		/// The hex string comes before the second byte string, and the shown callers pass a
		/// decimal, space-separated rendering as asciiBytes. By default an entry is not an error
		/// and has no port name.
		/// </summary>
		public ComLogArguments(LogEntryType comOperationType, string hexBytes, string asciiBytes, string info, bool isError = false, string portName = null)
		{
			OperationType	= comOperationType;
			AsciiBytes		= asciiBytes;
			HexBytes		= hexBytes;
			Info			= info;
			IsError			= isError;
			PortName		= portName;
		}

		public LogEntryType	OperationType	{ get; set; }
		public string		AsciiBytes		{ get; set; }
		public string		HexBytes		{ get; set; }
		public string		Info			{ get; set; }
		public bool			IsError			{ get; set; }
		public string		PortName		{ get; set; }
	}
}
