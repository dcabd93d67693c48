namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// OPC quality values
    /// </summary>
    public enum aaOPCQuality
    {
        /// <summary>
        /// Bad quality
        /// </summary>
        Bad = 0,
        /// <summary>
        /// Uncertain quality
        /// </summary>
        Uncertain = 64,
        /// <summary>
        /// Unknown quality
        /// </summary>
        Unknown = 128,
        /// <summary>
        /// Good quality
        /// </summary>
        Good = 192
    }
}
