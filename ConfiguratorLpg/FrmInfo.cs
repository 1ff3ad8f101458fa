/*
 * Shows a fixed-size help dialog built entirely in code: a large label holding the given message
 * and an OK button beneath it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConfiguratorLpg
{
    /// <summary>
    /// Окно с текстом-подсказкой и кнопкой "ОК"
    /// </summary>
    public class FrmInfo : Form
    {
        public FrmInfo(string infoMessage)
        {
            var labInfo = new Label { Text = infoMessage, Location = new Point(12, 12), Size = new Size(476, 200) };
            // Setting DialogResult lets the button close the form when it is shown with
            // ShowDialog, and AcceptButton lets Enter do the same.
            var btnOk = new Button { Text = "ОК", DialogResult = DialogResult.OK, Location = new Point(413, 220), Size = new Size(75, 28) };

            Text = "Справка";
            ClientSize = new Size(500, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOk;
            Controls.Add(labInfo);
            Controls.Add(btnOk);
        }
    }
}
