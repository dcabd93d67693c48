using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// WinForms, the process environment and the registry are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElleLix.HistClient.Util.Tests
{
    /// <summary>
    /// Points the Windows stand-ins of stubs/ at files of the test's own, and answers the modal
    /// dialogs that a test opens.
    /// </summary>
    internal static class StandIns
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static string NewTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "histclient-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes the per-user profile that GetProfileString reads.</summary>
        public static void SetProfile(string histClientSection)
        {
            string file = Path.Combine(NewTempFolder(), "win.ini");
            File.WriteAllText(file, "[HistClient]\n" + histClientSection + "\n");
            Environment.SetEnvironmentVariable("HISTCLIENT_PROFILE", file);
        }

        /// <summary>
        /// Runs show on this thread; while it waits, answer is called with each form that opens,
        /// again while it stays open. A form still open after ten seconds, or whose answer
        /// failed, is closed and the test fails.
        /// </summary>
        public static T Answer<T>(Func<T> show, Action<Form> answer)
        {
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                Form[] before = Application.OpenForms.Cast<Form>().ToArray();
                HashSet<Form> answering = new HashSet<Form>();
                DateTime deadline = DateTime.Now.AddSeconds(10);
                Exception failure = null;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).ToArray())
                    {
                        if (failure != null || DateTime.Now > deadline)
                        {
                            failure = failure ?? new TimeoutException("Still open: " + form.Text);
                            form.Close();
                        }
                        else if (form.Visible && answering.Add(form))
                        {
                            // Answered from the message loop, not the tick, so that a box the
                            // answer opens gets its own answer.
                            form.BeginInvoke(new MethodInvoker(delegate
                            {
                                try
                                {
                                    answer(form);
                                }
                                catch (Exception e)
                                {
                                    failure = e;
                                }
                                answering.Remove(form);
                            }));
                        }
                    }
                };
                timer.Start();
                T result = show();
                if (failure != null)
                {
                    throw new Exception("The dialog was not answered", failure);
                }
                return result;
            }
        }

        public static Button FindButton(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                Button button = control as Button;
                if (button != null && button.Text.Replace("&", "") == text)
                {
                    return button;
                }
                Button inner = FindButton(control, text);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }

        public static T Find<T>(Control parent, Func<T, bool> fits) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                T found = (control is T && fits((T)control)) ? (T)control : Find<T>(control, fits);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Starts the SQL Server HTTP stand-in on a free loopback port.</summary>
        public static Process StartSqlServer(out int port)
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ProcessStartInfo start = new ProcessStartInfo("python3", "sqlhttp_server.py " + port)
            {
                UseShellExecute = false,
                WorkingDirectory = Folder,
                RedirectStandardOutput = true
            };
            Process server = Process.Start(start);
            // The server prints one line once it listens.
            server.StandardOutput.ReadLine();
            return server;
        }
    }
}
