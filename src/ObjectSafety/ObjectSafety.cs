using System;
using System.Runtime.InteropServices;

namespace ElleLix.HistClient.Util.ObjectSafety
{
    /// <summary>
    /// Interface used to mark objects as safe for scripting and initialization.
    /// </summary>
    [ComImport, Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig hands back the HRESULT as an int instead of throwing, so callers compare it
        /// with ObjectSafetyConstants.S_OK (0).
        /// </summary>
        [PreserveSig()]
        int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions);
        /// <summary>
        /// The mask picks which option bits change, and the enabled value gives their new state.
        /// </summary>
        [PreserveSig()]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    };

    /// <summary>
    /// Common object safety constants
    /// </summary>
    public struct ObjectSafetyConstants
    {
        /// <summary>
        /// Object is safe for untrusted callers
        /// </summary>
        public const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
        /// <summary>
        /// Object is safe for untrusted data
        /// </summary>
        public const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x2;
        /// <summary>
        /// AllGood
        /// </summary>
        public const int S_OK = 0;
    }
}
