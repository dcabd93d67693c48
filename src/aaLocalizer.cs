using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Reads the localized strings and objects of one resource base name in this assembly.
    /// </summary>
    public class aaLocalizer
    {
        private static readonly Dictionary<string, aaLocalizer> s_localizers = new Dictionary<string, aaLocalizer>();
        private readonly ResourceManager m_resourceManager;

        private aaLocalizer(string baseName)
        {
            m_resourceManager = new ResourceManager(baseName, typeof(aaLocalizer).Assembly);
        }

        /// <summary>
        /// Returns the one localizer of the resource base name, for example
        /// "ElleLix.HistClient.Util.Localization".
        /// </summary>
        public static aaLocalizer GetLocalizer(string baseName)
        {
            lock (s_localizers)
            {
                aaLocalizer localizer;
                if (!s_localizers.TryGetValue(baseName, out localizer))
                {
                    localizer = new aaLocalizer(baseName);
                    s_localizers.Add(baseName, localizer);
                }
                return localizer;
            }
        }

        public ResourceManager ResourceManager
        {
            get { return m_resourceManager; }
        }

        public string GetString(string name)
        {
            return m_resourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Fills the placeholders of the resource string, {0} onwards, with the arguments.
        /// </summary>
        public string Format(string name, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetString(name), args);
        }
    }
}
