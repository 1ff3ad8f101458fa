/*
 * Contract for search over a syntax-highlighting rich text box: select found text, and keep the
 * last query and search direction.
 */
using System.Windows.Forms;

namespace SettingsValuesExchange.PlcEditor
{
	public interface IPlcSearch
	{
		void SelectText(int startIndex, int length);
		FormsForValuesSet.RichTextBoxWithSyntHighlight Component { get; set; }
		string LastSearchString { get; set; }
		bool SearchBackwards { get; set; }
	}
}
