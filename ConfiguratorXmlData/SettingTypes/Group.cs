/*
 * Holds an ordered list of settings under an id and name. Whenever Id is assigned, each setting's
 * GroupId is set to match. The group can remove a setting by id, clone itself with copied
 * settings, report whether every setting has a current value, and pick the settings that may be
 * written to a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConfiguratorXmlData.SettingTypes
{
    public class Group
    {
        private int _id;
        public string Name { get; set; }
	public int Id { get { return _id; } 
                        set { _id = value;
                              // The constructor assigns Id before LstSettings exists, so the null
                              // check is needed. Settings added later are not updated by this
                              // setter.
                              if (LstSettings != null) 
                              { 
                                foreach(var setting in LstSettings)
                                {
                                    setting.GroupId = _id;
                                }
                              }
                            } }
	public int DeviceId { get; set; }
        public int SuperGroupId { get; set; }
        public List<Setting> LstSettings { get; set; }
	
        public Group(int id, string name)
        {
            Id = id;
	    Name = name;
	    // DeviceId stays at -1 until a caller or the owning Device's Id setter assigns it.
	    DeviceId = -1;
            LstSettings = new List<Setting>();
        }

        public void DeleteSetting(int settingId)
        {
            // Only the first setting with a matching id is removed; an unknown id leaves the list
            // unchanged.
            for (int i = 0; i < LstSettings.Count; i++)
            {
                if (LstSettings[i].Id == settingId)
                {
                    LstSettings.Remove(LstSettings[i]);
                    return;
                }
            }
        }
        public Group Copy()
        {
            // The copy keeps the same Id and DeviceId, gets a suffix on its name, and receives a
            // copy of each setting made by Setting.Copy.
            var group = new Group(Id, Name + "(копия)");
            group.DeviceId = DeviceId;
            foreach (Setting setting in LstSettings)
            {
                group.LstSettings.Add(setting.Copy());
            }
            return group;
        }
        public bool AllSettingsHasValue
        {
            // A group with no settings reports true.
            get { return !LstSettings.Any(item => item.HasCurrentValue == false); }
        }

        public List<Setting> AvailableForSaveInFileSettings
        {
            get
            {
                List<Setting> lstResult = new List<Setting>();
                foreach (Setting s in LstSettings)
                {
                    // Only settings with OpenedForAll access are kept, and Uint16ArrayType,
                    // Uint8ArrayType and Uint96Type settings are excluded even then.
                    if (s.AccessLevel != SettingAccessLevel.OpenedForAll) continue;
                    if ((s.Type == SettingValueType.Uint16ArrayType) ||
                         (s.Type == SettingValueType.Uint8ArrayType) ||
                         (s.Type == SettingValueType.Uint96Type)) continue;
                    lstResult.Add(s);
                }
                return lstResult;
            }
        }
    }
}
