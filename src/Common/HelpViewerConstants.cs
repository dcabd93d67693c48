namespace ElleLix.HistClient.Util.Common
{
    /// <summary>
    /// Help viewer constants for Historian client
    /// </summary>
    public static class HelpViewerConstants
    {
        #region Constants
                
        /// <summary>
        /// Protocol used for publishing Help
        /// </summary>
        public const string urlProtocol = "https://";

        /// <summary>
        /// The help viewer port number
        /// </summary>
        public const string HVPortNumber = "28808";

        /// <summary>
        /// The program file
        /// </summary>
        public const string programFile = "ProgramW6432";

        /// <summary>
        /// The help viewer settings file
        /// </summary>
        public const string HVSettingFile = @"Common Files\MELNOVO\Product Help Viewer\appsettings.json";

        /// <summary>
        /// The help viewer historian client folder
        /// </summary>
        public const string HVHistorianClient = "/Historian Client Docs/#/home/";

        /// <summary>
        /// The help viewer registry
        /// </summary>
        public const string HVRegistry = @"SOFTWARE\WOW6432Node\Galleto\";

        /// <summary>
        /// The help viewer host name local host.
        /// </summary>
        public const string HVHostName = "localhost";

        /// <summary>
        /// The historian client registry folder name
        /// </summary>
        public const string HistorianClientRegFolderName = "ActiveFactory";

        /// <summary>
        /// The historian client registry sub key host name
        /// </summary>
        public const string subKeyHostName = "HelpHostName";

        /// <summary>
        /// The historian client registry sub key help port number
        /// </summary>
        public const string subKeyHelpPortNumber = "HelpPortNumber";

        /// <summary>
        /// The historian client registry sub key help folder
        /// </summary>
        public const string subKeyHelpFolder = "HelpFolder";

        #endregion

    }
}
