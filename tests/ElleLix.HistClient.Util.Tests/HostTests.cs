/*
 * Tests the host-facing helpers: the help browser launch, global functions, COM registration,
 * forced finalization, mail sending, installed-component lookup and DTD-safe XML loading. They
 * work by changing process-wide state (environment variables, the current directory, and registry
 * keys under LocalMachine and ClassesRoot) and by reading back files that outside programs write.
 * Dispose undoes the directory, the four variables and the two LocalMachine trees after each test.
 * Because that state is shared, they rely on the assembly-wide setting that runs tests one at a
 * time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using ElleLix.HistClient.Util.Common;
using Microsoft.Win32;
using Xunit;

namespace ElleLix.HistClient.Util.Tests
{
    public class HostTests : IDisposable
    {
        /// <summary>
        /// Captured when the instance is built; xUnit builds one instance per test, so each test
        /// gets back the directory it started in.
        /// </summary>
        private readonly string m_currentDirectory = Environment.CurrentDirectory;

        public void Dispose()
        {
            Environment.CurrentDirectory = m_currentDirectory;
            // Every variable any test here sets; assigning null removes the variable rather than
            // leaving it empty.
            foreach (string name in new[] { "HISTCLIENT_MSI_COMPONENTS", "HISTCLIENT_MAPI_OUTBOX", "HISTCLIENT_BROWSER_LOG", "ProgramW6432" })
            {
                Environment.SetEnvironmentVariable(name, null);
            }
            // Passing false makes a missing key a no-op, so Dispose works after tests that never
            // created these keys.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\DataAccess", false);
            // Also removes the key the global-functions test creates, since that key is HVRegistry
            // plus a folder name.
            Registry.LocalMachine.DeleteSubKeyTree(HelpViewerConstants.HVRegistry, false);
        }

        /// <summary>
        /// Three cases: the port comes from HttpServer.Endpoints.Https.Port; an HttpServer section
        /// without endpoints gives 28808; no settings file at all also gives 28808.
        /// </summary>
        [Theory]
        [InlineData("{\"HttpServer\":{\"Endpoints\":{\"Https\":{\"Port\":4443}}}}", "4443")]
        [InlineData("{\"HttpServer\":{}}", "28808")]
        [InlineData(null, "28808")]
        public void OpensTheHelpTopicInTheBrowser(string settings, string port)
        {
            // Without the ProgramW6432 variable, or (null) without the settings file, the default port is used.
            Assert.Equal("28808", HelpViewer.GetHelpPortNumber());
            // This folder becomes the programs folder that the settings file is looked up in.
            string programs = StandIns.NewTempFolder();
            if (settings != null)
            {
                File.WriteAllText(Path.Combine(programs, HelpViewerConstants.HVSettingFile), settings);
            }
            // Set only after the default-port check above, which therefore runs with the variable
            // unset.
            Environment.SetEnvironmentVariable(HelpViewerConstants.programFile, programs);
            // ShowHelpDoc finds this key by the product name it is given, and reads the help host
            // name and help folder from it.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(HelpViewerConstants.HVRegistry + "TestProduct"))
            {
                key.SetValue(HelpViewerConstants.subKeyHostName, "helphost");
                key.SetValue(HelpViewerConstants.subKeyHelpFolder, HelpViewerConstants.HVHistorianClient);
            }
            string address = "https://helphost:" + port + "/Historian Client Docs/#/home/trend/10/11";
            // Mono opens an address by running ./<address>: the browser stand-in goes there.
            Environment.CurrentDirectory = StandIns.NewTempFolder();
            // The address holds slashes, so it acts as a nested relative path; its directories are
            // made under the new current directory so the program can be copied to the full
            // address.
            Directory.CreateDirectory(Path.GetDirectoryName(address));
            // Copies the browser program from the test output folder; running the address then
            // runs this program.
            File.Copy(Path.Combine(StandIns.Folder, "browser"), address);
            // The copy has to be executable, and the wait makes sure the mode is set before
            // ShowHelpDoc runs it.
            Process.Start("chmod", "+x \"" + Path.GetFullPath(address) + "\"").WaitForExit();
            string log = Path.Combine(Environment.CurrentDirectory, "browser.log");
            // The browser program writes the address it was run as to this file.
            Environment.SetEnvironmentVariable("HISTCLIENT_BROWSER_LOG", log);

            new HelpViewer().ShowHelpDoc("trend", "TestProduct", "/unused/", "localhost");

            // The browser runs in its own process, so this polls up to 50 times 100 ms, about five
            // seconds, and stops as soon as the log appears.
            for (int i = 0; i < 50 && !File.Exists(log); i++)
            {
                Thread.Sleep(100);
            }
            // Trim drops the trailing line break the program writes.
            Assert.Equal(address, File.ReadAllText(log).Trim());
        }

        [Fact]
        public void GlobalFunctionsAnswerFromTheBuildAndTheRegistry()
        {
            IHistClientGlobalFunctions functions = new aaHistClientGlobalFunctions();

            // Before any registry key exists: the version, an empty dictionary path, the machine
            // name, MDAC not ok and no install path.
            Assert.Equal("10.0.0", functions.GetAFVersion());
            Assert.Equal("", functions.GetDictionaryPath());
            Assert.Equal(Environment.MachineName, functions.GetWorkstationName());
            Assert.False(functions.MDACOk());
            Assert.Equal("", functions.GetInstallPath());

            // A DataAccess Version value is enough to turn MDACOk true.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\DataAccess"))
            {
                key.SetValue("Version", "6.0");
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(HelpViewerConstants.HVRegistry + HelpViewerConstants.HistorianClientRegFolderName))
            {
                key.SetValue("InstallPath", "/opt/historian");
            }
            Assert.True(functions.MDACOk());
            Assert.Equal("/opt/historian", functions.GetInstallPath());
        }

        [Fact]
        public void ComRegistrationAddsAndRemovesTheSafetyCategories()
        {
            Type type = typeof(aaHistClientGlobalFunctions);
            string categories = @"CLSID\{0B53FCE6-2A7D-11D3-BD42-00105AA45025}\Implemented Categories";
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;

            // The registration methods are non-public statics that take the registered type, so
            // they are called through reflection with that type as the sole argument.
            type.GetMethod("ComRegister", flags).Invoke(null, new object[] { type });
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(categories))
            {
                // Exactly these two category keys, upper-cased so that letter case in the stored
                // names does not matter.
                Assert.Equal(new[] { "{7DD95801-9882-11CF-9FA9-00AA006C42C4}", "{7DD95802-9882-11CF-9FA9-00AA006C42C4}" },
                             Array.ConvertAll(key.GetSubKeyNames(), name => name.ToUpperInvariant()));
            }
            Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\{0B53FCE6-2A7D-11D3-BD42-00105AA45025}\Control"));

            // Unregistering removes the category keys but leaves the Implemented Categories key
            // itself, which is why it can still be opened and is empty.
            type.GetMethod("ComUnregister", flags).Invoke(null, new object[] { type });
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(categories))
            {
                Assert.Empty(key.GetSubKeyNames());
            }
        }

        private class Finalizable
        {
            public static bool Finalized;
            /// <summary>
            /// Sets the flag from the finalizer thread; the test reads it after the collection.
            /// </summary>
            ~Finalizable() { Finalized = true; }
        }

        /// <summary>
        /// NoInlining keeps the object in its own stack frame, so nothing in the test method keeps
        /// it reachable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Abandon()
        {
            new Finalizable();
        }

        [Fact]
        public void CollectsAndRunsTheFinalizers()
        {
            // Reset because the static may still hold true from an earlier run in the same
            // process.
            Finalizable.Finalized = false;
            Abandon();
            IManagedMemoryMgr memory = new ManagedMemory();

            // Must both collect and wait for pending finalizers; otherwise the flag could still be
            // false at the assert.
            memory.CollectAndWaitForFinalize();

            Assert.True(Finalizable.Finalized);
        }

        [Fact]
        public void SendsDocumentsThroughTheMailClient()
        {
            string outbox = StandIns.NewTempFolder();
            Environment.SetEnvironmentVariable("HISTCLIENT_MAPI_OUTBOX", outbox);
            // Availability follows the current directory: true in the test output folder, false in
            // the empty outbox below.
            Environment.CurrentDirectory = StandIns.Folder;

            Assert.True(aaMinimalMAPI.MAPIAvailable);
            // Names and paths are parallel semicolon-separated lists; one message file is written
            // with a path, tab, name line for each document.
            Assert.True(aaMinimalMAPI.SendDocuments("a.csv;b.png", "/data/a.csv;/data/b.png"));

            string[] messages = Directory.GetFiles(outbox);
            Assert.Single(messages);
            Assert.Equal(new[] { "/data/a.csv\ta.csv", "/data/b.png\tb.png" }, File.ReadAllLines(messages[0]));

            Environment.CurrentDirectory = outbox;
            Assert.False(aaMinimalMAPI.MAPIAvailable);
            Environment.SetEnvironmentVariable("HISTCLIENT_MAPI_OUTBOX", null);
            // With neither the program in the current directory nor an outbox, sending fails and
            // returns false.
            Assert.False(aaMinimalMAPI.SendDocuments("a.csv", "/data/a.csv"));
        }

        [Fact]
        public void LocatesInstalledComponents()
        {
            string table = Path.Combine(StandIns.NewTempFolder(), "components.txt");
            // The table maps a component GUID to a file; GetComponentPath returns the directory of
            // that file.
            File.WriteAllText(table, "{11111111-2222-3333-4444-555555555555}=/opt/historian/bin/client.dll\n");
            Environment.SetEnvironmentVariable("HISTCLIENT_MSI_COMPONENTS", table);
            MsiMethods msi = new MsiMethods();

            Assert.Equal("/opt/historian/bin", msi.GetComponentPath("{11111111-2222-3333-4444-555555555555}"));
            // An unknown GUID gives an empty string rather than null or an exception.
            Assert.Equal("", msi.GetComponentPath("{99999999-2222-3333-4444-555555555555}"));
        }

        [Fact]
        public void SecureXmlDocumentExpandsNoDtdEntity()
        {
            SecureXmlDocument document = new SecureXmlDocument();

            // A DTD that only declares an entity still loads; the text is read normally.
            document.LoadXml("<!DOCTYPE r [<!ENTITY e \"expanded\">]><r>text</r>");
            Assert.Equal("text", document.DocumentElement.InnerText);
            // Using an internal entity makes the load fail with XmlException.
            Assert.Throws<XmlException>(() => document.LoadXml("<!DOCTYPE r [<!ENTITY e \"expanded\">]><r>&e;</r>"));

            string file = Path.Combine(StandIns.NewTempFolder(), "doc.xml");
            // An external entity pointing at the document's own file is refused in the same way.
            File.WriteAllText(file, "<!DOCTYPE r [<!ENTITY e SYSTEM \"" + file + "\">]><r>&e;</r>");
            Assert.Throws<XmlException>(() => document.Load(file));
        }
    }
}
