namespace SettingsValuesExchange
{
	/// <summary>
	/// ReportProgress codes that ReportProgressProcedure routes: 0 to the event log, 1 to the port log.
	/// </summary>
	public enum ExchangeType
	{
		WriteToEventLog = 0,
		WriteToComPortLine = 1
	}
}
