/*
 * Exposes read-only application-scoped settings through one shared instance; each property reads
 * its value by name from the base class's store, which uses the attribute's default when
 * App.config gives none. The values are a recognizing interval, four Modbus register addresses, a
 * device XML file name, a log file name and two on/off switches.
 */
using System.Configuration;

namespace ConfiguratorLpg.Properties
{
    /// <summary>
    /// Настройки приложения (секция applicationSettings файла App.config)
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes the store take a lock on each access, so settings may be read from
        /// more than one thread.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("5")]
        public int RecognizingIntervalSeconds
        {
            // The string key must match the property name exactly, because the store is keyed by
            // it, and the cast needs the stored value to be an int.
            get { return (int)this["RecognizingIntervalSeconds"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("0")]
        public ushort ModbusAddressSerialNumber
        {
            get { return (ushort)this["ModbusAddressSerialNumber"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("2")]
        public ushort ModbusAddressDeviceType
        {
            get { return (ushort)this["ModbusAddressDeviceType"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("3")]
        public ushort ModbusAddressPowerSavingMode
        {
            get { return (ushort)this["ModbusAddressPowerSavingMode"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("4")]
        public ushort ModbusAddressSleepForced
        {
            get { return (ushort)this["ModbusAddressSleepForced"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("LpgDevices.xml")]
        public string DeviceXmlAddress
        {
            get { return (string)this["DeviceXmlAddress"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Log.txt")]
        public string LogFileName
        {
            get { return (string)this["LogFileName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool DebugMode
        {
            get { return (bool)this["DebugMode"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool KeepTextLog
        {
            get { return (bool)this["KeepTextLog"]; }
        }
    }
}
