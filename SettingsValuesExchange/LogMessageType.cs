/*
 * Severity of a general log message: info, warning or error.
 */
namespace SettingsValuesExchange
{
	public enum LogMessageType
	{
		Info,
		Warning,
		Error
	}
}
