using System.Collections.Generic;
using System.IO.Ports;

namespace ConfiguratorLpg
{
    /// <summary>
    /// Поиск COM-портов, к которым может быть подключено устройство
    /// </summary>
    public static class ComPortsCheck
    {
        /// <summary>
        /// Returns the serial ports the system lists, or null when there are none. Only listed
        /// ports are known here, so none is reported missing and notFoundList stays empty.
        /// </summary>
        public static List<string> GetAllComPorts(out string notFoundList)
        {
            notFoundList = string.Empty;
            string[] portNames = SerialPort.GetPortNames();
            return portNames.Length == 0 ? null : new List<string>(portNames);
        }

        public static string ConcatPortNames(List<string> portNames)
        {
            return string.Join(", ", portNames);
        }
    }
}
