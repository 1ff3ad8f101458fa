using ConfiguratorXmlData;
using SettingsValuesExchange.FormsForValuesSet;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения 8-битной маске: FrmSetValueAsBits, по строке на бит.
    /// </summary>
    public class FrmSetBit8MaskValue : FrmSetValueAsBits
    {
        public FrmSetBit8MaskValue(Setting setting)
            : base(setting)
        {
        }
    }
}
