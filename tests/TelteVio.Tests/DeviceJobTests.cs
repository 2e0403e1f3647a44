/*
 * Integration tests that drive the main window and its device dialogs against fake devices
 * listening on the loopback interface, checking what reaches the screen, the settings file, the
 * log and the wire. Each test calls Start to reset the process-wide device manager, the saved
 * device file and the GNSS parser, then creates a fresh main window. Dispose clears the devices
 * and closes every window again. A Peer plays a total station, GNSS receiver or NTRIP caster: it
 * records every byte it receives and answers line by line through its Reply callback. Frame builds
 * RTCM 3 frames for the correction tests.
 */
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
        /// <summary>
        /// Port 0 lets the system choose a free port, which Port reads back once Start has bound
        /// the listener.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly StringBuilder got = new StringBuilder();
        /// <summary>
        /// The default reply ignores every line, so a Peer that is only recorded needs no setup.
        /// </summary>
        public Action<NetworkStream, string> Reply = (s, line) => { };
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        /// <summary>
        /// Counts every link ever accepted; Drop never removes links, so after a reconnect the
        /// count is 2, not 1.
        /// </summary>
        public int Accepted { get { lock (clients) return clients.Count; } }
        public string Got { get { lock (got) return got.ToString(); } }

        public Peer()
        {
            listener.Start();
            // The accept loop runs on the thread pool; it ends through the caught exception once
            // Dispose stops the listener.
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        var c = await listener.AcceptTcpClientAsync();
                        lock (clients) clients.Add(c);
                        // Each link has its own reader, so a new link is served while an older one
                        // is still open.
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
                    // Latin-1 maps each byte to exactly one char, so binary RTCM frames can be
                    // compared as strings in Got.
                    string text = Encoding.GetEncoding(28591).GetString(buf, 0, n);
                    lock (got) got.Append(text);
                    foreach (char ch in text)
                    {
                        // A line ends only at '\n'; text after the last newline stays in line, so
                        // a reply split across two reads is joined before Reply sees it.
                        if (ch != '\n') { line.Append(ch); continue; }
                        // Reply runs on the reader task, not the UI thread. Trimming '\0' and '\r'
                        // lets "\0\0\0$laser,1*74\r\n" reach it as "$laser,1*74".
                        Reply(s, line.ToString().Trim('\r', '\0'));
                        line.Clear();
                    }
                }
            }
            catch { }
        }

        public static void Send(NetworkStream s, string text) => Send(s, Encoding.ASCII.GetBytes(text));
        /// <summary>
        /// Write errors are swallowed, so a reply on a link the program has closed does not end the
        /// reader.
        /// </summary>
        public static void Send(NetworkStream s, byte[] data) { try { s.Write(data, 0, data.Length); } catch { } }

        /// <summary>Sends to the latest link.</summary>
        public void Send(string text) { TcpClient c; lock (clients) c = clients.Last(); Send(c.GetStream(), text); }

        /// <summary>Drops every link, as a device switched off; a reset drops it without the closing handshake.</summary>
        public void Drop(bool reset = false)
        {
            lock (clients)
                foreach (var c in clients)
                {
                    // A zero linger timeout makes Close reset the link at once instead of closing
                    // it gracefully.
                    if (reset) c.Client.LingerState = new LingerOption(true, 0);
                    c.Client.Close();
                }
        }

        public void Dispose() { Drop(); listener.Stop(); }
    }

    public class DeviceJobTests : IDisposable
    {
        MainForm form;

        /// <summary>
        /// Must run before anything else in a test; it resets shared state left over from earlier
        /// tests and records the window that Dispose will close.
        /// </summary>
        MainForm Start()
        {
            // The device manager is one per process: devices of earlier tests would be found first.
            foreach (var d in DeviceManager.Instance.GetAllDevices()) DeviceManager.Instance.UnregisterDevice(d.DeviceId);
            File.Delete(Path.Combine(TestEnv.AppData, "device_settings.json")); // no devices saved by earlier tests
            form = TestEnv.NewMainForm();
            // One main window per process in the program; the GNSS driver's parser is static and
            // was bound to whichever window this test process made first.
            typeof(UniversalGnss).GetField("_nmeaProcessor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new NmeaDataProcessor());
            return form;
        }

        public void Dispose()
        {
            // The program ends with its process; here the singleton is cleared between tests.
            DeviceManager.Instance.ClearAllDevices();
            // Dialogs a test left open are closed before the main window; ToList copies OpenForms
            // first because closing a form changes that collection.
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) f.Close();
            if (form != null) TestEnv.Close(form);
        }

        /// <summary>
        /// Searches depth-first: a control's children are checked before its next sibling, and the
        /// first match wins. Returns null when nothing matches.
        /// </summary>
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

        static void SetLink(Form f, int port)
        {
            Find<TextBox>(f, t => t.Name == "txtHost").Text = "127.0.0.1";
            Find<TextBox>(f, t => t.Name == "txtPort").Text = port.ToString();
        }

        static void Click(Form f, string text) => Find<Button>(f, b => b.Text == text).PerformClick();

        /// <summary>
        /// Calls the protected On* method by reflection, so the control's handlers run as they
        /// would for a user action without the control needing focus.
        /// </summary>
        static void Raise(Control c, string method, EventArgs e) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });

        static string DeviceFile => File.ReadAllText(Path.Combine(TestEnv.AppData, "device_settings.json"));

        /// <summary>
        /// True only when there is exactly one row and its third column (index 2) shows the given
        /// status.
        /// </summary>
        bool ListShows(string status) => form.deviceList.Items.Count == 1 && form.deviceList.Items[0].SubItems[2].Text == status;

        [Fact]
        public void DeviceIsAddedEditedRestoredAtStartAndDeleted()
        {
            Start();
            using (var station = new Peer())
            {
                TestEnv.OnForm<AddDeviceDialog>(d =>
                {
                    // The connection-type combo box is found as the one that holds the TcpIp item.
                    Find<ComboBox>(d, c => c.Items.Contains(ConnectionType.TcpIp)).SelectedItem = ConnectionType.TcpIp;
                    Click(d, "OK");
                });
                // Both dialog handlers are set up before button8 is clicked, because the click is
                // what opens the dialogs.
                TestEnv.OnForm<DeviceConnectionForm>(f =>
                {
                    SetLink(f, station.Port);
                    Find<CheckBox>(f).Checked = true;
                    Click(f, "Сохр.");
                });
                // button8 creates the device from the dialogs' values and connects it; the wait
                // allows 8 s for the link and the status.
                form.button8.PerformClick();
                Assert.True(TestEnv.WaitFor(() => station.Accepted == 1 && ListShows("Подключено"), 8000));
                // The file holds the port as a number, so the station's actual port shows that the
                // form's value was saved.
                Assert.Contains($"\"Port\": {station.Port}", DeviceFile);

                // The row is drawn under its columns, where the user's click finds it.
                var row = form.deviceList.GetItemAt(5, form.deviceList.Items[0].Bounds.Y + 2);
                Assert.NotNull(row);
                row.Selected = true;
                TestEnv.OnForm<DeviceConnectionForm>(f =>
                {
                    // The name box is the text box placed directly on the dialog, not one inside a
                    // container.
                    Find<TextBox>(f, t => t.Parent == f).Text = "Тахеометр 1";
                    Click(f, "Сохр.");
                });
                // A double-click on the selected row opens the edit dialog prepared just above.
                Raise(form.deviceList, "OnDoubleClick", EventArgs.Empty);
                Assert.Equal("Тахеометр 1", form.deviceList.Items[0].Text);

                // The user disconnects in the edit dialog: the closed link is not taken for an error.
                form.deviceList.Items[0].Selected = true;
                TestEnv.OnForm<DeviceConnectionForm>(f =>
                {
                    Click(f, "Откл.");
                    // Inside the dialog: wait for "Отключено", then pump 1.5 s so any late error
                    // status from the closed link would show before the dialog closes.
                    TestEnv.WaitFor(() => ListShows("Отключено"));
                    TestEnv.Pump(1500);
                    f.Close();
                });
                Raise(form.deviceList, "OnDoubleClick", EventArgs.Empty);
                // The failure message is the status actually shown.
                Assert.True(ListShows("Отключено"), form.deviceList.Items[0].SubItems[2].Text);

                // Next start: restored from device_settings.json and connected again.
                DeviceManager.Instance.ClearAllDevices();
                var next = TestEnv.NewMainForm();
                try
                {
                    // Accepted is 2 because the first link from this test still counts.
                    Assert.True(TestEnv.WaitFor(() => station.Accepted == 2 && next.deviceList.Items.Count == 1
                        && next.deviceList.Items[0].SubItems[2].Text == "Подключено", 8000));
                    Assert.Equal("Тахеометр 1", next.deviceList.Items[0].Text);

                    next.deviceList.Items[0].Selected = true;
                    Raise(next.deviceList, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                    Assert.Empty(next.deviceList.Items);
                    // Deleting the device also removes it from the settings file.
                    Assert.DoesNotContain("127.0.0.1", DeviceFile);
                }
                finally { TestEnv.Close(next); }
            }
        }

        /// <summary>A link made as button8 makes it, then connected; the start-up queries run on.</summary>
        static IDevice Connect(string type, params object[] link)
        {
            // Blocks until the device is created. The connect task is not awaited, so the device's
            // start-up queries run while the test goes on, and only IsConnected is waited for.
            var device = DeviceManager.Instance.CreateDeviceAsync(ConnectionType.TcpIp, type, link).GetAwaiter().GetResult();
            _ = DeviceManager.Instance.ConnectDeviceAsync(device.DeviceId);
            Assert.True(TestEnv.WaitFor(() => device.IsConnected));
            return device;
        }

        /// <summary>
        /// The log is one file per day, named by the local date.
        /// </summary>
        static string LogFile => Path.Combine(TestEnv.AppData, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log");

        [Fact]
        public void GnssStreamReachesLabelsAndSurveyAndTakesLaserAndAntennaCommands()
        {
            Start();
            form.GNSS_rb.Checked = true;
            using (var rover = new Peer())
            {
                rover.Reply = (s, line) => { if (line.Contains("set_INS_AntennaHeight")) Peer.Send(s, "$setAntennaHeight,ok*00\r\n"); };
                Connect("GNSS", "127.0.0.1", rover.Port);
                // second rises on every tick, so the GGA times read 123510, 123511 and so on, one
                // a second.
                int second = 10;
                // Due time 0 and period 1000 ms: the first batch goes out at once, then one batch
                // each second until Dispose.
                var epochs = new System.Threading.Timer(_ => rover.Send(
                    $"$GPGGA,1235{second++}.00,5545.1234,N,03736.5678,E,4,12,0.8,150.123,M,14.5,M,1.0,0000*5B\r\n" +
                    "$GPRMC,123519.00,A,5545.1234,N,03736.5678,E,0.0,0.0,141225,,,A*6C\r\n" +
                    "$GPGST,123519.00,0.010,0.012,0.008,45.0,0.012,0.016,0.025*4F\r\n$SYDL,85*00\r\n" +
                    "#SLANTSTATUSA,COM1,0;READY,1,2*00\r\n"), null, 0, 1000);
                try
                {
                    // An epoch (GGA, RMC, GST) reaches Survey.ProcessGNSSAsync with the next GGA.
                    Assert.True(TestEnv.WaitFor(() => form.gps_solution == 4 && form.gnss_Bat.Text == "85" && form.imu_label.Text == "READY"));
                    Assert.Equal("FIX", form.lblStatus.Text);
                    Assert.Equal("12", form.sat_label.Text);
                    // 0.020 matches sqrt(0.012² + 0.016²), from the GST's latitude and longitude
                    // deviations; 0.025 is its height deviation.
                    Assert.Equal("0.020", form.label19.Text);
                    Assert.Equal("0.025", form.label20.Text);
                    // The parser's private current epoch is read by reflection to check the
                    // heights taken from the GGA.
                    var processor = typeof(UniversalGnss).GetField("_nmeaProcessor", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    var epoch = (GpsData)typeof(NmeaDataProcessor).GetField("currentGpsData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(processor);
                    Assert.Equal(150.123, epoch.Altitude, 3);
                    Assert.Equal(14.5, epoch.Altitude_geoid, 3);
                }
                finally { epochs.Dispose(); }

                form.laser_chek.Checked = true;
                form.surv("KOD", "");
                form.laser_chek.Checked = false;
                // Recorded bytes are checked, so the three nulls in front of "$laser,1" must
                // actually be sent.
                Assert.True(TestEnv.WaitFor(() => rover.Got.Contains("\0\0\0$laser,1*74\r\n") && rover.Got.Contains("$laser,5*70") && rover.Got.Contains("$laser,2*77")));

                // The receiver deleted (Delete key) and another added: the next command goes to the new one.
                form.deviceList.Items[0].Selected = true;
                Raise(form.deviceList, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                // The new device links to the same rover, so Got keeps the earlier bytes, and the
                // antenna command must come through this new link.
                Connect("GNSS", "127.0.0.1", rover.Port);
                form.TextBox14.Text = "2";
                form.imu_pole_chek.Checked = true;
                // Checking imu_pole_chek opens the INS_AntennaHeight window; "2" is sent formatted
                // as "2.000". imuison waits for the rover's ok reply.
                Click(Application.OpenForms.OfType<INS_AntennaHeight>().Single(), "Установить");
                Assert.True(TestEnv.WaitFor(() => form.imuison));
                Assert.Contains("$set_INS_AntennaHeight,2.000*56\r\n", rover.Got);
            }
        }

        [Fact]
        public void TotalStationWithChosenProtocolMeasuresAndStops()
        {
            Start();
            form.TS_check.Checked = true;
            form.TS_mode.Text = "Точно"; // an earlier test may have saved tracking, which stops another way
            using (var station = new Peer())
            {
                station.Reply = (s, line) =>
                {
                    if (line.StartsWith("C067")) Peer.Send(s, "?+00012345m0901530+1234530d+0000000+030123\r\n");
                };
                // As button8 does: the device built from placeholders, then the form's values.
                var device = DeviceManager.Instance.CreateDeviceAsync(ConnectionType.TcpIp, "TotalStation", "192.168.1.1", 5000, "Leica GeoCom").GetAwaiter().GetResult();
                // The dialog is given an empty list of saved settings. Its link fields are
                // overwritten before connecting, so the placeholder address is never dialled.
                var dialog = new DeviceConnectionForm(device, new List<DeviceSettings>());
                dialog.Show();
                SetLink(dialog, station.Port);
                // The chosen protocol replaces the "Leica GeoCom" the device was created with.
                Find<ComboBox>(dialog, c => c.Name == "cmbProtocolType").SelectedItem = "Topcon 1";
                Click(dialog, "Подкл.");
                Assert.True(TestEnv.WaitFor(() => form.IsTacheometerAvailable));
                // A 0.1 mm reply (angles only) ending in '-' carries a negative prism constant.
                station.Send("(+000000000m09015300+12345300d+0000000+030123-\r\n");
                // The failure message shows the text label12 actually got.
                Assert.True(TestEnv.WaitFor(() => form.label12.Text == "-30"), form.label12.Text);

                form.surv("TS1", "");
                // This wait is not asserted on its own; the asserts that follow report if the line
                // never came.
                TestEnv.WaitFor(() => File.Exists(LogFile) && File.ReadAllText(LogFile).Contains(",TS1,"));
                Assert.Contains("📏 Измерение: D=12.345m", form.richTextBoxLog.Text);
                Assert.Contains(",TS1,", File.ReadAllText(LogFile));
                Assert.Equal(12.345, form.survey.ts_dist, 3);
                // Each Topcon reply is acknowledged on the same link.
                Assert.True(TestEnv.WaitFor(() => station.Got.Contains("\u0006006\u0003")));

                form.TabControl1.SelectedTab = form.TabPage2; // Button21 is on the survey tab
                form.Button21.PerformClick();
                // Button21, clicked with the survey tab selected, must put its stop sequence on
                // the wire.
                Assert.True(TestEnv.Loop(() => station.Got.Contains("\u0004\u0003\r\n")));
            }
        }

        [Fact]
        public void StationStartQueriesFillTheModeAndBatteryLabelsAndTheModeWindowSetsTheMode()
        {
            Start();
            form.TS_check.Checked = true;
            form.TS_mode.Text = "Точно";
            using (var station = new Peer())
            {
                station.Reply = (s, line) =>
                {
                    if (line == "%R1Q,2021:") Peer.Send(s, "%R1P,0,0:0,4\r\n");            // EDM mode 4: long range
                    else if (line == "%R1Q,5039:") Peer.Send(s, "%R1P,0,0:0,80,0,1\r\n");  // 80 % charge
                };
                Connect("TotalStation", "127.0.0.1", station.Port, "Leica GeoCom");
                // Both labels are filled from the two query replies above, within 8 s; on failure
                // the message shows both texts.
                Assert.True(TestEnv.WaitFor(() => form.TS_mode.Text == "Длин" && form.label13.Text == "80", 8000), form.TS_mode.Text + " " + form.label13.Text);

                // The mode window (a click on TS_mode) sets the normal mode for the prism shown in label1.
                form.label1.Text = "ПР";
                Raise(form.TS_mode, "OnClick", EventArgs.Empty);
                // The click on TS_mode opens exactly one Surve_Mode window; its "Норм" button
                // sends the 2020 request and updates TS_mode.
                Click(Application.OpenForms.OfType<Surve_Mode>().Single(), "Норм");
                Assert.True(TestEnv.WaitFor(() => station.Got.Contains("%R1Q,2020:3\r\n") && form.TS_mode.Text == "Норм"));

                // A voice command (Button3, the dictation box) goes to the connected station.
                Raise(form.Button3, "OnClick", EventArgs.Empty);
                // The dictated text is set after Button3 is clicked; a request beginning
                // "%R1Q,9051:-1," must reach the station.
                form.TextBox30.Text = "Вера поиск";
                Assert.True(TestEnv.WaitFor(() => station.Got.Contains("%R1Q,9051:-1,")));
            }
        }

        [Fact]
        public void StationReplyChunkIsReadLineByLineAndADroppedLinkIsShown()
        {
            Start();
            form.TS_check.Checked = true;
            using (var station = new Peer())
            {
                // A reply that does not parse, then a measurement, in one chunk.
                station.Reply = (s, line) => { if (line == "Ea") Peer.Send(s, "X\r\nEa00000,0,1.600,0,25.432,90.1530,45.3020\r\n"); };
                Connect("TotalStation", "127.0.0.1", station.Port, "Sokkia/Topcon");
                // Not awaited; the reply is read on the program's own link, and the log shows the
                // distance from the second line once the "X" line has been passed over.
                form.CurrentTacheometer.MeasureDistanceAsync();
                TestEnv.WaitFor(() => form.richTextBoxLog.Text.Contains("D=25.432m"));
                Assert.Contains("📏 Измерение: D=25.432m", form.richTextBoxLog.Text);

                station.Drop();
                // A graceful close by the station must clear IsTacheometerAvailable and mark the
                // row disconnected.
                Assert.True(TestEnv.WaitFor(() => !form.IsTacheometerAvailable && ListShows("Отключено")));
            }
            // A link reset under a pending read is a dropped link too.
            using (var station = new Peer())
            {
                Connect("TotalStation", "127.0.0.1", station.Port, "Sokkia/Topcon");
                // Waits for the link to exist, so the reset really hits an open connection.
                Assert.True(TestEnv.WaitFor(() => station.Accepted == 1));
                station.Drop(reset: true);
                Func<string> shown = () => string.Join(",", form.deviceList.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
                // The device from the first part stays in the list, so both of the two rows must
                // show "Отключено".
                Assert.True(TestEnv.WaitFor(() => shown() == "Отключено,Отключено"), shown());
            }
        }

        /// <summary>An RTCM 3 frame of the given fields (value, bits), most significant bit first, with its CRC-24Q.</summary>
        internal static byte[] Frame(params long[] fields)
        {
            // Fields come as (value, width) pairs; each value's lowest width bits are appended,
            // highest first.
            var bits = new List<bool>();
            for (int i = 0; i < fields.Length; i += 2)
                for (int b = (int)fields[i + 1] - 1; b >= 0; b--) bits.Add(((fields[i] >> b) & 1) != 0);
            // Bits are packed into whole bytes, so Frame(1005, 12, 0, 140) gives 152 bits, n = 19
            // payload bytes and a 25-byte frame.
            int n = (bits.Count + 7) / 8;
            var f = new byte[n + 6];
            // Three header bytes: the 0xD3 preamble, then the payload length in the next two
            // bytes, with the upper bits of byte 1 left zero.
            f[0] = 0xD3; f[1] = (byte)(n >> 8); f[2] = (byte)n;
            for (int i = 0; i < bits.Count; i++) if (bits[i]) f[3 + i / 8] |= (byte)(0x80 >> (i % 8));
            int crc = 0;
            // CRC-24Q runs over the header and payload (n + 3 bytes); 0x1864CFB is its 24-bit
            // polynomial with bit 24 set, and the mask at bit 24 drops the bit shifted out.
            for (int i = 0; i < n + 3; i++)
            {
                crc ^= f[i] << 16;
                for (int b = 0; b < 8; b++) { crc <<= 1; if ((crc & 0x1000000) != 0) crc ^= 0x1864CFB; }
            }
            // The 24-bit CRC is appended high byte first.
            f[n + 3] = (byte)(crc >> 16); f[n + 4] = (byte)(crc >> 8); f[n + 5] = (byte)crc;
            return f;
        }

        // 1021: no names, system 1, mask 0x04 (1025 follows), zero shift, WGS84 axes on both sides.
        static readonly byte[] Helmert = Frame(1021, 12, 0, 5, 0, 5, 1, 8, 4, 10, 0, 5, 0, 4, 0, 2, 0, 19, 0, 20, 0, 14, 0, 14,
            0, 23, 0, 23, 0, 23, 0, 32, 0, 32, 0, 32, 0, 25, 8137000, 24, 6752314, 25, 8137000, 24, 6752314, 25, 0, 3, 0, 3);
        // 1025: transverse Mercator, origin 0°/37.4°, scale 1, false easting 500 km.
        static readonly byte[] Projection = Frame(1025, 12, 1, 8, 1, 6, 0, 34, 3400000000, 35, 700000000, 30, 500000000, 36, 0, 35);

        [Fact]
        public void NtripMountPointsCorrectionsToReceiverGgaToCasterAndRtcmCrsForLocalCoordinates()
        {
            // The coordinate-system file is written before the main window is created, then chosen
            // by name in filesSC_ComboBox.
            File.WriteAllText(Path.Combine(TestEnv.AppData, "Coord_Systems", "rtcm.txt"), "RTCM 1021-1027");
            Start();
            form.GNSS_rb.Checked = true;
            form.filesSC_ComboBox.SelectedItem = "rtcm.txt";
            using (var caster = new Peer())
            using (var rover = new Peer())
            {
                var frame = Frame(1005, 12, 0, 140);
                // Payload bits 1005 then 0x24 in 12 bits each give the bytes 0x3E, 0xD0, 0x24, so
                // frame byte 5 is 0x24.
                var tagged = Frame(1005, 12, 0x24, 12, 0, 128);
                System.Threading.Timer stream = null;
                caster.Reply = (s, line) =>
                {
                    if (line.StartsWith("GET / "))
                    {
                        Peer.Send(s, "SOURCETABLE 200 OK\r\nSTR;MP1;Test;RTCM 3.2;1005(10);2;GPS;NET;RUS;55.7;37.6;1;0;sNTRIP;none;B;N;9600;\r\nENDSOURCETABLE\r\n");
                        // The sourcetable reply ends with the server closing the link.
                        s.Close();
                    }
                    else if (line.StartsWith("GET /MP1 "))
                    {
                        Peer.Send(s, "ICY 200 OK\r\n\r\n");
                        // Frames arrive in pieces: the first one's preamble with only 2 bytes behind it,
                        // and the last one's rest starting with its 0x24 byte.
                        var frames = frame.Concat(Helmert).Concat(Projection).Concat(tagged).ToArray();
                        // The cut lands 5 bytes into the tagged frame (3 header bytes plus 2
                        // payload bytes), so the last piece begins with its 0x24 byte.
                        int cut = frames.Length - tagged.Length + 5;
                        // First batch after 300 ms, then every 200 ms, each sent as three writes
                        // 30 ms apart.
                        stream = new System.Threading.Timer(_ =>
                        {
                            Peer.Send(s, frames.Take(3).ToArray());
                            System.Threading.Thread.Sleep(30);
                            Peer.Send(s, frames.Skip(3).Take(cut - 3).ToArray());
                            System.Threading.Thread.Sleep(30);
                            Peer.Send(s, frames.Skip(cut).ToArray());
                        }, null, 300, 200);
                    }
                };
                // The receiver acknowledges each command (RTK holds corrections until then).
                rover.Reply = (s, line) => { if (line.StartsWith("$")) Peer.Send(s, line.Split('*')[0] + ",ok\r\n"); };
                Connect("GNSS", "127.0.0.1", rover.Port);

                // The address, mount point and credentials are placeholders; the dialog overwrites
                // them before connecting.
                var rtk = DeviceManager.Instance.CreateDeviceAsync(ConnectionType.NTRIP, "RTK", "ntrip.example.com", 2101, "MP", "user", "pass").GetAwaiter().GetResult();
                var dialog = new DeviceConnectionForm(rtk, new List<DeviceSettings>());
                dialog.Show();
                SetLink(dialog, caster.Port);
                Find<TextBox>(dialog, t => t.Name == "txtUsername").Text = "u";
                Find<TextBox>(dialog, t => t.Name == "txtPassword").Text = "p";
                var mounts = Find<ComboBox>(dialog, c => c.Name == "txtMountPoint");
                // "Загруз." fetches the sourcetable from the caster (the GET / branch above) and
                // fills the mount point list.
                Click(dialog, "Загруз.");
                Assert.True(TestEnv.WaitFor(() => mounts.Items.Contains("MP1")));
                mounts.Text = "MP1";
                Click(dialog, "Подкл.");
                int second = 10;
                var ggaTimer = new System.Threading.Timer(_ => rover.Send($"$GPGGA,1235{second++}.00,5545.1234,N,03736.5678,E,4,12,0.8,150.123,M,14.5,M,1.0,0000*5B\r\n" +
                    "$GPGST,123519.00,0.010,0.012,0.008,45.0,0.012,0.016,0.025*4F\r\n"), null, 0, 1000);
                try
                {
                    // Each frame reaches the rover followed by "\r\n"; both sides are Latin-1
                    // text, so the comparison is byte for byte.
                    string wrapped = Encoding.GetEncoding(28591).GetString(frame) + "\r\n";
                    // The GGA must reach the caster too, after a line break, while corrections
                    // flow to the rover.
                    Assert.True(TestEnv.WaitFor(() => rover.Got.Contains(wrapped) && caster.Got.Contains("\r\n$GPGGA,1235"), 8000));
                    Assert.True(TestEnv.WaitFor(() => rover.Got.Contains(Encoding.GetEncoding(28591).GetString(tagged) + "\r\n")));
                    // The 4 characters starting 7 before the forwarded frame must be "$$GI".
                    Assert.Contains("$$GI", rover.Got.Substring(rover.Got.IndexOf(wrapped) - 7, 4));
                    // Standard HTTP basic authentication: "Basic " followed by the Base64 of
                    // "user:password" as typed in the dialog.
                    Assert.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("u:p")), caster.Got);

                    // The CRS from 1021 + 1025 gives the local coordinates of the next epoch (cs2cs: 6180976.981, 513152.533).
                    var processor = typeof(UniversalGnss).GetField("_nmeaProcessor", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    Func<GpsData> epoch = () => (GpsData)typeof(NmeaDataProcessor).GetField("currentGpsData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(processor);
                    Assert.True(TestEnv.WaitFor(() => Math.Abs(epoch().LocalX - 6180976.981) < 0.01, 8000), $"X={epoch().LocalX}");
                    Assert.Equal(513152.533, epoch().LocalY, 2);

                    // The caster sends faster than one frame a tick; each tick forwards all that is queued, so nothing trails the stream's end.
                    stream.Dispose();
                    TestEnv.Pump(300);
                    // Counts how often the wrapped frame appears, from how much Got shrinks when
                    // every copy is removed.
                    Func<int> forwarded = () => (rover.Got.Length - rover.Got.Replace(wrapped, "").Length) / wrapped.Length;
                    int atEnd = forwarded();
                    TestEnv.Pump(700);
                    // The count taken 300 ms after the stream stopped must not grow in the next
                    // 700 ms.
                    Assert.Equal(atEnd, forwarded());
                }
                finally { ggaTimer.Dispose(); stream?.Dispose(); }
            }
        }

        [Fact]
        public void ForwarderHandsTheCastersDataToTheRegisteredReceiver()
        {
            Start();
            using (var caster = new Peer())
            using (var rover = new Peer())
            {
                // The caster answers the mount point request with one Helmert frame and nothing
                // else.
                caster.Reply = (s, line) => { if (line.StartsWith("GET /MP1 ")) Peer.Send(s, Helmert); };
                var gnss = Connect("GNSS", "127.0.0.1", rover.Port);
                var ntrip = new NtripConnection("127.0.0.1", caster.Port, "MP1", "u", "p");
                // Pairs the NTRIP connection with the receiver, so data the caster sends is
                // written to the rover's link.
                NtripDataForwarder.RegisterConnection(gnss, ntrip);
                _ = ntrip.ConnectAsync();
                // The connection is closed in finally without waiting, so a failed assert still
                // ends it.
                try { Assert.True(TestEnv.WaitFor(() => rover.Got.Contains(Encoding.GetEncoding(28591).GetString(Helmert)))); }
                finally { _ = ntrip.DisconnectAsync(); }
            }
        }
    }
}
