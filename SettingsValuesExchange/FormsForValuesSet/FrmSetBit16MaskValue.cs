using ConfiguratorXmlData;
using SettingsValuesExchange.FormsForValuesSet;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения 16-битной маске: FrmSetValueAsBits, по строке на бит.
    /// </summary>
    public class FrmSetBit16MaskValue : FrmSetValueAsBits
    {
        public FrmSetBit16MaskValue(Setting setting)
            : base(setting)
        {
        }
    }
}
