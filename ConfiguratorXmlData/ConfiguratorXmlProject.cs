/*
 * Holds a project's name, description and type along with its device list. The list starts empty
 * and is filled by callers after construction.
 */
using System.Collections.Generic;

namespace ConfiguratorXmlData
{
    public class ConfiguratorXmlProject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<Device> LstDevices { get; set; }
        public ProjectType Type { get; set; }

	public ConfiguratorXmlProject(string name, string description, ProjectType type)
        {
            Name = name;
            Description = description;
	    LstDevices = new List<Device>();
            Type = type;
        }
}

    
}
