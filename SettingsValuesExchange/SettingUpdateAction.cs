/*
 * Signature for a callback that receives a single Setting when it is updated.
 */
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
	public delegate void SettingUpdateAction(Setting setting);
}
