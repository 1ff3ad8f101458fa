/*
 * Auxiliary form callbacks: advance its progress bar one step and append a line to its log.
 */
namespace SettingsValuesExchange
{
	public interface IAuxForm
	{
		void PerformProgressBarStep();
		void AddMessageIntoLog(string text);
	}
}
