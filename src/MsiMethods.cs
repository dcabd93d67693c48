/*  Description:    Wrapper around the MSI API calls
*/
using System;
using System.Runtime.InteropServices;           // For DLLImport
using System.Security;                          // For Security attributes
using System.Security.Permissions;              // For Permission attributes
using System.Text;

using System.IO;

using Microsoft.Win32;


namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Wrapper around the MSI API calls.
    /// </summary>
    public class MsiMethods
    {
        public MsiMethods()
        {
        }

        #region ENUMS

        enum INSTALLSTATE : int
        {
            INSTALLSTATE_NOTUSED = -7,    // component disabled
            INSTALLSTATE_BADCONFIG = -6,  // configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,   // installation suspended or in progress
            INSTALLSTATE_SOURCEABSENT = -4, // run from source, source is unavailable
            INSTALLSTATE_MOREDATA = -3,   // return buffer overflow
            INSTALLSTATE_INVALIDARG = -2, // invalid function argument
            INSTALLSTATE_UNKNOWN = -1,    // unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,    // broken
            INSTALLSTATE_ADVERTISED = 1,  // advertised feature
            INSTALLSTATE_REMOVED = 1,    // component being removed (action state, not settable)
            INSTALLSTATE_ABSENT = 2,    // uninstalled (or action state absent but clients remain)
            INSTALLSTATE_LOCAL = 3,    // installed on local drive
            INSTALLSTATE_SOURCE = 4,    // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5     // use default, local or source
        }

		#endregion

		#region DLL Imports

		/// <summary>
		/// Called with a null buffer to get the path length, then again with a buffer sized to that
		/// length.
		/// </summary>
		[DllImport("msi.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
		static extern INSTALLSTATE MsiLocateComponent(string ComponentID,
			System.Text.StringBuilder PathBuffer, ref Int32 BytesReturned);
		#endregion

		#region Public Methods
        /// <summary>
        /// Returns the parent directory of the located component's key path, or an empty string
        /// when the component is not found or anything fails.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name="Execution")]
        public string GetComponentPath(string ComponentID)
        {
            string returnPath = String.Empty;
                INSTALLSTATE insState;
                Int32 PathLength = 0;

                try
                {
                    insState = MsiLocateComponent(ComponentID, null,
                        ref PathLength);

                    // A buffer overflow or a local installation means the path is available;
                    // query again with a buffer large enough to hold it.
                    if ((insState == INSTALLSTATE.INSTALLSTATE_MOREDATA) ||
                        (insState == INSTALLSTATE.INSTALLSTATE_LOCAL))
                    {
                        // One extra character is allowed for the terminating null that the native
                        // call writes.
                        Int32 _PathLength = PathLength + 1;
                        StringBuilder _CompPath = new StringBuilder(_PathLength);

                        insState = MsiLocateComponent(ComponentID, _CompPath, ref _PathLength);

                        string keyPath = _CompPath.ToString();

                        // Read access to the path is asserted only around the DirectoryInfo lookup
                        // and reverted in the finally block.
                        new FileIOPermission(FileIOPermissionAccess.Read, keyPath).Assert();

                        try
                        {
                            DirectoryInfo d = new DirectoryInfo(keyPath);
                            // A root path has no parent, which throws here and leaves the empty
                            // result.
                            returnPath = d.Parent.FullName;
                        }
                        finally
                        {
                            CodeAccessPermission.RevertAssert();
                        }
                    }
                }
                catch (System.Exception )
                {
                    // just ignore any exception
                }
            return returnPath;
        }
		#endregion
	}
}
