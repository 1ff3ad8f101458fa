/*
 * Pairs a setting id with a value kept as text, plus the setting's description and path. It is
 * plain data with no checks or behaviour.
 */
namespace ConfiguratorXmlData
{
    public class SavedSettingValue
    {
        public SavedSettingValue(int settingId, string value, string description, string path)
        {
            SettingId = settingId;
            StringValue = value;
            SettingDescription = description;
            SettingPath = path;
        }
        public int SettingId { get; set; }
        public string StringValue { get; set; }
        public string SettingDescription { get; set; }
        public string SettingPath { get; set; }
    }
}
