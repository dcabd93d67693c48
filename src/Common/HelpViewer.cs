using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;

namespace ElleLix.HistClient.Util.Common
{
    /// <summary>
    /// Builds help topic addresses from machine settings and opens them in the default browser.
    /// </summary>
    public class HelpViewer
    {
        private string _hostName;
        private string _portNumber;
        private string _helpFolder;

        public string HostName
        {
            get
            {
                return _hostName;
            }
            set
            {
                _hostName = value;
            }
        }

        public string PortNumber
        {
            get
            {
                return _portNumber;
            }

            set
            {
                _portNumber = value;
            }
        }

        public string HelpFolder
        {
            get
            {
                return _helpFolder;
            }

            set
            {
                _helpFolder = value;
            }
        }

        /// <summary>
        /// Method to display the help topics in browser
        /// </summary>
        /// <param name="topicId">Topic id</param>
        /// <param name="productFolderName">Product key name in the registry where the help host name and folder are looked up</param>
        /// <param name="helpFolder"> help folder name </param>
        /// <param name="hostName"> Host name default is LocalHost </param>
        /// <param name="portNumber">Port no: default is 28808 </param>
        public void ShowHelpDoc(string topicId, string productFolderName, string helpFolder, string hostName = "localhost", string portNumber = HelpViewerConstants.HVPortNumber)
        {
            // The key lives under WOW6432Node in HKLM, and the product name is appended unchanged.
            string key = @"SOFTWARE\WOW6432Node\Galleto\" + productFolderName;
            // Registry values win, and the arguments are only the fallback when the key or value
            // is missing.
            hostName = HelpViewer.GetRegistry(key, "HelpHostName", hostName);
            portNumber = HelpViewer.GetHelpPortNumber().ToString();
            helpFolder = HelpViewer.GetRegistry(key, "HelpFolder", helpFolder);
            string address = "https://" + hostName + ":" + portNumber + helpFolder + topicId + HelpViewer.GetLocaleId();
            // A URL as FileName relies on the shell opening it, which is the .NET Framework
            // default.
            Process.Start(new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Normal,
                FileName = address
            });
        }

        /// <summary>
        /// Method to get the value of the registry
        /// </summary>
        /// <param name="key">Registry key</param>
        /// <param name="subKey"> sub key for registry </param>
        /// <param name="defaultValue">default value of the registry</param>
        /// <returns>Registry value</returns>
        public static string GetRegistry(string key, string subKey, string defaultValue)
        {
            string registryValue = defaultValue;
            using (Microsoft.Win32.RegistryKey subKeyValue = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
            {
                if (subKeyValue != null)
                {
                    // GetValue yields the default when the value name is missing, and a non-string
                    // value makes the cast throw.
                    registryValue = (string)subKeyValue.GetValue(subKey, defaultValue);
                }
            }

            return registryValue;
        }

        /// <summary>
        /// Method to get the Locale id of the platform
        /// </summary>
        /// <returns>Locale string for /10/<Locale_id> </returns>
        public static string GetLocaleId()
        {
            const string localeId = "1033";
            string localeString = string.Empty;
            if (localeId == "1033")
            {
                localeString = "/10/11";
            }
            else
            {
                localeString = "/10/11";
            }

            return localeString;
        }

        /// <summary>
        /// Check if the PortAppSetting property exists in the json file
        /// </summary>
        /// <returns></returns>
        public static bool IsPropertyPortExist(dynamic settings)
        {
            try
            {

                // A missing section anywhere in the path throws and is reported as false; a missing
                // Port entry reads as null.
                return settings.HttpServer.Endpoints.Https.Port != null;
            }
            catch (Exception)
            {
                return false;
            }

        }
        
        /// <summary>
        /// Method to retrieve the help port value, from appsettings .json file
        /// </summary>
        /// <returns>
        /// Help port no , default 28808
        /// </returns>
        public static string GetHelpPortNumber()
        {
            // Assign default Port No: 28808
            string portNo = HelpViewerConstants.HVPortNumber;
            // Reading the Port_AppSetting from the json file; without the ProgramW6432 variable or
            // the settings file, the default stays.
            string programFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            string settingsFile = (programFiles == null) ? null : Path.Combine(programFiles, @"Common Files\MELNOVO\Product Help Viewer\appsettings.json");
            if (!File.Exists(settingsFile))
            {
                return portNo;
            }
            using (StreamReader r = new StreamReader(settingsFile))
            {
                string json = r.ReadToEnd();
                dynamic settings = Newtonsoft.Json.Linq.JObject.Parse(json);
                if (IsPropertyPortExist(settings))
                {
                    portNo = settings.HttpServer.Endpoints.Https.Port;
                }
            }
            return portNo; 
        }
    }
}
