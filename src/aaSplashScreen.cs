using System.Linq;
using System.Windows.Forms;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// The splash screen form. A message box closes it first, so the box is not hidden behind it.
    /// </summary>
    public class aaSplashScreen : Form
    {
        /// <summary>
        /// Closes every splash screen that is showing, on the thread that owns it.
        /// </summary>
        public static void CloseForm()
        {
            foreach (aaSplashScreen splash in Application.OpenForms.OfType<aaSplashScreen>().ToArray())
            {
                if (splash.InvokeRequired)
                {
                    splash.Invoke(new MethodInvoker(splash.Close));
                }
                else
                {
                    splash.Close();
                }
            }
        }
    }
}
