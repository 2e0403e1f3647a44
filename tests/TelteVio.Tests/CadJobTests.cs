/*
 * Drives the main form end to end against an AutoCAD COM object that prints each call it gets to
 * the console. The constructor captures Console output, routes sound to a null ALSA device, copies
 * the code library into the test app-data folder and only then builds the form. Each test connects
 * through the form's connect button, then clicks buttons or feeds GNSS and total-station
 * measurements into the survey. It checks model space entities, the captured command text, labels
 * and the daily log. Waits go through TestEnv.Loop, because the survey and the CAD calls finish
 * asynchronously; Dispose closes the form if still open and restores the original console writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>
    /// The CAD jobs, run from MainForm against the AutoCAD stand-in: entities are read from its
    /// model space, command strings from the "[AutoCAD] ..." lines it prints.
    /// </summary>
    public class CadJobTests : IDisposable
    {
        /// <summary>The stand-in's output; <see cref="OnLine"/> sees each line as it is written (a user at the screen).</summary>
        sealed class Output : StringWriter
        {
            /// <summary>
            /// Starts as a no-op so WriteLine never calls a null delegate; the plane stake-out test
            /// swaps it to react to pick prompts as they are written.
            /// </summary>
            public Action<string> OnLine = line => { };
            /// <summary>
            /// The line is stored before the callback runs, so a callback that reads Out already
            /// sees it.
            /// </summary>
            public override void WriteLine(string value) { base.WriteLine(value); OnLine(value); }
        }

        /// <summary>
        /// Collects everything written to Console during a test; Out reads it back as one string.
        /// </summary>
        readonly Output output = new Output();
        /// <summary>
        /// Saved before the constructor redirects Console, so Dispose can put it back.
        /// </summary>
        readonly TextWriter stdout = Console.Out;
        readonly MainForm form;

        public CadJobTests()
        {
            // Synchronized because the form's worker threads write to Console beside the test
            // thread; the wrapper locks around each write.
            Console.SetOut(TextWriter.Synchronized(output));
            // No sound card here: Mono's SoundPlayer then holds a pool thread for each sound and the
            // survey stalls after a few points. ALSA's null device takes the sounds instead.
            string alsa = Path.Combine(TestEnv.Root, "asound.conf");
            File.WriteAllText(alsa, "pcm.!default { type null }\n");
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", alsa);
            // The code library is read from %APPDATA%/TelteVio/Topolib (Survey.folderPath).
            string lib = Path.Combine(TestEnv.AppData, "Topolib");
            Directory.CreateDirectory(lib);
            // Walks up from the test assembly's folder to the first ancestor holding src/Topolib,
            // so the copy works wherever the build output sits.
            var src = new DirectoryInfo(Path.GetDirectoryName(typeof(TestEnv).Assembly.Location));
            while (!Directory.Exists(Path.Combine(src.FullName, "src", "Topolib"))) src = src.Parent;
            // Copies just these two files, overwriting any left by an earlier test.
            foreach (var f in new[] { "block.txt", "line.txt" })
                File.Copy(Path.Combine(src.FullName, "src", "Topolib", f), Path.Combine(lib, f), true);
            form = TestEnv.NewMainForm();
        }

        public void Dispose()
        {
            // A test that exits through the form itself leaves it disposed, so it is closed only
            // when still open.
            if (!form.IsDisposed) TestEnv.Close(form);
            Console.SetOut(stdout);
        }

        string Out => output.ToString();
        // Read without `dynamic`: Mono's runtime binder is not safe to use beside the queue's worker.
        AcadApplication App => (AcadApplication)(object)form.acadInstance.AcadApp;
        /// <summary>
        /// Read fresh on each use, so a test sees entities added since its last look and follows
        /// ActiveDocument when a new drawing is made.
        /// </summary>
        List<AcadEntity> Entities => App.ActiveDocument.ModelSpace.Cast<AcadEntity>().ToList();
        /// <summary>
        /// Filters by the COM object name, such as AcDbText, AcDbPoint or AcDbPolyline.
        /// </summary>
        List<AcadEntity> Of(string name) => Entities.Where(e => e.ObjectName == name).ToList();

        // A button is clicked as the user does: its tab pages brought to the front first.
        void Click(Control c)
        {
            // Walks every ancestor, so nested tab controls each switch to the page holding the
            // control; PerformClick does nothing on a button that cannot be selected.
            for (var p = c; p.Parent != null; p = p.Parent)
                if (p is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
            // Lets the tab switch and layout messages run before the click.
            TestEnv.Pump(30);
            ((Button)c).PerformClick();
        }

        void Connect()
        {
            Click(form.button4);
            // Waits for both the connection flag and the form's log message, so later steps run on
            // a fully connected form.
            Assert.True(TestEnv.Loop(() => form.acadInstance.IsConnected && form.richTextBoxLog.Text.Contains("CAD подключен")));
        }

        void Gnss(double x, double y, double z, int epochs = 1)
        {
            // Each epoch's task is awaited before the next is sent, so the survey receives them
            // one at a time and in order.
            for (int i = 0; i < epochs; i++)
            {
                var t = form.survey.ProcessGNSSAsync(new GpsData { Quality = 4, LocalX = x, LocalY = y, LocalZ = z, Latitude = 55.5, Longitude = 37.25, Altitude = 160, Altitude_geoid = 14.5, Dist = 0 });
                Assert.True(TestEnv.Loop(() => t.IsCompleted));
            }
        }

        void Ts(double hzRad, double vRad, double dist)
        {
            // Angles are in radians; the code-shot test shoots 10 m with a vertical angle of -π/2
            // and a new horizontal angle each time.
            var t = form.survey.ProcessTSAsync(new TSData(true) { HorizontalAngle = hzRad, VerticalAngle = vRad, Distance = dist });
            Assert.True(TestEnv.Loop(() => t.IsCompleted));
        }

        // save_point ends by clearing Code, so the next shot's code is not wiped by this one.
        bool Recorded(int n) => TestEnv.Loop(() => form.richTextBoxLog.Text.Split('\n').Count(l => l.Contains(" записана: ")) == n && form.Code == "");

        [Fact]
        public void Button4ConnectsToTheStandInAndLoadsTheSymbolLibrary()
        {
            // The default application name must already be in the combo box before connecting.
            Assert.Equal("AutoCAD.Application", form.ComboBox1.Text);
            Connect();
            Assert.Contains("(command \"_.INSERT\" \"" + Path.Combine(TestEnv.AppData, "Topolib", "topolib.dwg"), Out);
            // The (object) cast unboxes the COM variant; INSUNITS comes back as a short.
            Assert.Equal(6, (short)(object)App.ActiveDocument.GetVariable("INSUNITS"));
        }

        [Fact]
        public void Button6RecordsAGnssPointWithLabelsAndTheDailyLogLine()
        {
            Connect();
            form.GNSS_rb.Checked = true;
            // TextBox13 holds the next point number: the point gets 7 and the box then shows 8.
            form.TextBox13.Text = "7";
            Click(form.Button6);
            Gnss(100, 200, 51.8, 3);          // three epochs are averaged (Qualit)
            Assert.True(Recorded(1));
            // Result not asserted: it only waits for the three labels checked just below.
            TestEnv.Loop(() => Of("AcDbText").Count == 3);
            var p = (AcadPoint)Of("AcDbPoint")[0];
            // The recorded height is the GNSS height minus GetTextBox14Value; rounding to 6 places
            // hides floating error.
            Assert.Equal(new[] { 100, 200, 51.8 - form.GetTextBox14Value() }.Select(v => Math.Round(v, 6)), ((double[])(object)p.Coordinates).Select(v => Math.Round(v, 6)));
            // Labels come in the order number, code, height, each on its own layer.
            Assert.Equal(new[] { "rc_Number", "rc_Code", "rc_Height" }, Of("AcDbText").Select(e => e.Layer));
            Assert.Equal("7", ((AcadText)Of("AcDbText")[0]).TextString);
            Assert.Equal("8", form.TextBox13.Text);
            // A code shot (page 1): the log line holds the number, then the code after the geoid height.
            form.button43.Text = "rp7";
            Click(form.button43);
            Gnss(100, 200, 51.8, 3);
            Assert.True(Recorded(2));
            // Read after Recorded(2), so the last line is the code shot's; the file is named by
            // today's date.
            string log = File.ReadAllLines(Path.Combine(TestEnv.AppData, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log")).Last();
            // Fields in order: type, number, X, Y, height minus GetTextBox14Value, latitude,
            // longitude, altitude minus the same value, geoid height, code, an empty field, Dist.
            Assert.Equal($"GNSS,8,100.000,200.000,{51.8 - form.GetTextBox14Value():F3},55.5,37.25,{160 - form.GetTextBox14Value()},14.5,rp7,,0", log);
        }

        [Fact]
        public void Button44TakesTheActiveDrawingAfterANewOne()
        {
            Connect();
            // Held so the test can show the point went to the new drawing and not to this one.
            var first = App.ActiveDocument;
            Click(form.Button34);                              // new drawing
            Assert.True(TestEnv.Loop(() => App.ActiveDocument != first));
            Click(form.Button44);
            form.GNSS_rb.Checked = true;
            Click(form.Button6);
            Gnss(100, 200, 51.8, 3);
            Assert.True(Recorded(1));
            Assert.Single(Of("AcDbPoint"));
            // Nothing was drawn into the first document after Button44.
            Assert.Empty(first.ModelSpace.Cast<AcadEntity>());
        }

        [Fact]
        public void CodeButtonsDrawBlockLineAndMultilineAndLcEndsTheLine()
        {
            Connect();
            // Total-station shots; checkBox3 turns on the code library that supplies the layer and
            // block names asserted below.
            form.TS_check.Checked = true;
            form.checkBox3.Checked = true;   // code library
            // Each shot sets a page button's code and attribute, clicks it, shoots, and waits
            // until one more point record is logged and Code is cleared.
            void Shot(Button b, string code, TextBox atr, string a, double hz)
            {
                b.Text = code; atr.Text = a;
                // Counted before the click; with one log record per point, the log must then show
                // n + 1 records.
                int n = Of("AcDbPoint").Count;
                Click(b);
                Ts(hz, -Math.PI / 2, 10);
                Assert.True(Recorded(n + 1), code + " " + a);
                Assert.Equal("", form.Code);
            }
            Shot(form.button43, "tree", form.textBox28, "", 0);                // page 1
            Shot(form.button59, "line", form.textBox41, "new fence", 0.5);     // page 2
            Shot(form.button60, "line", form.textBox42, "", 1.0);              // page 3
            Shot(form.button57, "line", form.textBox39, "closed", 1.5);        // page 4
            Shot(form.button77, "line", form.textBox59, "", 2.0);              // page 5: a new line
            Shot(form.Button9, "line", form.TextBox1, "new road", 2.5);        // page 6
            Shot(form.button77, "line", form.textBox59, "", 3.0);              // goes on with the road, not the open line
            // The code tree becomes exactly one block reference, tree_дерево.
            Assert.Equal("tree_дерево", ((AcadBlockReference)Of("AcDbBlockReference").Single()).Name);
            var lines = Of("AcDbPolyline").Cast<AcadLWPolyline>().ToList();
            // The closed fence and the line begun on page 5; the road is a multiline instead.
            Assert.Equal(2, lines.Count);
            Assert.Equal("fence_забор", lines[0].Layer);
            Assert.True(lines[0].Closed);
            Assert.Equal(2 * 4, ((double[])(object)lines[0].Coordinates).Length);   // new, add, close: 3 shots + the start twice
            Assert.Equal("road_дорога", Of("AcDbMline").Single().Layer);
            // Multiline coordinates are x, y, z triples, so 3 * 3 means three vertices.
            Assert.Equal(3 * 3, ((double[])(object)((AcadMLine)Of("AcDbMline").Single()).Coordinates).Length);
            // Total-station records reach the daily log too, marked TS.
            Assert.Contains("TS,", File.ReadAllText(Path.Combine(TestEnv.AppData, "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log")));
        }
        [Fact]
        public void Button93SurveysByDistanceUntilButton21()
        {
            Connect();
            form.GNSS_rb.Checked = true;
            // The distance is set in the dialog of a right click on button93; a comma is a decimal point.
            TestEnv.OnForm<Form>(d =>
            {
                d.Controls.OfType<TextBox>().Single().Text = "4,5";
                d.AcceptButton.PerformClick();
            }, d => d.Text == "Расстояние для Автозаписи в метрах.");
            // OnMouseDown is protected, so reflection raises the right-button press that opens the
            // distance dialog.
            typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form.button93, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
            Assert.Equal(4.5, form.survey.autosurv_dist);
            Click(form.button93);
            Gnss(10, 0, 50, 3);
            Assert.True(Recorded(1));
            Gnss(12, 0, 50, 3);                // 2 m from the last point: not recorded
            // 6 m from the point at x = 10, more than 4.5, so it is recorded.
            Gnss(16, 0, 50, 3);
            Assert.True(Recorded(2));
            Click(form.Button21);
            // Both the auto-survey and survey flags must drop before another position is sent.
            Assert.True(TestEnv.Loop(() => !form.survey.autosurv_ison && !form.survey.SurvFlag));
            Gnss(30, 0, 50, 3);
            // Gives any late recording time to appear, so the check below proves nothing was added
            // after the stop.
            TestEnv.Pump(300);
            // Only x = 10 and 16 were drawn: 12 was too close and 30 came after the stop.
            Assert.Equal(new[] { 10.0, 16.0 }, Of("AcDbPoint").Select(e => ((double[])(object)((AcadPoint)e).Coordinates)[0]));
        }

        [Fact]
        public void OfficeModeStartsTheInteractiveCommandOnTheCodesLayer()
        {
            Connect();
            // In office mode a code button starts an interactive command on the code's layer
            // instead of recording a measured point.
            form.Office.Checked = true;
            form.checkBox3.Checked = true;
            foreach (var (code, atr) in new[] { ("tree", ""), ("line", "new fence"), ("line", "new road") })
            {
                form.button43.Text = code; form.textBox28.Text = atr;
                Click(form.button43);
                // No measurement follows, so a fixed pump replaces waiting for a log record.
                TestEnv.Pump(300);
            }
            Assert.Contains("SendCommand \"(command \"_.INSERT\" \"tree_дерево\"", Out);
            Assert.Contains("SendCommand \"_pline \"", Out);
            Assert.Contains("SendCommand \"_.mline \"", Out);
            // Layers.Item finds the road layer, so it was created for the multiline command.
            Assert.Equal("road_дорога", App.ActiveDocument.Layers.Item("road_дорога").Name);
            Assert.Empty(Entities);             // the user draws; nothing is recorded
        }

        [Fact]
        public void CadButtonsSendTheirCommands()
        {
            Connect();
            var doc = App.ActiveDocument;
            Click(form.Button24);                              // zoom in
            // Waits for VIEWSIZE to fall below 9 after zoom in.
            Assert.True(TestEnv.Loop(() => (double)(object)doc.GetVariable("VIEWSIZE") < 9));
            double size = (double)(object)doc.GetVariable("VIEWSIZE");
            Click(form.Button23);
            Assert.True(TestEnv.Loop(() => (double)(object)doc.GetVariable("VIEWSIZE") > size));
            // VIEWCTR is x, y; index 1 is y.
            double y = ((double[])(object)doc.GetVariable("VIEWCTR"))[1];
            Click(form.Button28);                              // pan up
            Assert.True(TestEnv.Loop(() => ((double[])(object)doc.GetVariable("VIEWCTR"))[1] > y));
            // The front view looks from the south: the view direction points from the target to -Y.
            var front = form.survey.SetFrontView();
            Assert.True(TestEnv.Loop(() => front.IsCompleted && ((double[])(object)doc.GetVariable("VIEWDIR"))[1] < 0));
            // The buttons are just clicked; their commands are checked afterwards as a set, not in
            // click order.
            foreach (var b in new[] { form.Button32, form.Button29, form.Button31, form.button5, form.button7, form.Button30,
                form.Button34, form.Button35, form.Button37, form.Button36, form.Button47, form.Button46, form.Button39,
                form.Button33, form.button19, form.button27, form.button20, form.top_view, form.Button41, form.Button44, form.Button38, form.Button42 })
                Click(b);
            // Each string must appear right after SendCommand " in the captured output; the cmd
            // message names the one missing on failure.
            foreach (var cmd in new[] { "'_pan ", "_open ", "_qsave ", "_saveas ", "_UNDO 1 ", "_mredo 1 ", "'_OSNAP ", "\\n", "PICKAUTO 1 ", "PICKAUTO 0 ", "_-VIEW _TOP " })
                Assert.True(TestEnv.Loop(() => Out.Contains("SendCommand \"" + cmd)), cmd);
            // New drawing and close go through Documents.Add and Close rather than SendCommand.
            Assert.True(TestEnv.Loop(() => Out.Contains("Documents.Add") && Out.Contains("[AutoCAD] Close ")));
            // button18 closes the form, so Dispose then skips closing it.
            Click(form.button18);
            Assert.True(TestEnv.Loop(() => form.IsDisposed));
        }

        [Fact]
        public void LiveMapDrawsTheRoverAndButton25ClearsIt()
        {
            Connect();
            form.GNSS_rb.Checked = true;
            Click(form.Button26);
            Gnss(100, 200, 50, 2);
            // After two epochs the model space holds one rover block and one text.
            Assert.True(TestEnv.Loop(() => Of("AcDbBlockReference").Count == 1 && Of("AcDbText").Count == 1));
            Click(form.Button25);
            // Waits for the form's cleared-map message in the captured output before checking that
            // model space is empty.
            Assert.True(TestEnv.Loop(() => Out.Contains("Карта полностью очищена")));
            Assert.Empty(Entities);
        }

        [Fact]
        public void Button22StakesOutThePickedPointWithTheDeviationLabels()
        {
            Connect();
            form.GNSS_rb.Checked = true;
            form.comboBox2.Text = "Точка";
            Click(form.Button22);    // the stand-in's pick answers the view centre (6, 4.5)
            // Set once the pick is taken and stake-out starts.
            Assert.True(TestEnv.Loop(() => form.stake_point_flag));
            Gnss(9, 8.5, 1.25, 2);
            // From the pick (6, 4.5) to (9, 8.5) is 3 by 4, so Label10 shows 5.000.
            Assert.True(TestEnv.Loop(() => form.Label10.Text == "5.000"));
            // Label18 carries a sign; only its magnitude is compared with the height minus
            // GetTextBox14Value minus the staked height.
            Assert.Equal(Math.Abs(1.25 - form.GetTextBox14Value() - form.survey.stake_coord[2]).ToString("0.000"), form.Label18.Text.TrimStart('+', '-'));
        }

        [Fact]
        public void Button22StakesOutTheNearestLineInTheWindowWithCheckBox5()
        {
            Connect();
            form.GNSS_rb.Checked = true;
            // A 12 m line on y = 0, added straight to model space so the search of the view finds
            // it.
            App.ActiveDocument.ModelSpace.AddLine(new[] { 0.0, 0, 0 }, new[] { 12.0, 0, 0 });   // inside the view
            form.comboBox2.Text = "Линия";
            form.checkBox5.Checked = true;
            Click(form.Button22);
            Assert.True(TestEnv.Loop(() => form.stake_line_flag));
            Gnss(4, 3, 1.25, 2);
            // (4, 3) is 3 m from y = 0 with its foot (4, 0) inside the line, so Label10 shows
            // 3.000.
            Assert.True(TestEnv.Loop(() => form.Label10.Text == "3.000"), form.Label10.Text);
        }

        [Fact]
        public void Button22StakesOutThePlaneOfThreePickedPoints()
        {
            Connect();
            form.GNSS_rb.Checked = true;
            // The user clicks (6, 4.5), then (16, 4.5), then (6, 14.5): the view is moved after each pick.
            var next = new Queue<double[]>(new[] { new[] { 16.0, 4.5 }, new[] { 6.0, 14.5 } });
            // Each GetPoint prompt moves the view centre to the next point, because a pick answers
            // with the centre; the first pick takes the starting centre.
            output.OnLine = line => { if (line.Contains("GetPoint") && next.Count > 0) App.ActiveDocument.SetVariable("VIEWCTR", next.Dequeue()); };
            form.comboBox2.Text = "Плоск.";
            // Answers the construction-type dialog with its three-point button once it opens.
            TestEnv.OnForm<Form>(d => d.Controls.OfType<Button>().First(b => b.Text == "3 точки").PerformClick(), d => d.Text == "Выберите тип построения");
            Click(form.Button22);
            // Longer wait: a dialog and three picks come first.
            Assert.True(TestEnv.Loop(() => form.stake_plan_flag, 8000));
            // (8, 6) is 1.5 m from the side y = 4.5, 2 m from x = 6 and about 4.6 m from the long
            // side.
            Gnss(8, 6, 1.25, 2);
            // Inside the triangle: 1.5 m to its nearest side, the height above the plane in Label18.
            Assert.True(TestEnv.Loop(() => form.Label10.Text.TrimStart('-') == "1.500"), form.Label10.Text);
            // The expected height above the plane is the GNSS height minus GetTextBox14Value, so
            // the plane lies at zero height under (8, 6).
            Assert.Equal(Math.Abs(1.25 - form.GetTextBox14Value()).ToString("0.000"), form.Label18.Text.TrimStart('+', '-'));
        }
    }
}
