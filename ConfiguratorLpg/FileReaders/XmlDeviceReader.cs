/*
 * Builds the device list from an XML file in one pass. Each LpgDevice element under the root
 * becomes an LpgDevice, and its attributes are parsed as register addresses. Its Session and Sms
 * child elements become the two setting lists. The final ToList runs the whole parse before the
 * method returns, so any bad element throws from LoadLpgDevices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ConfiguratorLpg.Data;

namespace ConfiguratorLpg.FileReaders
{
    /// <summary>
    /// Чтение описаний устройств LPG из XML-файла
    /// </summary>
    public static class XmlDeviceReader
    {
        /// <summary>
        /// A relative path is taken from the program's folder, where the file is shipped. Read and
        /// parse errors are not caught here: they reach the caller.
        /// </summary>
        public static List<LpgDevice> LoadLpgDevices(string path)
        {
            // Path.Combine returns the second argument unchanged when it is absolute, so only
            // relative paths are resolved against the base directory.
            XDocument document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));

            // Only direct children of the root named LpgDevice are read, so a root with none
            // yields an empty list rather than null; a Session or Sms element without an Id
            // attribute makes the int cast throw.
            return document.Root.Elements("LpgDevice").Select(device => new LpgDevice
            {
                ApnModbusAddress = Address(device, "ApnModbusAddress"),
                UserModbusAddress = Address(device, "UserModbusAddress"),
                PasswordModbusAddress = Address(device, "PasswordModbusAddress"),
                ServerModbusAddress = Address(device, "ServerModbusAddress"),
                PortModbusAddress = Address(device, "PortModbusAddress"),
                RestoreDefaultsFlagModbusAddress = Address(device, "RestoreDefaultsFlagModbusAddress"),
                SessionIntervalMinutesModbusAddress = Address(device, "SessionIntervalMinutesModbusAddress"),
                LstSessionsSettings = device.Elements("Session").Select(session => new LpgSessionSetting
                {
                    Id = (int)session.Attribute("Id"),
                    UseSessionModbusAddress = Address(session, "UseSessionModbusAddress"),
                    TimeOfSessionModbusAddress = Address(session, "TimeOfSessionModbusAddress")
                }).ToList(),
                LstSmsSettings = device.Elements("Sms").Select(sms => new LpgSmsSetting
                {
                    Id = (int)sms.Attribute("Id"),
                    PhoneNumberModbusAddress = Address(sms, "PhoneNumberModbusAddress"),
                    AlarmSmsModbusAddress = Address(sms, "AlarmSmsModbusAddress")
                }).ToList()
            }).ToList();
        }

        private static ushort Address(XElement element, string name)
        {
            // A missing attribute makes Attribute return null, so reading Value throws.
            // Non-numeric text throws FormatException, and a number outside 0–65535 throws
            // OverflowException. For example, "40001" gives 40001, while "70000" overflows.
            return ushort.Parse(element.Attribute(name).Value);
        }
    }
}
