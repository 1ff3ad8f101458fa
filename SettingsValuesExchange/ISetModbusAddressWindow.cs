/*
 * A window that only has to support Blink.
 */
namespace SettingsValuesExchange
{
	public interface ISetModbusAddressWindow
	{
		void Blink();
	}
}
