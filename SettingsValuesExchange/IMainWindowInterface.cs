/*
 * Main-window callbacks: add a general log entry, add a COM traffic entry with hex and decimal
 * byte text, and refresh a setting's shown value.
 */
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
	public interface IMainWindowInterface
	{
		void AddMessageIntoLog(string message, LogMessageType type);
		void AddMessageIntoComLog(LogEntryType type, string hexBytes, string asciiBytes, string info, bool isError, string portName);
		void DisplaySettingCurrentValue(Setting setting);
	}
}
