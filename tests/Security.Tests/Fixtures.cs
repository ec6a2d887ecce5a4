using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using zenriRix.CombAPI.Helpers;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// The web service stand-in on 127.0.0.1, over a fresh copy of the sample data; points
    /// LibData.ServerURL at it.
    /// </summary>
    public sealed class WebServiceFixture : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the folder exists by the time
        /// File.Copy writes into it.
        /// </summary>
        public readonly string DataFile = Path.Combine(Scratch.NewFolder(), "data.json");
        private readonly WebService.Server server;
        public readonly string Url;

        public WebServiceFixture()
        {
            File.Copy(Path.Combine(Scratch.RepoRoot, "stubs", "WebService", "sample-data.json"), DataFile);
            int port = Scratch.FreePort();
            server = new WebService.Server(port, DataFile);
            server.Start();
            Url = "http://127.0.0.1:" + port;
            // Set here as well as in ApiTests, because BiometricsTests never sets it and relies on
            // this value.
            LibData.ServerURL = Url;
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    /// <summary>
    /// A server on 127.0.0.1 that answers every request with one fixed body and keeps the
    /// request bodies it got.
    /// </summary>
    public sealed class RecordingServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly System.Collections.Generic.List<string> Bodies = new System.Collections.Generic.List<string>();
        public readonly string Url;

        public RecordingServer(string answer)
        {
            Url = "http://127.0.0.1:" + Scratch.FreePort();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // Serves requests one at a time on a background thread; Close makes GetContext throw,
            // and the empty catch then ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        // Bodies is locked because the test thread may read the list while this
                        // thread adds to it.
                        using (var reader = new StreamReader(context.Request.InputStream))
                            lock (Bodies) Bodies.Add(reader.ReadToEnd());
                        // No status code is set, so every reply goes out as 200 whatever the path
                        // or method.
                        var data = Encoding.UTF8.GetBytes(answer);
                        context.Response.OutputStream.Write(data, 0, data.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public static class Scratch
    {
        /// <summary>
        /// Static field initializers run before the static constructor's body, so the repository
        /// root is found before XDG_CONFIG_HOME is changed.
        /// </summary>
        public static readonly string RepoRoot = FindRepoRoot();

        static Scratch()
        {
            // The program's local store (salts) and the key store of its encryption go here,
            // not into the user's own folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
        }

        private static string FindRepoRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Security.slnx"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public static string NewFolder()
        {
            // The GUID in "N" form is 32 hex digits, which keeps names unique between tests; the
            // folders are never deleted.
            var dir = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            // Binding to port 0 makes the system pick an unused port, which is read back and
            // released for the caller to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static string SamplePrint(string name)
        {
            return Path.Combine(RepoRoot, "stubs", "SecuGen", "samples", name);
        }
    }

    /// <summary>
    /// Runs the window messages of this thread until the condition holds; closes each modal
    /// dialog that opens meanwhile and keeps its heading (or a message box's caption).
    /// </summary>
    public static class Ui
    {
        public static readonly System.Collections.Generic.List<string> Dialogs = new System.Collections.Generic.List<string>();
        private static System.Windows.Forms.Timer closer;

        public static void AnswerDialogs(DialogResult answer = DialogResult.OK)
        {
            Dialogs.Clear();
            if (closer != null) closer.Dispose();
            // This WinForms timer ticks only while this thread pumps messages, for example inside
            // Until or the modal loop of ShowDialog.
            closer = new System.Windows.Forms.Timer() { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                // Taken as a list first, because setting DialogResult closes the form and so
                // changes OpenForms during the loop.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    // Searches child controls at any depth for a label named lblHeading; forms
                    // without one are recorded by their title text.
                    var heading = form.Controls.Find("lblHeading", true).FirstOrDefault();
                    Dialogs.Add(heading != null ? heading.Text : form.Text);
                    // Setting DialogResult on a modal form closes it and makes ShowDialog return
                    // this answer.
                    form.DialogResult = answer;
                }
            };
            closer.Start();
        }

        public static void Until(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // Checks the deadline before each round of DoEvents and a 20 ms sleep, so a
                // condition that never holds fails with "timed out".
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Clicks a control as a mouse click would, whether or not it is on screen.
        /// </summary>
        public static void Click(Control control)
        {
            // OnClick is protected, so it is called by reflection; this raises the Click handlers
            // without mouse input, even for a control that is not visible.
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static T Field<T>(object owner, string name)
        {
            // Only instance fields that are not public are searched; an unknown name gives null
            // from GetField, so GetValue then throws.
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
