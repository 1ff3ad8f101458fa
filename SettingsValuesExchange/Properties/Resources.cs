using System.Drawing;

namespace SettingsValuesExchange.Properties
{
    /// <summary>
    /// The dialogs' button images. The art is missing, so each is a blank 16x16 placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap ClearRealValue { get { return new Bitmap(16, 16); } }

        internal static Bitmap Ok { get { return new Bitmap(16, 16); } }

        internal static Bitmap cancel { get { return new Bitmap(16, 16); } }
    }
}
