using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ElleLix;
using ElleLix.Diagnostics;
using Microsoft.Win32;

namespace ElleLix.HistClient.Util
{
	///<summary>
	///	This class implements all methods in the IGlobalFunctions interface.
	///	This class is provided as a public service to all products.
	///	Whenever possible, products should use those functions instead of creating 
	///	their own.
	///</summary>
	[ 
	ProgId("ElleLix.HistClient.Util.aaHistClientGlobalFunctions"),
	ClassInterface(ClassInterfaceType.None),
	Guid("0B53FCE6-2A7D-11D3-BD42-00105AA45025"),
	ComVisible(true)
	]
	public class aaHistClientGlobalFunctions : IHistClientGlobalFunctions
	{
		// Default constructor
		[PermissionSet(SecurityAction.Demand, Name="Execution")]
		public aaHistClientGlobalFunctions()
		{
		}

		#region COM Registration methods

		/// <summary>
		/// Called by regasm when the assembly is registered for COM; registration itself is handed
		/// to aaCOMInterop.
		/// </summary>
		[ComRegisterFunction()]
		static void ComRegister(Type t)
		{
			aaCOMInterop.ComRegister(t, false);
		}

		/// <summary>
		/// Called when the assembly is unregistered for COM; it mirrors ComRegister.
		/// </summary>
		[ComUnregisterFunction()]
		static void ComUnregister(Type t)
		{
			aaCOMInterop.ComUnregister(t);
		}

		#endregion // COM Registration methods

		///<summary>
		///	Return the product version of the executing assembly.
		///</summary>
		[PermissionSet(SecurityAction.Demand, Name="Execution")]
		public string GetAFVersion()
		{
			// Reads the file version resource of this assembly's file on disk, not the assembly
			// version, so callers see the ProductVersion string.
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			return versionInfo.ProductVersion;
		}

		///<summary>
		/// This method is obsolete from 3.0 and always returns an empty string.
		///</summary>
		[PermissionSet(SecurityAction.Demand, Name="Execution")]
		public string GetDictionaryPath()
		{
			return "";
		}

		///<summary>
		///	Return the installed path of the product.
		///</summary>
		[PermissionSet(SecurityAction.Demand, Name="Execution")]
		public string GetInstallPath()
		{
			// Any failure is logged and reported to COM callers as an empty string rather than an
			// exception.
			try
			{
				return aaUtilities.GetInstallFolder();
			}
			catch (Exception ex)
			{
				Logger.LogError("GetInstallPath():" + ex.ToString());
			}
			
			return "";
		}

		///<summary>
		///	Determines is the MDAC components are properly installed.
		///</summary>
		[PermissionSet(SecurityAction.Demand, Name="Execution")]
		public bool MDACOk()
		{
			string dataAccessPath = @"Software\Microsoft\DataAccess";
			// The permission path is built from the HKEY_LOCAL_MACHINE root name plus the subkey,
			// so the assert covers only reading that branch.
			string localMachineRegKey = Path.Combine(Registry.LocalMachine.Name, dataAccessPath);
			RegistryPermission permission = new RegistryPermission(RegistryPermissionAccess.Read, localMachineRegKey);
			// The assert lets callers with less trust read the key; it must be undone in the
			// finally block on every path.
			permission.Assert();

			try
			{
				// If the key is absent, OpenSubKey yields null, the next line throws, and the
				// method ends in the catch block and returns false.
				using (RegistryKey hkMDAC = Registry.LocalMachine.OpenSubKey(dataAccessPath) )
				{
					// The value is read only to prove it can be read; it is not used.
					string version = (string)hkMDAC.GetValue("Version");
				}
				return true;
			}
			catch(Exception ex)
			{
				ElleLix.Diagnostics.Logger.LogError("MDACOk: " + ex.ToString());
			}
			finally
			{
				CodeAccessPermission.RevertAssert();
			}
			return false;
		}
		#region IGlobalFuntions Members

		[PermissionSet(SecurityAction.Demand, Name="Execution")]
		public string GetWorkstationName()
		{
			return Environment.MachineName;
		}

		#endregion
	}
}
