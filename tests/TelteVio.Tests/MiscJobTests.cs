/*
 * Drives the main window end to end as a person would: each test builds a MainForm through
 * TestEnv, sets controls or clicks buttons, pumps the message loop, and then reads grids, log
 * text, files and message boxes. Private fields and event handlers are reached by reflection
 * through the Any flags. The Dialogs helper answers modal message boxes and file dialogs from a
 * timer, because a handler that opens one blocks until it is closed. Every test closes its forms
 * and disposes Dialogs in finally, so a failed assertion leaves no window or timer behind for the
 * next test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>
    /// Coordinate systems, the CoordinateTransformation window, voice, Help, update, the settings
    /// tab and the Station window, each from the main window.
    /// </summary>
    public class MiscJobTests
    {
        /// <summary>
        /// Transverse Mercator with its central meridian at 39°E and x_0 500000, so a point on 39°E
        /// maps to an easting of exactly 500000; the tests feed positions on that meridian.
        /// </summary>
        const string Tmerc = "+proj=tmerc +lat_0=0 +lon_0=39 +k=1 +x_0=500000 +y_0=0 +ellps=WGS84 +units=m";
        /// <summary>
        /// Instance members of any visibility, so reflection reaches the private fields and
        /// handlers the windows keep.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Plays a person at the modal windows a handler opens: notes each message box
        /// (caption | text) and closes it; types the next queued name into a file dialog and
        /// clicks its Open/Save button.
        /// </summary>
        sealed class Dialogs : IDisposable
        {
            public readonly List<string> Boxes = new List<string>();
            public readonly Queue<string> Files = new Queue<string>();
            /// <summary>
            /// A WinForms timer ticks on the UI thread and keeps ticking while a modal dialog runs
            /// its own message loop, which is how boxes opened inside a click get answered.
            /// </summary>
            readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

            public Dialogs()
            {
                timer.Tick += (s, e) =>
                {
                    // The forms are copied into an ArrayList first because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (Form f in new ArrayList(Application.OpenForms))
                    {
                        string type = f.GetType().FullName;
                        if (type.EndsWith("MessageBoxForm"))
                        {
                            // The box text sits in a private field of the runtime's message box
                            // form and is read by that name; if the field were missing, this line
                            // would throw.
                            Boxes.Add(f.Text + " | " + f.GetType().GetField("msgbox_text", Any).GetValue(f));
                            f.Close();
                        }
                        else if (type.EndsWith("DialogForm") && Files.Count > 0 && f.GetType().GetField("owner", Any).GetValue(f) is FileDialog d)
                        {
                            ((Control)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(d)).Text = Files.Dequeue();
                            ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(d)).PerformClick();
                        }
                    }
                };
                timer.Start();
            }

            /// <summary>
            /// Stopping the timer ends the answering, so each test disposes it in finally.
            /// </summary>
            public void Dispose() => timer.Dispose();
        }

        /// <summary>
        /// Searches depth-first in control order: for each child it yields the child itself, then
        /// the first match beneath it, and returns the first non-null one that matches. It returns
        /// null when nothing matches, and the caller's next member access then throws.
        /// </summary>
        static T Find<T>(Control root, Func<T, bool> match) where T : Control =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c as T, Find(c, match) }).FirstOrDefault(c => c != null && match(c));

        /// <summary>
        /// Casts the named private field's value to T; with a misspelt name GetField returns null
        /// and the call throws.
        /// </summary>
        static T Private<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

        /// <summary>Brings the control's tab to the front, as a person does before clicking it.</summary>
        static void Show(Control c)
        {
            // Selects every enclosing tab page up the chain, so a control nested two tab levels
            // deep ends up visible; the pump then lets the selection and layout settle.
            for (var p = c.Parent; p != null; p = p.Parent)
                if (p is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
            TestEnv.Pump(50);
        }

        /// <summary>
        /// Runs a handler directly with a null sender and empty EventArgs, for controls that have
        /// no public way to be clicked; the handler must take (object, EventArgs).
        /// </summary>
        static void Call(object o, string handler) =>
            o.GetType().GetMethod(handler, Any).Invoke(o, new object[] { null, EventArgs.Empty });

        static string Log(MainForm form) => form.richTextBoxLog.Text;

        /// <summary>One GNSS epoch as UniversalGnss hands it on: GST first, then a fixed GGA.</summary>
        static async Task Epoch(NmeaDataProcessor nmea, string time)
        {
            // In NMEA ddmm.mmmm form, 4500.0000,N and 03900.0000,E are 45°N 39°E, on the test
            // projection's central meridian, and GGA quality 4 marks an RTK fixed solution.
            await nmea.ParseNmeaSentence($"$GNGST,{time},0.010,0.010,0.010,0.0,0.010,0.010,0.020*00");
            await nmea.ParseNmeaSentence($"$GNGGA,{time},4500.0000,N,03900.0000,E,4,20,0.6,100.000,M,0.0,M,,*00");
        }

        [Fact]
        public async Task ChosenCoordinateSystemGivesTheLocalCoordinatesTheStationWindowShows()
        {
            // Written before the form is built so the coordinate-system list, which is filled at
            // start, contains it.
            File.WriteAllText(Path.Combine(TestEnv.AppData, "Coord_Systems", "misc_tm39.proj4"), Tmerc);
            var form = TestEnv.NewMainForm();
            try
            {
                form.TS_check.Checked = true;             // the saved mode may be GNSS
                Assert.False(form.filesSC_ComboBox.Visible);
                // Switching from TS to GNSS is what shows the list and button1, hence the TS check
                // first.
                form.GNSS_rb.Checked = true;
                Assert.True(form.filesSC_ComboBox.Visible && form.button1.Visible);
                // Picking a file loads its text into ProjString.
                form.filesSC_ComboBox.SelectedItem = "misc_tm39.proj4";
                Assert.Equal(Tmerc, form.ProjString);

                form.TS_check.Checked = true;            // TS mode shows the instrument icon
                Call(form, "PictureBox1_Click");
                var station = form.stationform;
                Assert.True(station.Visible);
                // Ticking the station's GNSS box and then returning to GNSS mode routes the next
                // epoch into the station window's grid.
                Find<CheckBox>(station, c => c.Text == "Станция по ГНСС").Checked = true;
                form.GNSS_rb.Checked = true;

                var nmea = new NmeaDataProcessor();
                await Epoch(nmea, "120000.00");
                // The station window's first grid holds the station row and the second holds the
                // GNSS points.
                var gnssGrid = station.Controls.OfType<DataGridView>().ElementAt(1);
                Assert.True(TestEnv.WaitFor(() => gnssGrid.Rows.Count == 1));
                var cells = gnssGrid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => (double)c.Value).ToArray();
                // Either of the first two cells may hold the easting, so the checks only require
                // that 500000 and the expected northing for 45°N both appear.
                Assert.Contains(cells.Take(2), v => Math.Abs(v - 500000) < 0.01);
                Assert.Contains(cells.Take(2), v => Math.Abs(v - 4984944.38) < 0.01);

                // Total-station side: instrument height and station coordinates from a TS reply.
                form.TS_check.Checked = true;
                // A TS reply carrying instrument height and station coordinates; the height shows
                // as text, and StationZ lands in the third cell of the station grid.
                var ts = new TSData(true) { InstrumentHeight = 1.55, StationX = 10, StationY = 20, StationZ = 30 };
                await form.survey.ProcessTSAsync(ts);
                Assert.Equal("1.55", station.TextBox2.Text);
                var stationGrid = station.Controls.OfType<DataGridView>().First();
                Assert.True(TestEnv.WaitFor(() => stationGrid.Rows.Count == 1));
                Assert.Equal(30.0, (double)stationGrid.Rows[0].Cells[2].Value);
            }
            finally { TestEnv.Close(form); }
        }

        [Fact]
        public void TransformationWindowFitsControlPointsAndSavesAProj4TheListPicksUp()
        {
            var form = TestEnv.NewMainForm();
            // Created before any click that opens a file dialog or box, so it is already ticking
            // when one appears.
            var dialogs = new Dialogs();
            try
            {
                form.GNSS_rb.Checked = true;
                Show(form.button1);
                form.button1.PerformClick();
                // Single fails if the button opened no window or more than one.
                var ct = Application.OpenForms.OfType<CoordinateTransformation>().Single();

                // One point typed in, then a GNSS log (as Survey writes it, codes repeated) imported over it.
                Private<TextBox>(ct, "_txtName").Text = "P0";
                Private<TextBox>(ct, "_txtLatitude").Text = "45.0";
                Private<TextBox>(ct, "_txtLongitude").Text = "41.0";
                foreach (var n in new[] { "_txtAltitude", "_txtLocalX", "_txtLocalY", "_txtLocalZ" })
                    Private<TextBox>(ct, n).Text = "1";
                Find<Button>(ct, b => b.Text == "Добавить точку").PerformClick();
                var grid = Private<DataGridView>(ct, "_dataGridViewPoints");
                // Counts rows without the grid's blank new-row.
                Assert.Equal(1, grid.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));

                string log = Path.Combine(TestEnv.AppData, "logs", "misc_ct.log");
                Directory.CreateDirectory(Path.GetDirectoryName(log));
                // Builds five points near 45°N 41°E. Local X grows by 111000 m per degree of
                // latitude and Y by 78000 m per degree of longitude, and i*0.01 m is added so the
                // fit leaves small residuals. For i = 1 (45.01, 41.00, 105.0) the line carries X ≈
                // 2110.01, Y 2000 and Z 85.01. The code is ОПОРА on even indexes and Пикет on odd
                // ones.
                var lines = new[] { (45.00, 41.00, 100.0), (45.01, 41.00, 105.0), (45.00, 41.02, 110.0), (45.01, 41.02, 120.0), (45.005, 41.01, 108.0) }
                    .Select((p, i) => FormattableString.Invariant(
                        $"GNSS,{i + 1},{1000 + (p.Item1 - 45) * 111000 + i * 0.01},{2000 + (p.Item2 - 41) * 78000},{p.Item3 - 20 + i * 0.01},{p.Item1},{p.Item2},{p.Item3},14.5,{(i % 2 == 0 ? "ОПОРА" : "Пикет")},,0"));
                File.WriteAllLines(log, lines);
                // The timer types this queued path into the file dialog the import opens.
                dialogs.Files.Enqueue(log);
                Find<Button>(ct, b => b.Text.StartsWith("Импорт")).PerformClick();
                // The import replaced the typed P0, leaving rows named by the log's point numbers
                // 1 to 5.
                Assert.Equal(new[] { "1", "2", "3", "4", "5" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells["Name"].Value));

                // Adding a point overwrote the base CRS in the text box with a notice; typed back.
                Private<TextBox>(ct, "_txtProjString").Text = Tmerc;
                // The fit reports in a box captioned Результат and writes the fitted string, with
                // +xoff, back into the text box.
                Find<Button>(ct, b => b.Text.StartsWith("Рассчитать")).PerformClick();
                Assert.Contains(dialogs.Boxes, b => b.StartsWith("Результат"));
                string proj = Private<TextBox>(ct, "_txtProjString").Text;
                Assert.Contains("+xoff=", proj);
                // The corrections are what the fit leaves (centimetres here), not the offset of the bare projection.
                foreach (var row in grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow))
                    Assert.All(new[] { "CorrectionX", "CorrectionY" }, c => Assert.InRange(double.Parse((string)row.Cells[c].Value, System.Globalization.CultureInfo.InvariantCulture), -1, 1));

                string saved = Path.Combine(TestEnv.AppData, "Coord_Systems", "misc_fit.proj4");
                // Saved into Coord_Systems so that a newly started main window lists it, which is
                // checked after this form closes.
                dialogs.Files.Enqueue(saved);
                Find<Button>(ct, b => b.Text.StartsWith("Сохранить")).PerformClick();
                // The file holds exactly the fitted string.
                Assert.Equal(proj, File.ReadAllText(saved));
                ct.Close();
            }
            finally { dialogs.Dispose(); TestEnv.Close(form); }

            // A fresh window reloads the folder; the earlier one is already closed.
            var next = TestEnv.NewMainForm();
            try { Assert.Contains("misc_fit.proj4", next.filesSC_ComboBox.Items.Cast<string>()); }
            finally { TestEnv.Close(next); }
        }
            [Fact]
        public void VoiceOnTheDictationBoxRunsTheCommandsAfterTheWakeWord()
        {
            var form = TestEnv.NewMainForm();
            // Console output is captured to see what the voice feature speaks back, and it is
            // restored in finally so other tests print normally.
            var stdout = Console.Out;
            var spoken = new StringWriter();
            try
            {
                form.GNSS_rb.Checked = true;         // Office off: phrases are commands
                Show(form.Button3);
                form.Button3.PerformClick();
                Assert.True(form.voice.IsRunning);
                Console.SetOut(spoken);

                // Wake word, then a command: the number lands in TextBox13, and the dictation box
                // is cleared once the phrase is handled.
                form.TextBox30.Text = "Вера номер 12";
                Assert.True(TestEnv.WaitFor(() => form.TextBox13.Text == "12"));
                Assert.Equal("", form.TextBox30.Text);
                form.TextBox30.Text = "номер 13";    // no wake word: nothing happens
                // Waits long enough for a handled phrase to take effect, so a command run by
                // mistake would already show in TextBox13.
                TestEnv.Pump(900);
                // A lower-case Latin wake word with an English command works as well.
                form.TextBox30.Text = "vera height 1.8";
                Assert.True(TestEnv.WaitFor(() => form.TextBox14.Text == "1.8"));
                Assert.Equal("12", form.TextBox13.Text);
                // The spoken output, filtered to the three values, must hold 12 and 1.8 in that
                // order and never 13.
                Assert.Equal(new[] { "12", "1.8" }, spoken.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l == "12" || l == "13" || l == "1.8"));

                // A second click stops the voice feature.
                form.Button3.PerformClick();
                Assert.False(form.voice.IsRunning);
            }
            finally { Console.SetOut(stdout); TestEnv.Close(form); }
        }

        [Fact]
        public void HelpShowsTheLicenceExpiryAndReportsAMissingPdf()
        {
            // Mono keeps HKCU under the home it started with, so the value already there is put back.
            var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\TelteVio\License");
            // Saved so the finally block can put the value back or remove it.
            object before = key.GetValue("ExpiryDate");
            // label3 shows this stored string unchanged.
            key.SetValue("ExpiryDate", "2031-05-06");
            var form = TestEnv.NewMainForm();
            var dialogs = new Dialogs();
            try
            {
                Show(form.Button40);
                form.Button40.PerformClick();
                var help = Application.OpenForms.OfType<Help>().Single();
                Assert.Equal("2031-05-06", Private<Label>(help, "label3").Text);
                // button1 opens the PDF; with the file absent, an error box names it.
                Private<Button>(help, "button1").PerformClick();
                Assert.Contains(dialogs.Boxes, b => b.StartsWith("Ошибка | Файл справки не найден") && b.Contains("Голосовое_управление.pdf"));
                help.Close();
            }
            finally
            {
                dialogs.Dispose();
                TestEnv.Close(form);
                // DeleteValue with false does not throw when the value is absent.
                if (before != null) key.SetValue("ExpiryDate", before); else key.DeleteValue("ExpiryDate", false);
                key.Dispose();
            }
        }

        /// <summary>Serves one HTTP response with the given body on 127.0.0.1; returns the URL.</summary>
        static string ServeOnce(string body)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint to
            // build the URL.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var buffer = new byte[4096];
                    // The request is read once and never parsed, so the path in the URL is not
                    // checked.
                    stream.Read(buffer, 0, buffer.Length);
                    byte[] content = Encoding.UTF8.GetBytes(body);
                    // Content-Length and Connection: close tell the client where the body ends.
                    byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
                // Serves one client only; a second request to this URL finds no listener.
                listener.Stop();
            });
            return $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/updates/update.xml";
        }

        [Fact]
        public void UpdateButtonReadsTheXmlAndFindsNoNewerVersion()
        {
            var form = TestEnv.NewMainForm();
            var dialogs = new Dialogs();
            try
            {
                // The private field is reached so a manager aimed at the local server can be
                // swapped in.
                var field = typeof(MainForm).GetField("_updateManager", Any);
                Assert.NotNull(field.GetValue(form));   // created at start
                // Uses the same version as the running app, so nothing is newer and the url is
                // never fetched.
                string xml = $"<item><version>{AppInfo.Version}</version><url>http://127.0.0.1:1/setup.exe</url><args></args></item>";
                field.SetValue(form, new UpdateManager(ServeOnce(xml), new Version(AppInfo.Version)));
                Show(form.button94);
                form.button94.PerformClick();
                // Waits both for the box and for the button to be enabled again, which the handler
                // does when the check ends.
                Assert.True(TestEnv.WaitFor(() => dialogs.Boxes.Count > 0 && form.button94.Enabled));
                Assert.Equal(new[] { "Проверка обновлений | У вас установлена последняя версия программы." }, dialogs.Boxes);
                Assert.EndsWith("Готово", Log(form).Trim());
            }
            finally { dialogs.Dispose(); TestEnv.Close(form); }
        }

        [Fact]
        public void SettingsTabParsecWithoutAutoHotkeyUnchecksAndTheStatusItemsOpenTheirWindows()
        {
            var form = TestEnv.NewMainForm();
            try
            {
                // The check is undone at once, and the log records that Parsec mode is off.
                form.Parsec_chb.Checked = true;
                Assert.False(form.Parsec_chb.Checked);
                Assert.Contains("Режим Parsec для AutoCAD выключен", Log(form));

                // The status labels open Qualit and Prism, and each window must appear exactly
                // once.
                Call(form, "label19_Click");
                Assert.Single(Application.OpenForms.OfType<Qualit>());
                Call(form, "label12_Click");
                Assert.Single(Application.OpenForms.OfType<Prism>());
                // Both windows are copied to a list and then closed, so they do not carry over
                // into later tests.
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f is Qualit || f is Prism).ToList()) f.Close();
            }
            finally { TestEnv.Close(form); }
        }

        // ---- Rules the jobs rest on ----

        [Fact]
        public void UpdateXmlThatDoesNotParseOrIsNewerIsReportedAndRunsNoInstaller()
        {
            var form = TestEnv.NewMainForm();
            var dialogs = new Dialogs();
            try
            {
                foreach (var xml in new[] { "<item><version>3.0", "<item><version>x.y</version><url>u</url></item>", "<item><version>99.0.0.0</version><url>http://127.0.0.1:1/setup.exe</url></item>" })
                {
                    var task = new UpdateManager(ServeOnce(xml), new Version(AppInfo.Version)).CheckForUpdatesAsync();
                    // Waits up to 10 s for each check, and each runs against its own one-shot
                    // server.
                    Assert.True(TestEnv.WaitFor(() => task.IsCompleted, 10000));
                }
                // The first two bodies give error boxes and the third offers an update; the timer
                // closes that box, and no installer is left in the temp folder.
                Assert.Equal(new[] { "Ошибка обновления", "Ошибка обновления", "Доступно обновление" }, dialogs.Boxes.Select(b => b.Split('|')[0].Trim()));
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "TelteVio_Update.exe")));
            }
            finally { dialogs.Dispose(); TestEnv.Close(form); }
        }

        [Fact]
        public void CrsTextThatDoesNotParseLeavesTheWgs84Position()
        {
            var form = TestEnv.NewMainForm();
            try
            {
                var nmea = new NmeaDataProcessor();
                // 39°E lies on the central meridian, so the easting is 500000 to two decimals.
                var local = nmea.TransformCoordinates(45, 39, 100, Tmerc);
                Assert.Equal(500000, local.Item1, 2);
                // A string that does not parse returns the WGS84 position as given, with 39, the
                // second argument, first.
                Assert.Equal(Tuple.Create(39.0, 45.0, 100.0), nmea.TransformCoordinates(45, 39, 100, "+proj=nonsense +foo"));
                Assert.Equal(Tuple.Create(39.0, 45.0, 100.0), nmea.TransformCoordinates(45, 39, 100, "not a crs"));
            }
            finally { TestEnv.Close(form); }
        }
    }
}
