/*
 * Lets recognition code show the number of devices found and status text on a form.
 */
namespace SettingsValuesExchange
{
	public interface IAutoRecognizeForm
	{
		void DisplayQuantityOfRecognizedDevices(int quantity);
		void DisplayInfo(string message);
	}
}
