/*
 * Pairs a result message with a success flag; the constructor sets both, and both stay writable
 * afterwards.
 */
namespace SettingsValuesExchange
{
	public class AnswerParsingResult
	{
		public string ResultMessage { get; set; }
		public bool IsSuccessful { get; set; }

		public AnswerParsingResult(string resultMessage, bool isSuccessful)
		{
			ResultMessage = resultMessage;
			IsSuccessful = isSuccessful;
		}
	}
}
