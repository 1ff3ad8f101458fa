/*
 * Enumerations shared across the configurator data model. They name a setting's value kind, the
 * kind of tree item, a value's validity state, access rights, the device's configuration state,
 * project scope, how numbers are displayed and how a date default is chosen.
 */
namespace ConfiguratorXmlData
{
    public enum SettingValueType
    {
        Uint8Type,
        Uint16Type,
        Uint32Type,
        Uint64Type,
        Sint8Type,
        Sint16Type,
        Sint32Type,
        Sint64Type,
        FloatType,
        BoolType,
        StringType,
        EnumType,
        DateTimeType,
        Uint96Type,
		Uint16ArrayType,
		Uint8ArrayType,
        IpType,
        Bit8MaskType,
        Bit16MaskType,
        UnixTimestamp
    }

    public enum ItemType
    {
        DeviceType,
        GroupType,
        SettingType,
        SuperGroupType,
        Unknown
    }

    public enum SettingValueState
    {
        Good,
        Bad,
        Neutral
    }

    public enum SettingAccessLevel
    {
        ReadWrite,
        ReadOnly,
        ReadConfiguration,
        Lpg,
        NotAuthorized,
        OpenedForAll
    }

    public enum ConfigurationState
    {
        Allowed,
        Forbidden,
        Unknown,
        Running,
        Stopped
    }

    public enum ProjectType
    {
        SingleDevice,
        MultipleDevices
    }

    /// <summary>
    /// EnumSetting renders its numeric part in hex or decimal. With Bin it writes no number, only
    /// the matched description if there is one.
    /// </summary>
    public enum ValueDisplayFormat
    {
        Dec,
        Hex,
        Bin
    }

    public enum DateTimeDefaultValueType
    {
        Absent,
        Current,
        Selected
    }
}
