using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using ElleLix.Diagnostics;
using ElleLix.HistClient.Util.Common;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Helpers shared by the library: install folder, encodings, embedded images, user folders and
    /// error messages.
    /// </summary>
    public static class aaUtilities
    {
        private static aaLocalizer s_localizer = aaLocalizer.GetLocalizer("ElleLix.HistClient.Util.Localization");

        /// <summary>
        /// The value InstallPath under HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Galleto\ActiveFactory,
        /// written when the client is installed. Throws when it is missing.
        /// </summary>
        public static string GetInstallFolder()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(HelpViewerConstants.HVRegistry + HelpViewerConstants.HistorianClientRegFolderName))
            {
                string folder = (key == null) ? null : key.GetValue("InstallPath") as string;
                if (string.IsNullOrEmpty(folder))
                {
                    throw new InvalidOperationException("The install folder is not registered.");
                }
                return folder;
            }
        }

        /// <summary>
        /// UTF-8 without a byte order mark, so the first bytes sent are the text itself.
        /// </summary>
        public static Encoding GetDefaultEncoding()
        {
            return new UTF8Encoding(false);
        }

        /// <summary>
        /// Cuts the embedded image strip (the PNG resource, else the BMP one) into square images of
        /// its height.
        /// </summary>
        public static ImageList GetImageList(string pngResource, string bmpResource)
        {
            Assembly assembly = typeof(aaUtilities).Assembly;
            Bitmap strip;
            using (Stream stream = assembly.GetManifestResourceStream(pngResource) ?? assembly.GetManifestResourceStream(bmpResource))
            using (Image image = Image.FromStream(stream))
            {
                strip = new Bitmap(image);
            }
            // The strip is not disposed: Mono's ImageList cuts it only when it is first drawn.
            ImageList imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(strip.Height, strip.Height);
            imageList.Images.AddStrip(strip);
            return imageList;
        }

        public static string GetUserFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        public static string GetCompanyName()
        {
            return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(typeof(aaUtilities).Assembly, typeof(AssemblyCompanyAttribute))).Company;
        }

        public static string GetProductName()
        {
            return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(typeof(aaUtilities).Assembly, typeof(AssemblyProductAttribute))).Product;
        }

        /// <summary>
        /// Shows the error in a message box over owner, which may be null, and logs it.
        /// </summary>
        public static void ShowErrorMessage(string message, IWin32Window owner)
        {
            aaSandBox.MessageBox(owner, message, s_localizer.GetString("aaNewProductName"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            Logger.LogError(message);
        }
    }
}
