using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelteVio.Devices;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>
    /// A device on 127.0.0.1: records what the program sends (as Latin-1 text) and answers each
    /// received line through <see cref="Reply"/>.
    /// </summary>
    sealed class Peer : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly StringBuilder got = new StringBuilder();
        public Action<NetworkStream, string> Reply = (s, line) => { };
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public int Accepted { get { lock (clients) return clients.Count; } }
        public string Got { get { lock (got) return got.ToString(); } }

        public Peer()
        {
            listener.Start();
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var c = await listener.AcceptTcpClientAsync();
                        lock (clients) clients.Add(c);
                        _ = Task.Run(() => Read(c));
                    }
                }
                catch { }
            });
        }

        async Task Read(TcpClient c)
        {
            var s = c.GetStream();
            var buf = new byte[4096];
            var line = new StringBuilder();
            try
            {
                int n;
                while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
                {
                    string text = Encoding.GetEncoding(28591).GetString(buf, 0, n);
                    lock (got) got.Append(text);
                    foreach (char ch in text)
                    {
                        if (ch != '\n') { line.Append(ch); continue; }
                        Reply(s, line.ToString().Trim('\r', '\0'));
                        line.Clear();
                    }
                }
            }
            catch { }
        }

        public static void Send(NetworkStream s, string text) => Send(s, Encoding.ASCII.GetBytes(text));
        public static void Send(NetworkStream s, byte[] data) { try { s.Write(data, 0, data.Length); } catch { } }

        /// <summary>Sends to the latest link.</summary>
        public void Send(string text) { TcpClient c; lock (clients) c = clients.Last(); Send(c.GetStream(), text); }

        /// <summary>Drops every link, as a device switched off.</summary>
        public void Drop() { lock (clients) foreach (var c in clients) c.Close(); }

        public void Dispose() { Drop(); listener.Stop(); }
    }

    public class DeviceJobTests : IDisposable
    {
        MainForm form;

        /// <summary>
        /// The main window, with the handlers' awaits resuming on the UI thread as under
        /// Application.Run (xunit's own context would run them on the thread pool).
        /// </summary>
        MainForm Start()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            return form = TestEnv.NewMainForm();
        }

        public void Dispose()
        {
            // The program ends with its process; here the singleton is cleared between tests.
            DeviceManager.Instance.ClearAllDevices();
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) f.Close();
            if (form != null) TestEnv.Close(form);
        }

        static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t && (match == null || match(t))) return t;
                var inner = Find(c, match);
                if (inner != null) return inner;
            }
            return null;
        }

        /// <summary>Drives a form (modal ones too) once it is shown, from the message loop.</summary>
        static void OnForm<T>(Action<T> drive) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (f == null) return;
                timer.Stop();
                timer.Dispose();
                drive(f);
            };
            timer.Start();
        }

        static void SetLink(Form f, int port)
        {
            Find<TextBox>(f, t => t.Name == "txtHost").Text = "127.0.0.1";
            Find<TextBox>(f, t => t.Name == "txtPort").Text = port.ToString();
        }

        static void Click(Form f, string text) => Find<Button>(f, b => b.Text == text).PerformClick();

        static void Raise(Control c, string method, EventArgs e) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });

        static string DeviceFile => File.ReadAllText(Path.Combine(TestEnv.AppData, "device_settings.json"));

        bool ListShows(string status) => form.deviceList.Items.Count == 1 && form.deviceList.Items[0].SubItems[2].Text == status;

        [Fact]
        public void DeviceIsAddedEditedRestoredAtStartAndDeleted()
        {
            Start();
            using (var station = new Peer())
            {
                OnForm<AddDeviceDialog>(d =>
                {
                    Find<ComboBox>(d, c => c.Items.Contains(ConnectionType.TcpIp)).SelectedItem = ConnectionType.TcpIp;
                    Click(d, "OK");
                });
                OnForm<DeviceConnectionForm>(f =>
                {
                    SetLink(f, station.Port);
                    Find<CheckBox>(f).Checked = true;
                    Click(f, "Сохр.");
                });
                form.button8.PerformClick();
                Assert.True(TestEnv.WaitFor(() => station.Accepted == 1 && ListShows("Подключено"), 8000));
                Assert.Contains($"\"Port\": {station.Port}", DeviceFile);

                form.deviceList.Items[0].Selected = true;
                OnForm<DeviceConnectionForm>(f =>
                {
                    Find<TextBox>(f, t => t.Parent == f).Text = "Тахеометр 1";
                    Click(f, "Сохр.");
                });
                Raise(form.deviceList, "OnDoubleClick", EventArgs.Empty);
                Assert.Equal("Тахеометр 1", form.deviceList.Items[0].Text);

                // The link drops: the list follows the status.
                station.Drop();
                Assert.True(TestEnv.WaitFor(() => ListShows("Отключено")));

                // Next start: restored from device_settings.json and connected again.
                DeviceManager.Instance.ClearAllDevices();
                var next = TestEnv.NewMainForm();
                try
                {
                    Assert.True(TestEnv.WaitFor(() => station.Accepted == 2 && next.deviceList.Items.Count == 1
                        && next.deviceList.Items[0].SubItems[2].Text == "Подключено", 8000));
                    Assert.Equal("Тахеометр 1", next.deviceList.Items[0].Text);

                    next.deviceList.Items[0].Selected = true;
                    Raise(next.deviceList, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                    Assert.Empty(next.deviceList.Items);
                    Assert.DoesNotContain("127.0.0.1", DeviceFile);
                }
                finally { TestEnv.Close(next); }
            }
        }
    }
}
