using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Message boxes and the dialog start position of the per-user profile.
    /// </summary>
    public static class WindowsFunction
    {
        /// <summary>
        /// Shows a message box owned by the window of that handle, if there is one; type holds the
        /// MessageBoxButtons and MessageBoxIcon flags together.
        /// </summary>
        public static DialogResult MessageBox(IntPtr owner, string text, string caption, int type)
        {
            MessageBoxButtons buttons = (MessageBoxButtons)(type & 0x0F);
            MessageBoxIcon icon = (MessageBoxIcon)(type & 0xF0);
            Control ownerControl = Control.FromHandle(owner);
            if (ownerControl == null)
            {
                return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
            }
            return System.Windows.Forms.MessageBox.Show(ownerControl, text, caption, buttons, icon);
        }

        /// <summary>
        /// Reads "mode x y" from FormStartPosition in the "HistClient" section of the profile and
        /// returns the mode; 1 means the dialogs open at x, y. Missing or malformed gives 0.
        /// </summary>
        public static int GetFormStartPosition(out int x, out int y)
        {
            x = 0;
            y = 0;
            StringBuilder value = new StringBuilder(50);
            NativeMethods.GetProfileString("HistClient", "FormStartPosition", "", value, (uint)value.Capacity);
            string[] tokens = value.ToString().Split(' ');
            int mode, left, top;
            if (tokens.Length != 3 ||
                !int.TryParse(tokens[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out mode) ||
                !int.TryParse(tokens[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out left) ||
                !int.TryParse(tokens[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out top))
            {
                return 0;
            }
            x = left;
            y = top;
            return mode;
        }
    }
}
