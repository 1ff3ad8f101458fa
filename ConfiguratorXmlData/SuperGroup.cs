/*
 * Groups a list of Group objects under one named container and keeps each child's SuperGroupId in
 * step with the container's Id. Setting Id rewrites the id on every group currently in the list,
 * and Copy relies on this after it fills the new list. The aggregate properties fold over the
 * groups in list order.
 */
using System.Collections.Generic;
using System.Linq;
using ConfiguratorXmlData.SettingTypes;

namespace ConfiguratorXmlData
{
    public class SuperGroup
    {
        private int _id;

        public string Name { get; set; }

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The constructor assigns Id before LstGroups exists, so the list is still null on
                // that first call.
                if (LstGroups != null)
                {
                    foreach (var grp in LstGroups)
                    {
                        grp.SuperGroupId = _id;
                    }
                }
            }
        }

        public int DeviceId { get; set; }

        public List<Group> LstGroups { get; set; }

        public SuperGroup(int id, string name)
        {
            Id = id;
            Name = name;
            DeviceId = -1;
            LstGroups = new List<Group>();
        }

        public void DeleteGroup(int groupId)
        {
            for (int i = 0; i < LstGroups.Count; i++)
            {
                if (LstGroups[i].Id == groupId)
                {
                    // Only the first group with a matching id is removed. An unknown id changes
                    // nothing.
                    LstGroups.Remove(LstGroups[i]);
                    return;
                }
            }
        }

        public SuperGroup Copy()
        {
            var result = new SuperGroup(Id, Name + "(копия)") { DeviceId = DeviceId };
            foreach (var group in LstGroups)
            {
                result.LstGroups.Add(group.Copy());
            }
            // Setting Id again after the copies are added stamps SuperGroupId on each copied
            // group. The constructor's assignment ran while the list was still null.
            result.Id = Id;
            return result;
        }

        public bool AllSettingsHasValue
        {
            // An empty group list yields true.
            get { return !LstGroups.Any(item => !item.AllSettingsHasValue); }
        }

        public List<Setting> AvailableForSaveInFileSettings
        {
            get
            {
                var result = new List<Setting>();
                foreach (var group in LstGroups)
                {
                    result.AddRange(group.AvailableForSaveInFileSettings);
                }
                return result;
            }
        }
    }
}
