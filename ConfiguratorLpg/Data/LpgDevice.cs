/*
 * Describes one device as the Modbus register addresses of its connection settings, plus lists of
 * session and SMS settings that each pair an Id with two addresses; XmlDeviceReader builds these
 * objects from the XML file.
 */
using System.Collections.Generic;

namespace ConfiguratorLpg.Data
{
    /// <summary>
    /// Устройство LPG: адреса Modbus-регистров его настроек
    /// </summary>
    public class LpgDevice
    {
        public ushort ApnModbusAddress { get; set; }
        public ushort UserModbusAddress { get; set; }
        public ushort PasswordModbusAddress { get; set; }
        public ushort ServerModbusAddress { get; set; }
        public ushort PortModbusAddress { get; set; }
        public ushort RestoreDefaultsFlagModbusAddress { get; set; }
        public ushort SessionIntervalMinutesModbusAddress { get; set; }

        /// <summary>
        /// Both lists start empty, so a device with no Session or Sms entries still has a list to
        /// iterate instead of null.
        /// </summary>
        public List<LpgSessionSetting> LstSessionsSettings { get; set; } = new List<LpgSessionSetting>();
        public List<LpgSmsSetting> LstSmsSettings { get; set; } = new List<LpgSmsSetting>();
    }
}
