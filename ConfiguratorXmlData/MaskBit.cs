/*
 * Describes one bit of a mask setting: its position, label, whether it is active, its default
 * state and its last read state. A null CurrentValue means the bit has not been read yet.
 */
using System;

namespace ConfiguratorXmlData
{
    [Serializable]
    public class MaskBit
    {
        public int Index { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public bool DefaultValue { get; set; }

        public bool? CurrentValue { get; set; }

        public MaskBit(int index)
        {
            Index = index;
            Description = string.Empty;
            Enabled = false;
            DefaultValue = false;
            CurrentValue = null;
        }

        public MaskBit(int index, string description, bool enabled, bool defaultValue)
        {
            Index = index;
            Description = description;
            Enabled = enabled;
            DefaultValue = defaultValue;
            CurrentValue = null;
        }

        public MaskBit Copy()
        {
            // The copy keeps the index, label, Enabled flag and default but not CurrentValue. It
            // stays unread until its owner recalculates the current bits.
            MaskBit copy = new MaskBit(Index)
            {
                Description = Description,
                Enabled = Enabled,
                DefaultValue = DefaultValue
            };

            return copy;
        }
    }
}
