/*
 * Base for integer-like settings that adds a display format, optional range bounds, a unit and a
 * signedness flag. Subclasses report their size through BytesAmount.
 */
using System;
using System.Numerics;

namespace ConfiguratorXmlData
{
    [Serializable]
    public abstract class IntSetting : Setting
    {
        /// <summary>
        /// Stays false unless a subclass sets it; Signed only exposes it.
        /// </summary>
        protected Boolean _signed;
        public abstract int BytesAmount { get; }

        public IntSetting(int id, ushort modbusAddress, string name, string description, SettingAccessLevel accessLevel, SettingValueType valueType)
            : base(id, modbusAddress, name, description, accessLevel, valueType)
        {
            // New settings show decimal values, have no MinValue or MaxValue bound, and have an
            // empty unit.
            ValueDisplayFormat = ValueDisplayFormat.Dec;
            MaxValue = null;
            MinValue = null;
            Unit = string.Empty;
        }

        public Boolean Signed
        {
            get { return _signed; }
        }

        public ValueDisplayFormat ValueDisplayFormat { get; set; }

        public Double? MaxValue { get; set; }

        public Double? MinValue { get; set; }

        public String Unit { get; set; }
    }
}
