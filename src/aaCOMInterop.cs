/*
 * Adds and removes the registry keys under a COM class's CLSID key in HKEY_CLASSES_ROOT: two
 * Implemented Categories subkeys named by the CATID constants and, for a control, a Control
 * subkey. ComRegister creates the class key when it is absent, while ComUnregister opens it
 * writable and returns at once when it is absent. Both build the key path through ClassKeyName, so
 * they touch the same key.
 */
using System;
using Microsoft.Win32;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// The registry entries that the COM register functions add beside regasm's own under
    /// HKEY_CLASSES_ROOT\CLSID\{guid}: the safe-for-scripting and safe-for-initialization
    /// categories (see ObjectSafety), and the Control key for an ActiveX control.
    /// </summary>
    public static class aaCOMInterop
    {
        private const string CATID_SafeForScripting = "{7DD95801-9882-11CF-9FA9-00AA006C42C4}";
        private const string CATID_SafeForInitializing = "{7DD95802-9882-11CF-9FA9-00AA006C42C4}";

        /// <summary>
        /// CreateSubKey opens a key that already exists, so registering twice still leaves one key
        /// of each name; the subkey handles are closed at once because only the keys' existence
        /// matters.
        /// </summary>
        public static void ComRegister(Type t, bool isControl)
        {
            using (RegistryKey classKey = Registry.ClassesRoot.CreateSubKey(ClassKeyName(t)))
            {
                classKey.CreateSubKey(@"Implemented Categories\" + CATID_SafeForScripting).Close();
                classKey.CreateSubKey(@"Implemented Categories\" + CATID_SafeForInitializing).Close();
                if (isControl)
                {
                    classKey.CreateSubKey("Control").Close();
                }
            }
        }

        public static void ComUnregister(Type t)
        {
            using (RegistryKey classKey = Registry.ClassesRoot.OpenSubKey(ClassKeyName(t), true))
            {
                if (classKey == null)
                {
                    return;
                }
                // Passing false means a key that was never created, such as Control for a class
                // that is not a control, raises no error; the Implemented Categories key itself is
                // left in place.
                classKey.DeleteSubKey(@"Implemented Categories\" + CATID_SafeForScripting, false);
                classKey.DeleteSubKey(@"Implemented Categories\" + CATID_SafeForInitializing, false);
                classKey.DeleteSubKey("Control", false);
            }
        }

        private static string ClassKeyName(Type t)
        {
            // Format "B" gives the GUID in braces, which is then upper-cased.
            return @"CLSID\" + t.GUID.ToString("B").ToUpperInvariant();
        }
    }
}
