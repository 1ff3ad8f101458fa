/*
 * Holds application-wide settings in one lazily created object reached through AccessInstance:
 * Modbus register addresses, the XML path, the log file name, the device descriptions and the
 * serial port in use. Callers set and read these properties directly, and every part of the
 * program that uses AccessInstance shares the same values.
 */
using System.Collections.Generic;
using System.IO.Ports;
using ConfiguratorLpg.Data;

namespace ConfiguratorLpg
{
    /// <summary>
    /// Общие данные приложения (единственный экземпляр)
    /// </summary>
    public class CommonData
    {
        private static CommonData _accessInstance;

        public static CommonData AccessInstance
        {
            // The object is created on the first read of AccessInstance, and later reads return
            // that same object.
            get { return _accessInstance ?? (_accessInstance = new CommonData()); }
        }

        public int RecognizingIntervalSeconds { get; set; }
        public ushort ModbusAddressSerialNumber { get; set; }
        public ushort ModbusAddressDeviceType { get; set; }
        public ushort ModbusAddressPowerSavingMode { get; set; }
        public ushort ModbusAddressSleepForced { get; set; }
        public string DeviceXmlAddress { get; set; }
        public string LogFileName { get; set; }

        /// <summary>
        /// Описания устройств из XML-файла
        /// </summary>
        public List<LpgDevice> LstLpgDevices { get; set; }

        /// <summary>
        /// Порт, к которому подключено устройство
        /// </summary>
        public SerialPort SerialPort { get; set; }
    }
}
