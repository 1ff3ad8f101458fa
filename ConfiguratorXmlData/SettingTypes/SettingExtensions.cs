/*
 * Provides extension helpers that turn a setting value type into a short type name and size a
 * string setting in 16-bit registers.
 */
namespace ConfiguratorXmlData.SettingTypes
{
    public static class SettingExtensions
    {
        public static string GetString(this SettingValueType type)
        {
	    var typeName = string.Empty;
            // Two types have fixed names. Every other type name loses its last four characters, so
            // Bit8MaskType becomes Bit8Mask.
            if (type == SettingValueType.DateTimeType) return "t_time";
            if (type == SettingValueType.UnixTimestamp) return "unix_ts";
            typeName = type.ToString();
	    return typeName.Substring(0, typeName.Length - 4);
        }

        public static ushort GetRegistersQuantity(this StringSetting setting)
        {
            return GetRegistersQuantiy(setting.MaxLength);
        }

        private static ushort GetRegistersQuantiy(int bytesQuantity)
        {
            // Bytes are rounded up to whole two-byte registers: 4 bytes give 2 registers, 5 give
            // 3, and 0 gives 0.
            int quantity = ((bytesQuantity%2) == 0) ? (bytesQuantity/2) : ((bytesQuantity +1)/2) ;
            return (ushort) quantity;
        }
    }

}
