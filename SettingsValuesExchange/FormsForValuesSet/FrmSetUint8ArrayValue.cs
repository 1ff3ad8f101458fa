/*
 * Reuses the word array grid for byte arrays: it adds rows from its Uint8ArraySetting and parses
 * cells as bytes, so 256 is out of range and Tag gets a byte array.
 */
using System.Linq;
using ConfiguratorXmlData;

namespace SettingsValuesExchange
{
    /// <summary>
    /// Форма присвоения значения настройке-массиву байтов.
    /// </summary>
    public class FrmSetUint8ArrayValue : FrmSetUint16ArrayValue
    {
        public FrmSetUint8ArrayValue(Setting setting)
            : base(setting)
        {
            Uint8ArraySetting arraySetting = (Uint8ArraySetting)setting;
            AddRows(arraySetting.Length, arraySetting.GetCurrentValue);
        }

        protected override object Parse(string[] cells)
        {
            return cells.Select(cell => byte.Parse(cell)).ToArray();
        }
    }
}
