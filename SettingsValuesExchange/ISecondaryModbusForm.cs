/*
 * Secondary form callbacks: add a COM traffic entry without a port name, and leave waiting mode.
 */
namespace SettingsValuesExchange
{
	public interface ISecondaryModbusForm
	{
		void AddMessageIntoComLog(LogEntryType type, string hexBytes, string asciiBytes, string info, bool isError);
		void DeactivateWaitingMode();
	}
}
