using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorXmlData;
using SettingsValuesExchange;

namespace ConfiguratorXml
{
	public static class FormForValueSetFactory
	{
		/// <summary>
		/// Picks the edit dialog for a single setting by its value type; returns null for any type
		/// without a dialog.
		/// </summary>
		public static Form GetFormForSettingValueSet(Setting setting)
		{
			switch (setting.Type)
			{
				case SettingValueType.SignedChar:
				case SettingValueType.UnsignedChar:
				case SettingValueType.SignedInt16:
				case SettingValueType.UnsignedInt16:
				case SettingValueType.SignedInt32:
				case SettingValueType.UnsignedInt32:
				case SettingValueType.SignedInt64:
				case SettingValueType.UnsignedInt64:
					// All eight integer widths share one dialog; the false flag is passed the same
					// way for integer, bool and float.
					return new FrmSetIntegerValue(setting, false);
				case SettingValueType.Bool:
					return new FrmSetBoolValue(setting, false);
				case SettingValueType.Float:
					return new FrmSetFloatValue(setting, false);
				case SettingValueType.String:
					return new FrmSetStringValue(setting);
				case SettingValueType.Date:
				case SettingValueType.DateTime:
					return new FrmSetDateTimeValue(setting);
				case SettingValueType.Enum:
					return new FrmSetEnumValue(setting);
				case SettingValueType.Uint96:
					return new FrmSetUint96Value(setting);
				case SettingValueType.Array16:
					return new FrmSetUint16ArrayValue(setting);
				case SettingValueType.Array8:
					return new FrmSetUint8ArrayValue(setting);
				case SettingValueType.Ip:
					return new FrmSetIpValue(setting);
				case SettingValueType.Bits8:
					return new FrmSetBit8MaskValue(setting);
				case SettingValueType.Bits16:
					return new FrmSetBit16MaskValue(setting);
				default:
					return null;
			}
		}

		/// <summary>
		/// Picks a dialog for a group of settings using the type of the first one, so the group is
		/// expected to share one type.
		/// </summary>
		public static Form GetFormForSettingValueSet(List<Setting> lstSetting)
		{
			// An empty list gives no dialog rather than failing on the first element.
			if (lstSetting.Count == 0)
				return null;
			
			switch (lstSetting[0].Type)
			{
				case SettingValueType.SignedChar:
				case SettingValueType.UnsignedChar:
				case SettingValueType.SignedInt16:
				case SettingValueType.UnsignedInt16:
				case SettingValueType.SignedInt32:
				case SettingValueType.UnsignedInt32:
				case SettingValueType.SignedInt64:
				case SettingValueType.UnsignedInt64:
					return new FrmSetIntegerValue(lstSetting);
				case SettingValueType.Bool:
					return new FrmSetBoolValue(lstSetting);
				case SettingValueType.Float:
					return new FrmSetFloatValue(lstSetting);
				case SettingValueType.String:
					return new FrmSetStringValue(lstSetting);
				case SettingValueType.Date:
				case SettingValueType.DateTime:
					return new FrmSetDateTimeValue(lstSetting);
				case SettingValueType.Enum:
					// Enum, Uint96, Array16 and the bit-mask dialogs take only the last setting of
					// the list, not the whole group.
					return new FrmSetEnumValue(lstSetting[lstSetting.Count - 1]);
				case SettingValueType.Uint96:
					return new FrmSetUint96Value(lstSetting[lstSetting.Count - 1]);
				case SettingValueType.Array16:
					return new FrmSetUint16ArrayValue(lstSetting[lstSetting.Count - 1]);
				case SettingValueType.Ip:
					return new FrmSetIpValue(lstSetting);
				case SettingValueType.Bits8:
					return new FrmSetBit8MaskValue(lstSetting[lstSetting.Count - 1]);
				case SettingValueType.Bits16:
					return new FrmSetBit16MaskValue(lstSetting[lstSetting.Count - 1]);
				// Array8 has no case here, so a group of Array8 settings yields null even though a
				// single one gets a dialog.
				default:
					return null;
			}
		}
	}
}
