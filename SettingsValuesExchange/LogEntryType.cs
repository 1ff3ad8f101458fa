/*
 * Marks a COM log entry as received bytes, sent bytes or a plain message.
 */
namespace SettingsValuesExchange
{
	public enum LogEntryType
	{
		ReadFromCom,
		WriteIntoCom,
		Message
	}
}
