using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelteVio.Tests
{
    /// <summary>
    /// Points %APPDATA% (XDG_CONFIG_HOME under Mono) and HOME at a temporary folder before the
    /// program reads them, and builds MainForm as Program.Main does once the licence check passed.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "teltevio-tests-" + Process.GetCurrentProcess().Id);

        static TestEnv()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("HOME", Root);
            Directory.CreateDirectory(Path.Combine(Root, "TelteVio", "Coord_Systems"));
        }

        public static string AppData => Path.Combine(Root, "TelteVio");

        /// <summary>
        /// A shown MainForm, its Load run. The handlers' awaits resume on the UI thread as under
        /// Application.Run (xunit's own context would run them on the thread pool).
        /// </summary>
        public static MainForm NewMainForm()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new MainForm();
            form.Show();
            Pump(200);
            return form;
        }

        public static void Close(Form form)
        {
            form.Close();
            form.Dispose();
            Pump(50);
        }

        /// <summary>Pumps the message loop with DoEvents until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                if (condition()) return true;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Runs a message loop, as Application.Run does for the program, until the condition holds
        /// or the time is up. The CAD jobs' chains of awaits hang Mono's DoEvents pump.
        /// </summary>
        public static bool Loop(Func<bool> condition, int ms = 5000)
        {
            var sw = Stopwatch.StartNew();
            var loop = new ApplicationContext();
            using (var timer = new Timer { Interval = 10 })
            {
                timer.Tick += (s, e) =>
                {
                    if (condition() || sw.ElapsedMilliseconds >= ms) { timer.Stop(); loop.ExitThread(); }
                };
                timer.Start();
                Application.Run(loop);
            }
            return condition();
        }

        /// <summary>Drives a form (modal ones too) once it is shown, from the message loop.</summary>
        public static void OnForm<T>(Action<T> drive, Func<T, bool> match = null) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (match == null || match(x)));
                if (f == null) return;
                timer.Stop();
                timer.Dispose();
                drive(f);
            };
            timer.Start();
        }

        public static void Pump(int ms) => WaitFor(() => false, ms);
    }
}
