using System.Runtime.InteropServices;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Line dash styles
    /// </summary>
    [ComVisible(true)]
    public enum aaDashStyle
    {
        /// <summary>
        /// Solid line
        /// </summary>
        Solid = 0,
        /// <summary>
        /// Dashed line
        /// </summary>
        Dash = 1,
        /// <summary>
        /// Dotted line
        /// </summary>
        Dot = 2,
        /// <summary>
        /// Dash-dot line
        /// </summary>
        DashDot = 3,
        /// <summary>
        /// Dash-dot-dot line
        /// </summary>
        DashDotDot = 4
    }
}
