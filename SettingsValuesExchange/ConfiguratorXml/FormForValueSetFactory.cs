/*
 * Picks the dialog form used to enter a setting value, based on the setting's value type. One
 * overload edits a single setting. The other takes a list and decides by the first setting's type.
 * Some types get a form for the whole list, and others get a form for only the last setting in it.
 * Types without a matching case give null, so callers must check for it before showing the form.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ConfiguratorXmlData;
using SettingsValuesExchange;

namespace ConfiguratorXml
{
	public static class FormForValueSetFactory
	{
		public static Form GetFormForSettingValueSet(Setting setting)
		{
			switch (setting.Type)
			{
				case SettingValueType.Sint8Type:
				case SettingValueType.Uint8Type:
				case SettingValueType.Sint16Type:
				case SettingValueType.Uint16Type:
				case SettingValueType.Sint32Type:
				case SettingValueType.Uint32Type:
				case SettingValueType.Sint64Type:
				case SettingValueType.Uint64Type:
					// All eight integer widths share one form. The second argument is false for
					// the integer, bool and float forms alike.
					return new FrmSetIntegerValue(setting, false);
				case SettingValueType.BoolType:
					return new FrmSetBoolValue(setting, false);
				case SettingValueType.FloatType:
					return new FrmSetFloatValue(setting, false);
				case SettingValueType.StringType:
					return new FrmSetStringValue(setting);
				case SettingValueType.DateTimeType:
					return new FrmSetDateTimeValue(setting);
				case SettingValueType.EnumType:
					return new FrmSetEnumValue(setting);
				case SettingValueType.Uint96Type:
					return new FrmSetUint96Value(setting);
				case SettingValueType.Uint16ArrayType:
					return new FrmSetUint16ArrayValue(setting);
				case SettingValueType.Uint8ArrayType:
					return new FrmSetUint8ArrayValue(setting);
				case SettingValueType.IpType:
					return new FrmSetIpValue(setting);
				case SettingValueType.Bit8MaskType:
					return new FrmSetBit8MaskValue(setting);
				case SettingValueType.Bit16MaskType:
					return new FrmSetBit16MaskValue(setting);
				default:
					return null;
			}
		}

		/// <summary>
		/// A null list throws NullReferenceException on Count; an empty list gives null.
		/// </summary>
		public static Form GetFormForSettingValueSet(List<Setting> lstSetting)
		{
			if (lstSetting.Count == 0)
				return null;
			
			// Only the first setting's type is checked. The list is assumed to hold one type,
			// because mixed types still get this one form.
			switch (lstSetting[0].Type)
			{
				case SettingValueType.Sint8Type:
				case SettingValueType.Uint8Type:
				case SettingValueType.Sint16Type:
				case SettingValueType.Uint16Type:
				case SettingValueType.Sint32Type:
				case SettingValueType.Uint32Type:
				case SettingValueType.Sint64Type:
				case SettingValueType.Uint64Type:
					return new FrmSetIntegerValue(lstSetting);
				case SettingValueType.BoolType:
					return new FrmSetBoolValue(lstSetting);
				case SettingValueType.FloatType:
					return new FrmSetFloatValue(lstSetting);
				case SettingValueType.StringType:
					return new FrmSetStringValue(lstSetting);
				case SettingValueType.DateTimeType:
					return new FrmSetDateTimeValue(lstSetting);
				case SettingValueType.EnumType:
					// For enum, uint96, uint16 array and both bit masks, only the last setting in
					// the list is passed to the form.
					return new FrmSetEnumValue(lstSetting[lstSetting.Count - 1]);
				case SettingValueType.Uint96Type:
					return new FrmSetUint96Value(lstSetting[lstSetting.Count - 1]);
				case SettingValueType.Uint16ArrayType:
					return new FrmSetUint16ArrayValue(lstSetting[lstSetting.Count - 1]);
				// Uint8ArrayType has no case here, unlike the single-setting overload, so a list
				// of that type falls through to null.
				case SettingValueType.IpType:
					return new FrmSetIpValue(lstSetting);
				case SettingValueType.Bit8MaskType:
					return new FrmSetBit8MaskValue(lstSetting[lstSetting.Count - 1]);
				case SettingValueType.Bit16MaskType:
					return new FrmSetBit16MaskValue(lstSetting[lstSetting.Count - 1]);
				default:
					return null;
			}
		}
	}
}
