using System.Windows.Forms;

namespace SettingsValuesExchange.FormsForValuesSet
{
    /// <summary>
    /// The PLC code editor's text box (IPlcSearch.Component); nothing calls a member of its own.
    /// </summary>
    public class RichTextBoxWithSyntHighlight : RichTextBox
    {
    }
}
