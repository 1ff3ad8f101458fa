/*
 * Shows an image from a given picture box in an 800x600 window that scales it to fit with its
 * aspect ratio kept, and closes the window when the image is clicked.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ConfiguratorLpg
{
    /// <summary>
    /// Окно для "полноэкранного" просмотра фотографии. Закрывается щелчком по фотографии
    /// </summary>
    public class FrmPicture : Form
    {
        public FrmPicture(PictureBox pictureBox)
        {
            var pbxPicture = new PictureBox { Image = pictureBox.Image, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Fill };
            pbxPicture.Click += (sender, e) => Close();

            Text = "Просмотр фотографии";
            ClientSize = new Size(800, 600);
            // Only the close button stays in the title bar, and the window gets no taskbar entry.
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(pbxPicture);
        }
    }
}
