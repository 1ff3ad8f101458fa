using System;
using System.Numerics;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения 96-битной беззнаковой настройке.
    /// </summary>
    public class FrmSetUint96Value : FrmSetIntegerValue
    {
        public FrmSetUint96Value(Setting setting)
            : base(setting, false)
        {
            // Uint96Setting saves "###" for a file, so the box takes the number itself.
            tbxValue.Text = setting.HasCurrentValue ? ((Uint96Setting)setting).CurrentValue.ToString() : string.Empty;
        }

        protected override object Parse(string text)
        {
            BigInteger value = BigInteger.Parse(text);
            if (value < 0 || value >= BigInteger.One << 96)
                throw new OverflowException();
            return value;
        }
    }
}
