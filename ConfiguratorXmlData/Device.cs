/*
 * Models one device as a tree of super groups, groups and settings, and keeps their device ids in
 * step. Assigning Id pushes the new value down to every super group, group and setting already
 * attached. Read-only properties walk the same tree: one reports whether every setting has a
 * current value, one collects the settings that may be saved to a file using each group's filter,
 * and one lists all settings. The Modbus addresses for service actions are optional, and those the
 * constructor touches start as null.
 */
using ConfiguratorXmlData.SettingTypes;
using System.Collections.Generic;
using System.Linq;

namespace ConfiguratorXmlData
{
    public class Device
    {
        private int _id;
        private byte _slaveId;
        public byte SlaveId { 
            get { return _slaveId; }
            // Values of 255 are dropped without error and SlaveId keeps its previous value, so the
            // accepted range is 0 to 254.
            set { if (value < 255) { _slaveId = value; } } 
        }
        public int Id { 
            get { return _id; }
            set {
		_id = value;

                // The constructor assigns Id before it creates LstSuperGroups, so this early
                // return lets construction succeed. Ids are pushed down only to items already
                // present; items added later keep their own DeviceId.
                if (this.LstSuperGroups == null)
		{
		  return;
		}
		
	        foreach (SuperGroup superGroup in LstSuperGroups)
		{
		    superGroup.DeviceId = value;
		    // Null group or setting lists are skipped rather than walked.
		    if (superGroup.LstGroups == null) continue;
		    foreach (Group group in superGroup.LstGroups)
		    {
		        group.DeviceId = value;
		        if (group.LstSettings == null) continue;
		        foreach (Setting setting in group.LstSettings)
		        {
			        setting.DeviceId = _id;
		        }
		    }
	        }
	    }
	}
        public string Name { get; set; }
        public string SidedDeviceTag { get; set; }
	   	
	public ushort? DeviceType { get; set; }
        public List<SuperGroup> LstSuperGroups { get; set; }
        public ConfigurationState DeviceConfigurationState { get; set; }

        public ushort? ModbusAddressForRegistersProtectionFlag { get; set; }
        public ushort? ModbusAddressForSlaveId { get; set; }
        public ushort? ModbusAddressForRebootFlag { get; set; }
        public ushort? ModbusAddressForEepromRestore { get; set; }
        public ushort? ModbusAddressForFramRestore { get; set; }
        public ushort? ModbusAddressForUserSettingsRestore { get; set; }

        public Device(int id, string name)
        {
            Id = id;
            Name = name;
	    LstSuperGroups = new List<SuperGroup>();
            SlaveId = 0;
            DeviceConfigurationState = ConfigurationState.Unknown;
            DeviceType = 0;
            SidedDeviceTag = string.Empty;
            ModbusAddressForRebootFlag = null;
            ModbusAddressForEepromRestore = null;
            ModbusAddressForFramRestore = null;
            ModbusAddressForUserSettingsRestore = null;
        }

        public bool AllSettingsHasValue
        {
            // True when no super group reports a missing value, so a device with no super groups
            // counts as complete.
            get { return !LstSuperGroups.Any(item => item.AllSettingsHasValue == false); }
        }

        public List<Setting> AvailableForSaveInFileSettings
        {
            get
            {
                List<Setting> lstResult = new List<Setting>();
                // Results come out in tree order: by super group, then by group, then in each
                // group's own filtered order.
                foreach (SuperGroup sg in LstSuperGroups)
                {
                    foreach (Group g in sg.LstGroups)
                    {
                        lstResult.AddRange(g.AvailableForSaveInFileSettings);
                    }

                }
                return lstResult;
            }
        }

        /// <summary>
        /// Unlike AvailableForSaveInFileSettings, this applies no access-level or type filter and
        /// returns every setting in tree order.
        /// </summary>
        public List<Setting> AllSettings
        {
            get
            {
                var setlist = new List<Setting>();
                foreach (SuperGroup sg in LstSuperGroups)
                {
                    foreach (Group g in sg.LstGroups)
                    {
                        foreach (Setting set in g.LstSettings)
                        {
                            setlist.Add(set);
                        }
                    }
                }
                return setlist;
            }
        }
    }
}
