/*
 * Declares native entry points for use inside this assembly: deleting a GDI object, reading a
 * profile string, and installing, chaining and removing a Windows hook, plus moving a window. The
 * class has only static internal members and a private constructor, so it is never instantiated.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;   // For DLLImport
using System.Security;      // For Security attributes
using System.Security.Permissions;  // For Permission attributes

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Used for calls to the native (gdi32 and kernel32) dlls
    /// </summary>
    public sealed class NativeMethods
    {
        [DllImport("gdi32.dll")]
        internal static extern int DeleteObject(IntPtr hObject); 

        #region ..Kernel

        /// <summary>
        /// Follows the Win32 contract: nSize is the capacity of lpReturnedString in characters, and
        /// the return value is the number of characters copied, excluding the terminating null.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint GetProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize);  
	    #endregion

        #region ..User

        /// <summary>
        /// Native code holds only a function pointer to this delegate, so the caller must keep the
        /// delegate instance referenced for as long as the hook stays installed.
        /// </summary>
        internal delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        internal static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        internal static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        #endregion


        // Private constructor, no objects of this type allowed
        private NativeMethods()
        {
        }
	}
}
