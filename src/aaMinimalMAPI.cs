/*
 * Sends files through the system's Simple MAPI dialog by calling MAPISendDocuments in MAPI32.DLL
 * through a permission-demanding wrapper. MAPIAvailable lets callers check whether the DLL file
 * exists first. SendDocuments turns the two semicolon-delimited lists into zero-terminated char
 * arrays. It maps the native return code to a bool.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;    // DllImport
using System.Security.Permissions;
using System.IO;

namespace ElleLix.HistClient.Util
{
   public class aaMinimalMAPI
   {
      [SuppressUnmanagedCodeSecurity]
      [DllImport("MAPI32.DLL")]
      private static extern UInt32 MAPISendDocuments(
          IntPtr ulUIParam,
          [In]
        char[] lpszDelimChar,
          [In]
        char[] lpszFullPaths,
          [In]
        char[] lpszFileNames,
          UInt32 ulReserved
          );

      [PermissionSet(SecurityAction.Demand, Name = "Execution")]
      static private UInt32 WrapperMAPISendDocuments(IntPtr ulUIParam,
         char[] lpszDelimChar, char[] lpszFullPaths, char[] lpszFileNames, UInt32 ulReserved)
      {
         return MAPISendDocuments(ulUIParam, lpszDelimChar, lpszFullPaths, lpszFileNames, ulReserved);
      }

      /// <summary>
      /// SendDocuments counts all three of these codes as success, so a user cancel or a failed
      /// login still returns true.
      /// </summary>
      private const UInt32 SUCCESS_SUCCESS = 0;
      private const UInt32 MAPI_E_USER_ABORT = 1;
      private const UInt32 MAPI_E_LOGIN_FAILURE = 3;

      public static string Delimiter
      {
         get
         {
            return ";";
         }
      }

      /// <summary>
      /// Read access is asserted only for the absolute path of MAPI32.DLL in the system directory,
      /// and only around the File.Exists call; the finally block reverts the assert even if the
      /// check throws.
      /// </summary>
      public static bool MAPIAvailable
      {
         [PermissionSet(SecurityAction.Demand, Name = "Execution")]
         get
         {
            string mapi = Path.GetFullPath(Path.Combine(Environment.SystemDirectory, "MAPI32.DLL"));
            FileIOPermission filePermission = new FileIOPermission(FileIOPermissionAccess.Read, mapi);
            filePermission.Assert();
            try
            {
               return File.Exists(mapi);
            }
            finally
            {
               System.Security.CodeAccessPermission.RevertAssert();
            }
         }
      }

      /// <summary>
      /// fileNames and filePaths are lists separated by Delimiter. Any exception, such as one from
      /// null input, is swallowed and gives false.
      /// </summary>
      public static bool SendDocuments(string fileNames, string filePaths)
      {
         try
         {
            char[] delimChar = ToZeroDelimitedCharArray(Delimiter);
            char[] fullPaths = ToZeroDelimitedCharArray(filePaths);
            char[] names = ToZeroDelimitedCharArray(fileNames);
            // No parent window handle is passed, and the reserved argument is 0.
            UInt32 rv = WrapperMAPISendDocuments(IntPtr.Zero, delimChar, fullPaths, names, 0);
            return (rv == SUCCESS_SUCCESS || rv == MAPI_E_USER_ABORT || rv == MAPI_E_LOGIN_FAILURE);
         }
         catch
         {
         }
         return false;
      }

      // MAPI requires each string to be terminated by a zero character,
      // so this helper appends one
      private static char[] ToZeroDelimitedCharArray(string s)
      {
         // The extra last slot keeps the default '\0'; for "a;b" the array is 'a', ';', 'b', '\0'.
         char[] ret = new char[s.Length + 1];
         s.CopyTo(0, ret, 0, s.Length);
         return ret;
      }
   }
}
