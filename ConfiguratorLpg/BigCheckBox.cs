using System.Windows.Forms;

namespace ConfiguratorLpg
{
    /// <summary>
    /// Флажок настроек устройства
    /// </summary>
    public class BigCheckBox : CheckBox
    {
    }
}
