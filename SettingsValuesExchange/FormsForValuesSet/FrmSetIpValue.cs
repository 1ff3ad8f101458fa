using System;
using System.Collections.Generic;
using System.Linq;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения IP-адреса.
    /// </summary>
    public class FrmSetIpValue : FrmSetIntegerValue
    {
        public FrmSetIpValue(Setting setting)
            : this(new List<Setting> { setting })
        {
        }

        public FrmSetIpValue(List<Setting> lstSetting)
            : base(lstSetting)
        {
            // Dotted, as IpAddressSetting shows its value.
            tbxValue.Text = Setting.HasCurrentValue ? Setting.StringCurrentValue : string.Empty;
        }

        /// <summary>
        /// Four octets, the first the most significant: "192.168.0.1" gives 0xC0A80001.
        /// </summary>
        protected override object Parse(string text)
        {
            string[] octets = text.Split('.');
            if (octets.Length != 4)
                throw new FormatException();
            return octets.Aggregate(0u, (value, octet) => (value << 8) | byte.Parse(octet));
        }
    }
}
