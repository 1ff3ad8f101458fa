/*
 * Holds the arguments for recognizing one device on a COM port: port name, slave id and an
 * optional device type, plus the register maps found for it. FindDeviceName looks up a device name
 * among those maps by map name, so the list must be filled before it gives a result.
 */
using System.Collections.Generic;
using System.Linq;

namespace SettingsValuesExchange
{
	public class ArgumentsOfRecognize
	{
		public int		Id					{ get; set; }
		public string	ComName				{ get; set; }
		public byte		SlaveId				{ get; set; }
		public ushort?	DeviceType			{ get; set; }
		public List<MapOfRegisters> LstFoundMapsOfRegisters { get; set; }
		public string	SelectedMapName		{ get; set; }
		public string	SidedDeviceTag		{ get; set; }

		public ArgumentsOfRecognize(int id, string comName, byte slaveId, ushort? deviceType, string sidedDeviceTag = "")
		{
			Id					= id;
			ComName				= comName;
			SlaveId				= slaveId;
			DeviceType			= deviceType;
			SidedDeviceTag		= sidedDeviceTag;
			// The list starts empty rather than null, so FindDeviceName and callers can add to it
			// or search it at once.
			LstFoundMapsOfRegisters	= new List<MapOfRegisters>();
		}

		public string FindDeviceName(string filePath)
		{
			// Null, empty and the fixed "not found" placeholder text all short-circuit to an empty
			// name without searching.
			if (string.IsNullOrEmpty(filePath) || filePath == "Не обнаружено.")
				return string.Empty;

			// Matching is exact and case-sensitive; if two maps share a name, the first one added
			// wins.
			MapOfRegisters map = LstFoundMapsOfRegisters.FirstOrDefault(t => t.MapOfRegistersName == filePath);

			return map == null ? string.Empty : map.DeviceName;
		}
	}

	public class MapOfRegisters
	{
		public string	MapOfRegistersName	{ get; set; }
		public string	DeviceName			{ get; set; }
		public ushort?	DeviceType			{ get; set; }
		public string	Tag					{ get; set; }
		public MapOfRegisters(string mapOfRegistersName, string deviceName, ushort? deviceType, string tag)
		{
			MapOfRegistersName	= mapOfRegistersName;
			DeviceName			= deviceName;
			DeviceType			= deviceType;
			Tag					= tag;
		}
	}
}
