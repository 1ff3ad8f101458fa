/*
 * Bundles a setting, the value to write and the target slave id into one object.
 */
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
	public class WriteSettingValueArguments
	{
		public WriteSettingValueArguments(Setting setting, object value, byte slaveId)
		{
			SettingForWrite	= setting;
			ValueForWrite	= value;
			SlaveId			= slaveId;
		}

		public Setting	SettingForWrite	{ get; set; }
		public object	ValueForWrite	{ get; set; }
		public byte		SlaveId			{ get; set; }
	}
}
