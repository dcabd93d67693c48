namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Constants
    /// </summary> 
    public static class  Constants
    {
        #region HistorianClientProduct

        /// <summary>
        /// Historian Product
        /// </summary>
        public const string HistorianClientProduct = "historian"; // Constant value to identify the historian help page.

        #endregion

        #region HistorianIClient

        /// <summary>
        /// Identifies the I-Client Local anchor
        /// </summary>
        public const string HistorianIClient = "i-client";// Constant value to identify the IClient help page.

        #endregion

        #region HistorianIClientDesktop

        /// <summary>
        /// Identifies the I-Client Desktop anchor
        /// </summary>
        public const string HistorianIClientDesktop = "i-clientrds";// Constant value to identify the IClient help page.

        #endregion
    
        #region HistorianIClientAny

        /// <summary>
        /// Identifies the I-Client Any anchor
        /// </summary>
        public const string HistorianIClientAny = "i-clientany";// Constant value to identify the IClient help page.

        #endregion
    
    }
}
