/*
 * Lists the device kinds that recognition can tell apart, with OtherDevice as the catch-all.
 */
namespace SettingsValuesExchange
{
	public enum DeviceRecognizingType
	{
		Nexus,
		KipProfLpg,
		Igm10x20,
		SolarCharge,
		Lookout,
		OtherDevice
	}
}
