using System;
using System.Runtime.InteropServices;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Interface used by the Historian trend client to gain access to Global functions.
    /// </summary>
    [Guid("672460C3-28C3-44c6-8B2C-6E9A9ABAC118")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IHistClientGlobalFunctions
    {
        /// <summary>
        /// Returns the version number of the Historian installation.
        /// </summary>
        /// <returns></returns>
        string GetAFVersion();

        /// <summary>
        /// Returns the full path to the Historian dictionary files.
        /// </summary>
        /// <returns></returns>
        string GetDictionaryPath();

        /// <summary>
        /// Returns the installation path to the Historian installation.
        /// </summary>
        /// <returns></returns>
        string GetInstallPath();

        /// <summary>
        /// Returns true if MDAC is installed and working properly.
        /// </summary>
        /// <returns></returns>
        bool MDACOk();

        /// <summary>
        /// Returns the Workstation name.
        /// </summary>
        /// <returns></returns>
        string GetWorkstationName();
    }
}
