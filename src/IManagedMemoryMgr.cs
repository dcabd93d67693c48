using System;
using System.Runtime.InteropServices;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Memory management
    /// </summary>
    [Guid("3e4b11e4-b38a-11da-8473-0007e978b186"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IManagedMemoryMgr
    {
        /// <summary>
        /// Collects this instance.
        /// </summary>
        void CollectAll();

        /// <summary>
        /// Collects and waits for finalize.
        /// </summary>
        void CollectAndWaitForFinalize();
    }
}
