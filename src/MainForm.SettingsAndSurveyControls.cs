/*
 * Saves and restores the main form's settings in a key=value text file, shuts down devices and
 * background tasks when the form closes, and lists coordinate-system files. It also forwards the
 * survey, map, stakeout and CAD buttons to the survey object and the tacheometer or GNSS devices.
 * SaveSettings writes every key from scratch and LoadSettings reads back the keys it recognises.
 * SaveTheme rewrites only the two theme lines. The survey flags, mapflag, coomand_dist, Code and
 * Atribute are shared state that these handlers set before starting a measurement. The *_update
 * and *_text methods can be called from any thread; each one moves its label change onto the UI
 * thread before touching the control.
 */
using System.Windows.Forms;
using System.Drawing;
using TelteVio.Devices;
using System.IO;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace TelteVio
{
    public partial class MainForm : Form
    {





        /// <summary>
        /// Restores the form state from the settings file written by SaveSettings or SaveTheme. If
        /// the file is missing, the method returns at once and the Qualit settings are not loaded
        /// either.
        /// </summary>
        private void LoadSettings()
        {

            if (!File.Exists(SettingsFilePath)) return;

            // Each non-blank line holds one setting. Keys that are not listed below are skipped
            // without any message.
            string[] settings = File.ReadAllLines(SettingsFilePath);
            foreach (string line in settings)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;

                // The line is split only at the first '=', so a value may itself contain '='. For
                // example, "label1.Text=a=b" gives the key "label1.Text" and the value "a=b".
                string[] parts = line.Split(new[] { '=' }, 2);
                // A line with no '=' at all gives one part and is ignored.
                if (parts.Length != 2) continue;

                string key = parts[0];
                string value = parts[1];

                // Each line has its own try block. A value that fails to parse loses only that one
                // setting, and the loop goes on to the next line.
                try
                {
                    if (key == "station")
                    {
                        // The station needs exactly three comma-separated numbers in invariant
                        // format, such as "100.5,200,35.2". Any other count leaves the station
                        // array as it was. If one number fails to parse, the coordinates assigned
                        // before it stay changed.
                        var coords = value.Split(',');
                        if (coords.Length == 3)
                        {
                            station[0] = double.Parse(coords[0], CultureInfo.InvariantCulture);
                            station[1] = double.Parse(coords[1], CultureInfo.InvariantCulture);
                            station[2] = double.Parse(coords[2], CultureInfo.InvariantCulture);
                        }
                    }
                    else if (key == "ts_hi")
                    {
                        // Parsed with the current culture, the same culture SaveSettings uses when
                        // it writes this value. The station coordinates are the exception: they
                        // use the invariant culture.
                        ts_hi = double.Parse(value);
                    }
                    else if (key == "imu_glas_DeltaAngleZ")
                    {
                        imu_glas_DeltaAngleZ = double.Parse(value);
                    }
                    else if (key == "autosurv_dist")
                    {
                        survey.autosurv_dist = double.Parse(value);
                    }
                    else if (key == "dopuskstake_dist")
                    {
                        survey.dopuskstake_dist = double.Parse(value);
                    }
                    else if (key == "checkBox6.Checked")
                    {
                        // bool.Parse accepts the "True" and "False" text that bool interpolation
                        // produces in SaveSettings.
                        checkBox6.Checked = bool.Parse(value);
                    }
                    else if (key == "GNSS_rb.Checked")
                    {
                        GNSS_rb.Checked = bool.Parse(value);
                    }
                    else if (key == "TS_check.Checked")
                    {
                        TS_check.Checked = bool.Parse(value);
                    }
                    else if (key == "Office.Checked")
                    {
                        Office.Checked = bool.Parse(value);
                    }
                    else if (key == "RadioButton5.Checked")
                    {
                        RadioButton5.Checked = bool.Parse(value);
                    }
                    else if (key == "RadioButton6.Checked")
                    {
                        RadioButton6.Checked = bool.Parse(value);
                    }
                    else if (key == "RadioButton3.Checked")
                    {
                        RadioButton3.Checked = bool.Parse(value);
                        // The theme is switched only when this key is true. With the pair that
                        // SaveSettings or SaveTheme writes, exactly one of RadioButton3 and
                        // RadioButton4 triggers SwitchTheme.
                        if (bool.Parse(value))
                        {
                            SwitchTheme(true);
                        }
                    }
                    else if (key == "RadioButton4.Checked")
                    {
                        RadioButton4.Checked = bool.Parse(value);
                        // A true RadioButton4 selects the other theme by calling
                        // SwitchTheme(false). If both keys were somehow true, the line that comes
                        // later in the file wins.
                        if (bool.Parse(value))
                        {
                            SwitchTheme(false);
                        }
                    }
                    else if (key == "checkBox3.Checked")
                    {
                        checkBox3.Checked = bool.Parse(value);
                    }
                    else if (key == "checkBox2.Checked")
                    {
                        checkBox2.Checked = bool.Parse(value);
                    }
                    else if (key == "filesSC_ComboBox.Text")
                    {
                        // Combo box and label texts are restored exactly as written, with no check
                        // against the combo's item list.
                        filesSC_ComboBox.Text = value;
                    }
                    else if (key == "ComboBox1.Text")
                    {
                        ComboBox1.Text = value;
                    }
                    else if (key == "TS_mode.Text")
                    {
                        TS_mode.Text = value;
                    }
                    else if (key == "label1.Text")
                    {
                        label1.Text = value;
                    }
                    else if (key == "TabPage5.Text")
                    {
                        TabPage5.Text = value;
                    }
                    else if (key == "TabPage6.Text")
                    {
                        TabPage6.Text = value;
                    }
                    else if (key == "TabPage7.Text")
                    {
                        TabPage7.Text = value;
                    }
                    else if (key == "TabPage9.Text")
                    {
                        TabPage9.Text = value;
                    }
                    else if (key == "TabPage11.Text")
                    {
                        TabPage11.Text = value;
                    }
                    else if (key == "TabPage12.Text")
                    {
                        TabPage12.Text = value;
                    }



                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error loading setting {key}: {ex.Message}");
                }
            }
            // A fresh Qualit instance loads its own settings, and only after this file has been
            // read.
            var qualit = new Qualit();
            qualit.LoadSettings();



        }



        /// <summary>
        /// Builds the whole settings file in memory and writes it in a single call, replacing any
        /// earlier contents. Qualit then saves its own settings separately.
        /// </summary>
        private void SaveSettings()
        {
            var settings = new List<string>();



            // The station is written in invariant format. A comma decimal separator would turn the
            // three comma-separated coordinates into more than three parts, and LoadSettings would
            // then skip the station.
            settings.Add($"station={station[0].ToString(CultureInfo.InvariantCulture)},{station[1].ToString(CultureInfo.InvariantCulture)},{station[2].ToString(CultureInfo.InvariantCulture)}");
            // These numbers use the current culture, matching the double.Parse calls in
            // LoadSettings.
            settings.Add($"ts_hi={ts_hi}");
            settings.Add($"imu_glas_DeltaAngleZ={imu_glas_DeltaAngleZ}");

            settings.Add($"autosurv_dist={survey.autosurv_dist}");
            settings.Add($"dopuskstake_dist={survey.dopuskstake_dist}");

            settings.Add($"GNSS_rb.Checked={GNSS_rb.Checked}");
            settings.Add($"TS_check.Checked={TS_check.Checked}");
            settings.Add($"Office.Checked={Office.Checked}");
            settings.Add($"RadioButton5.Checked={RadioButton5.Checked}");
            settings.Add($"RadioButton6.Checked={RadioButton6.Checked}");
            // RadioButton3 is written before RadioButton4, and LoadSettings applies the theme in
            // file order.
            settings.Add($"RadioButton3.Checked={RadioButton3.Checked}");
            settings.Add($"RadioButton4.Checked={RadioButton4.Checked}");
            settings.Add($"checkBox3.Checked={checkBox3.Checked}");
            settings.Add($"checkBox2.Checked={checkBox2.Checked}");
            settings.Add($"checkBox6.Checked={checkBox6.Checked}");

            settings.Add($"filesSC_ComboBox.Text={filesSC_ComboBox.Text}");
            settings.Add($"ComboBox1.Text={ComboBox1.Text}");
            settings.Add($"TS_mode.Text={TS_mode.Text}");
            settings.Add($"label1.Text={label1.Text}");

            settings.Add($"TextBox14.Text={TextBox14.Text}");       // Мин расст с рейки
            settings.Add($"TextBox32.Text={TextBox32.Text}");       // Вр для сглаж QC
            settings.Add($"TextBox13.Text={TextBox13.Text}");       // Время для замера QC
            settings.Add($"TextBox10.Text={TextBox10.Text}");       // Мин расст с рейки 
            settings.Add($"TextBox11.Text={TextBox11.Text}");




            settings.Add($"TabPage5.Text={TabPage5.Text}");
            settings.Add($"TabPage6.Text={TabPage6.Text}");
            settings.Add($"TabPage7.Text={TabPage7.Text}");
            settings.Add($"TabPage9.Text={TabPage9.Text}");
            settings.Add($"TabPage11.Text={TabPage11.Text}");
            settings.Add($"TabPage12.Text={TabPage12.Text}");



            // The file is overwritten completely, so theme lines written earlier by SaveTheme are
            // replaced by the current radio-button states.
            File.WriteAllLines(SettingsFilePath, settings);



            var qualit = new Qualit();
            qualit.SaveSettings();
        }

        /// <summary>
        /// Persists only the theme choice and leaves every other line of the settings file
        /// unchanged. For isLightTheme = true it ends the file with "RadioButton3.Checked=True" and
        /// "RadioButton4.Checked=False". If the file does not exist, it is created holding just
        /// these two lines.
        /// </summary>
        private void SaveTheme(bool isLightTheme)
        {
            // The existing lines are read first so that the rewrite keeps them.
            var settings = File.Exists(SettingsFilePath)
                ? File.ReadAllLines(SettingsFilePath).ToList()
                : new List<string>();

            // Удаляем существующие настройки темы
            settings.RemoveAll(line => line.StartsWith("RadioButton3.Checked=") || line.StartsWith("RadioButton4.Checked="));

            // Добавляем новые настройки
            settings.Add($"RadioButton3.Checked={isLightTheme}");
            // The two values are always opposites, so LoadSettings calls SwitchTheme exactly once
            // for them.
            settings.Add($"RadioButton4.Checked={!isLightTheme}");

            File.WriteAllLines(SettingsFilePath, settings);
        }


        /// <summary>
        /// Shuts down in a fixed order: save settings first, then stop helpers, cancel and wait for
        /// the data tasks, and dispose the serial links last. Any exception is logged and nothing
        /// cancels the close, so the form still closes.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                LogEvent("Начало закрытия формы...");

                // Сохраняем настройки перед закрытием
                SaveSettings();
                // appSettings, voice and _ahkManager are called with ?., so a null one is skipped.
                appSettings?.SaveSettings(Controls);
                voice?.Dispose();
                // The timer is stopped before the background tasks are cancelled.
                programLaunchTimer.Stop();
                _ahkManager?.Dispose();
                // Отмена корректной остановки задач
                _gnssNtripCancellationTokenSource?.Cancel();
                // Cancellation is only requested here. The tasks stop when they next check their
                // tokens, which is why the code below waits.
                _tsCancellationTokenSource?.Cancel();
                LogEvent("Задачи отменены, ожидание завершения...");

                // Дождаться завершения задач
                try
                {
                    // Only tasks that exist and are still running are collected, so WaitAll is
                    // never given a null task.
                    var tasksToWait = new List<Task>();

                    if (_gnssNtripDataProcessingTask != null && !_gnssNtripDataProcessingTask.IsCompleted)
                        tasksToWait.Add(_gnssNtripDataProcessingTask);

                    if (_tsDataProcessingTask != null && !_tsDataProcessingTask.IsCompleted)
                        tasksToWait.Add(_tsDataProcessingTask);

                    if (tasksToWait.Count > 0)
                    {
                        // Blocks the UI thread until both listed tasks finish or five seconds
                        // pass, whichever happens first.
                        Task.WaitAll(tasksToWait.ToArray(), TimeSpan.FromSeconds(5)); // Ожидание с тайм-аутом
                        LogEvent("Задачи завершены.");
                    }
                    else
                    {
                        LogEvent("Нет активных задач для ожидания.");
                    }
                }
                catch (AggregateException aggEx)
                {
                    // WaitAll throws an AggregateException when a listed task faults or is
                    // cancelled. Flatten merges nested aggregates before the message is logged.
                    LogEvent("Ошибка при завершении задач: " + aggEx.Flatten().Message);
                }
                catch (Exception ex)
                {
                    LogEvent("Ошибка при ожидании задач: " + ex.Message);
                }

                LogEvent("Закрытие соединений...");

                // Закрытие последовательных портов
                serialGnss?.Dispose();
                // The serial links are disposed only after the wait, so the tasks have had up to
                // five seconds to react to cancellation first.
                serialTS?.Dispose();

                LogEvent("Соединения закрыты, завершение закрытия формы...");
            }
            catch (Exception ex)
            {
                LogEvent("Критическая ошибка при закрытии формы: " + ex.Message);
            }
        }


        // Асинхронный метод для подключения с сохранёнными настройками

        private async Task ConnectSavedSettings()
        {

            // Each link is reopened with its stored settings only when its flag reports it as
            // connected. The serial call is synchronous, while the NTRIP connection is awaited.
            if (serialGnss.IsSerialPortConnected)
            {
                serialGnss.ConnectSerialPort(serialGnss.SerialPortSettings);
            }

            if (serialGnss.IsNtripConnected)
            {
                await serialGnss.ConnectNtrip(serialGnss.NtripSettings);
            }
        }






        /// <summary>
        /// Fills filesSC_ComboBox with the coordinate-system files found in the Coord_Systems
        /// folder under appDataPath. Items are appended to whatever the combo already holds.
        /// </summary>
        private void LoadProj4Files()
        {
            // Путь к папке с файлами систем координат
            string folderPath = Path.Combine(appDataPath, "Coord_Systems");
            if (Directory.Exists(folderPath))
            {
                // GetFiles runs once for each extension pattern, and the matches are merged into
                // one list.
                var extensions = new[] { "*.proj4", "*.proj", "*.xml", "*.sp", "*.prj", "*.wkt", "*.txt" };
                var files = new List<string>();

                foreach (var ext in extensions)
                {
                    var matchedFiles = Directory.GetFiles(folderPath, ext);
                    files.AddRange(matchedFiles);
                }

                // Every path shares the same folder, so sorting the full paths orders the names
                // shown in the combo box.
                files.Sort();

                foreach (var file in files)
                {
                    var fileName = Path.GetFileName(file);
                    filesSC_ComboBox.Items.Add(fileName);
                }

                Console.WriteLine($"Найдено файлов систем координат: {files.Count}");
            }
            else
            {
                // When the folder is missing, only this message appears and the combo box is left
                // unchanged.
                MessageBox.Show("Папка с файлами .proj4 не найдена.");
            }
        }

        /// <summary>
        /// Reads the whole selected file as a projection string. The string goes both to serialGnss
        /// and to the form's ProjString field, so the two always hold the same text.
        /// </summary>
        private void filesSC_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string fileName = filesSC_ComboBox.SelectedItem.ToString();
            string filePath = Path.Combine(appDataPath, "Coord_Systems", fileName);

            // The file can be deleted after the list was built, so its existence is checked again
            // here.
            if (File.Exists(filePath))
            {
                string ProjString = File.ReadAllText(filePath);
                serialGnss.SetProjString(ProjString);
                this.ProjString = ProjString;
            }
            else
            {
                MessageBox.Show("Файл не найден.");
            }
        }

        /// <summary>
        /// Starts a survey measurement with no object code and no attribute.
        /// </summary>
        public async void Button6_Click(object sender, EventArgs e)
        {
            surv("", "");
        }



        private void Label3_Click(object sender, EventArgs e)
        {

        }

        private void lblStatus_Click(object sender, EventArgs e)
        {

        }





        /// <summary>
        /// Stops surveying. It turns off auto-survey, clears both the survey's and the form's
        /// SurvFlag, and refreshes the survey commands. When a tacheometer is in use it also stops
        /// the measurement. The colour of button93 is copied from Button38.
        /// </summary>
        public async void Button21_Click(object sender, EventArgs e)
        {
            button93.ForeColor = Button38.ForeColor;
            survey.autosurv_ison = false;
            survey.SurvFlag = false;
            SurvFlag = false;
            await survey.command_Update();

            if (TS_check.Checked && IsTacheometerAvailable)
            {
                try
                {
                    // coomand_dist is reset before StopMeasureAsync is called. A failure to stop
                    // is only logged.
                    coomand_dist = 0;
                    await CurrentTacheometer.StopMeasureAsync();
                    LogEvent("Остановка измерений");
                }
                catch (Exception ex) { LogEvent($"Ошибка измерения: {ex.Message}"); }
            }
        }

        private void Label5_Click(object sender, EventArgs e)
        {

        }





        // Метод для получения значения из TextBox14
        public double GetTextBox14Value()
        {
            // Parsed with the current culture. Empty or unparsable text gives 0.0, for example
            // "abc" returns 0.0.
            if (double.TryParse(TextBox14.Text, out double value))
            {
                return value;
            }
            else
                return 0.0;
        }

        /// <summary>
        /// Works the same way as GetTextBox14Value: unparsable text in TextBox32 gives 0.0.
        /// </summary>
        public double GetTextBox32Value()
        {
            if (double.TryParse(TextBox32.Text, out double value))
            {
                return value;
            }
            else
                return 0.0;
        }

        /// <summary>
        /// Lets through only digits and control keys such as Backspace, so no sign or decimal point
        /// can be typed. Pasted text does not pass through KeyPress.
        /// </summary>
        private void TextBox13_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Keeps the text a positive whole number. An empty box is allowed for the moment so that
        /// the user can clear it and type again.
        /// </summary>
        private void TextBox13_TextChanged(object sender, EventArgs e)
        {
            var textBox = (TextBox)sender;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                return;
            }
            // Invalid text loses its last character. Setting Text fires this handler again, so
            // trimming repeats until the text is valid. For example, "99999999999" overflows int
            // and is trimmed to "9999999999", which is trimmed again to "999999999". A single "0"
            // is trimmed to "".
            if (!int.TryParse(textBox.Text, out int value) || value <= 0)
            {
                textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
                // Puts the caret back at the end after the trim, because replacing Text moves it.
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        /// <summary>
        /// Allows digits, control keys, one leading '-' and one '.'. For example, "-1.5" can be
        /// typed, while "1-" and a second point in "1.2." are refused.
        /// </summary>
        private void TextBox32_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '-' && e.KeyChar != '.')
            {
                e.Handled = true;
            }

            // The minus check looks at the text length, not the caret position, so '-' is accepted
            // only while the box is empty.
            if (e.KeyChar == '-' && ((TextBox)sender).Text.Length > 0)
            {
                e.Handled = true;
            }
            if (e.KeyChar == '.' && ((TextBox)sender).Text.Contains("."))
            {
                e.Handled = true;
            }

        }
        /// <summary>
        /// Applies the same keystroke rules as TextBox32_KeyPress, here for TextBox14.
        /// </summary>
        private void TextBox14_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '-' && e.KeyChar != '.')
            {
                e.Handled = true;
            }

            if (e.KeyChar == '-' && ((TextBox)sender).Text.Length > 0)
            {
                e.Handled = true;
            }
            if (e.KeyChar == '.' && ((TextBox)sender).Text.Contains("."))
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// Each of the buttons Button9 to Button17 starts a survey. Its caption is the object code
        /// and TextBox1 to TextBox9, taken in the same order, supplies the attribute.
        /// </summary>
        private void Button9_Click(object sender, EventArgs e)
        {
            surv(Button9.Text, TextBox1.Text);
        }

        private void Button10_Click(object sender, EventArgs e)
        {
            surv(Button10.Text, TextBox2.Text);
        }

        private void Button11_Click(object sender, EventArgs e)
        {
            surv(Button11.Text, TextBox3.Text);
        }

        private void Button12_Click(object sender, EventArgs e)
        {
            surv(Button12.Text, TextBox4.Text);
        }

        private void Button13_Click(object sender, EventArgs e)
        {
            surv(Button13.Text, TextBox5.Text);
        }

        private void Button14_Click(object sender, EventArgs e)
        {
            surv(Button14.Text, TextBox6.Text);
        }

        private void Button15_Click(object sender, EventArgs e)
        {
            surv(Button15.Text, TextBox7.Text);
        }

        private void Button16_Click(object sender, EventArgs e)
        {
            surv(Button16.Text, TextBox8.Text);
        }

        private void Button17_Click(object sender, EventArgs e)
        {
            surv(Button17.Text, TextBox9.Text);
        }

        /// <summary>
        /// Starts map mode. This requires a connected CAD instance. It sets survey.mapflag and then
        /// starts a tacheometer distance measurement, a GNSS laser measurement, or both, depending
        /// on the checked modes.
        /// </summary>
        public async void Button26_Click(object sender, EventArgs e)
        {
            if (acadInstance != null && acadInstance.IsConnected)
            {

                survey.mapflag = true;
                if (TS_check.Checked && IsTacheometerAvailable)
                {

                    // coomand_dist is reset and the form's own mapflag is set, but only on the
                    // tacheometer path.
                    coomand_dist = 0;
                    mapflag = true;
                    try
                    {
                        await CurrentTacheometer.MeasureDistanceAsync(); LogEvent("Измерение расстояния запущено");
                    }
                    catch (Exception ex) { LogEvent($"Ошибка измерения: {ex.Message}"); }
                }
                if (GNSS_rb.Checked)
                {
                    if (laser_chek.Checked)
                    {
                        try
                        {
                            var deviceManager = DeviceManager.Instance;
                            // Takes the first registered "GNSS" device. If there is none, or it is
                            // not a UniversalGnss, gnssDevices is null. The call below then
                            // throws, and the catch logs the error.
                            var gnssDevices = deviceManager.GetDevicesByType("GNSS").FirstOrDefault() as UniversalGnss;
                            await gnssDevices.Laser_Mesure(); LogEvent("Измерение Лазером запущено");
                        }
                        catch (Exception ex) { LogEvent($"Ошибка измерения Лазером: {ex.Message}"); }
                    }
                }
            }
            else
                MessageBox.Show("Сначала подключите CAD-систему и Чертёж на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);



        }





        /// <summary>
        /// Leaves map mode. It clears survey.mapflag, awaits kill_map and then command_Update, and
        /// stops any tacheometer measurement that is running.
        /// </summary>
        public async void Button25_Click(object sender, EventArgs e)
        {
            survey.mapflag = false;
            await survey.kill_map();
            await survey.command_Update();

            if (TS_check.Checked && IsTacheometerAvailable)
            {
                try { coomand_dist = 0; await CurrentTacheometer.StopMeasureAsync(); LogEvent("Остановка измерений"); }

                catch (Exception ex) { LogEvent($"Ошибка: {ex.Message}"); }
            }
        }


        /// <summary>
        /// Toggles the voice component: it stops it when running and starts it otherwise.
        /// </summary>
        private void Button3_Click(object sender, EventArgs e)
        {
            if (voice.IsRunning)
            {
                voice.Stop();
            }
            else
            {
                voice.Start();
            }
        }

        /// <summary>
        /// Stops voice input whenever the form loses activation.
        /// </summary>
        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            if (voice != null && voice.IsRunning)
            {
                Console.WriteLine("MainForm_Deactivate");
                // Deactivate is raised on the UI thread, so Invoke runs the stop at once, before
                // the handler returns.
                this.Invoke((MethodInvoker)(() =>
                {
                    voice.Stop();

                }));
            }
        }

        /// <summary>
        /// Replaces Button3's icon with a copy of the headset resource tinted with the given
        /// colour. Each call creates a new image.
        /// </summary>
        public void voice_color(Color isRunning)
        {
            Image originalButton3Image = Properties.Resources.B_headset_3917617__3_;

            if (originalButton3Image != null)
            {
                Image coloredImageRunning = ThemeManager.ColorizeIcon(originalButton3Image, isRunning, 50);
                Button3.Image = coloredImageRunning;
            }
        }

        public void voice_focus()
        {
            Button3.Focus();

        }

        public void Button24_Click(object sender, EventArgs e)
        {
            survey.command_in();
        }

        public void Button23_Click(object sender, EventArgs e)
        {
            survey.command_out();
        }

        /// <summary>
        /// Awaits three steps in order: kill_map, bringing the CAD window to the front, and an
        /// interactive zoom to a chosen point. Without a connected CAD instance it only shows an
        /// error.
        /// </summary>
        public async void Button30_Click(object sender, EventArgs e)
        {
            if (acadInstance != null && acadInstance.IsConnected)
            {
                LogEvent("Укажите точку центрирования...");
                await survey.kill_map();
                await survey.ActivateAutoCADWindowAsync();
                await survey.command_InteractiveZoomPoint();
            }
            else
                MessageBox.Show("Сначала подключите CAD-систему на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void Button28_Click(object sender, EventArgs e)
        {
            survey.command_up();
        }

        public void Button32_Click(object sender, EventArgs e)
        {
            survey.command_down();
        }

        public void Button29_Click(object sender, EventArgs e)
        {
            survey.command_left();
        }

        public void Button31_Click(object sender, EventArgs e)
        {
            survey.command_right();
        }

        public void Button34_Click(object sender, EventArgs e)
        {
            survey.command_new();
        }

        public void Button37_Click(object sender, EventArgs e)
        {
            survey.command_qsave();
        }

        public void Button42_Click(object sender, EventArgs e)
        {
            survey.command_CloseDrawing();
        }
        public void Button38_Click(object sender, EventArgs e)
        {
            survey.command_Deactivate();
        }

        public void Button39_Click(object sender, EventArgs e)
        {
            survey.command_DeleteSelectedObjects();
        }

        public void Button33_Click(object sender, EventArgs e)
        {
            survey.command_ShowSnapDialog();
        }

        public void Button35_Click(object sender, EventArgs e)
        {
            survey.command_OpenDrawingDialog();
        }

        public void Button36_Click(object sender, EventArgs e)
        {
            survey.command_SaveDrawingDialog();
        }

        public void Button47_Click(object sender, EventArgs e)
        {
            survey.command_undo();
        }

        public void Button46_Click(object sender, EventArgs e)
        {
            survey.command_redo();
        }

        public void Button44_Click(object sender, EventArgs e)
        {
            acadInstance.connetacad();
        }

        /// <summary>
        /// Opens the measurement-mode window and keeps at most one open at a time. The current
        /// caption is mapped to code 1–4, the inverse of Measure_text. An unrecognised caption
        /// gives 0.
        /// </summary>
        private void TS_mode_Click(object sender, EventArgs e)
        {
            if (surveMode == null || surveMode.IsDisposed)
            {
                int mode = 0;
                switch (TS_mode.Text)
                {
                    case "Точно":
                        mode = 1;
                        break;
                    case "Норм":
                        mode = 2;
                        break;
                    case "Трек":
                        mode = 3;
                        break;
                    case "Длин":
                        mode = 4;
                        break;
                }
                surveMode = new Surve_Mode(this, mode); // Передаем ссылку на MainForm
                // The FormClosed handler clears the field, so the next click builds a new window
                // instead of showing a disposed one.
                surveMode.FormClosed += (s, args) => surveMode = null; // Сбрасываем ссылку при закрытии
                surveMode.Show();
            }
            else
            {

                // Show is called again on the window that is already open, so it is reused.
                surveMode.Show();

            }
        }

        /// <summary>
        /// Opens the prism window, giving it serialTS and this form. Like the mode window, it is
        /// created once and then reused until it is closed.
        /// </summary>
        private void label1_Click(object sender, EventArgs e)
        {
            if (prism == null || prism.IsDisposed)
            {
                prism = new Prism(serialTS, this); // Передаем ссылку на MainForm
                prism.FormClosed += (s, args) => prism = null; // Сбрасываем ссылку при закрытии
                prism.Show();
            }
            else
            {

                prism.Show();

            }
        }

        /// <summary>
        /// Shows the prism type for codes 1, 2 and 3. Any other code leaves label1 unchanged. Calls
        /// from other threads are re-invoked on the UI thread with the same code.
        /// </summary>
        public void Prism_text(double code)
        {
            if (label1.InvokeRequired)
            {
                label1.Invoke(new Action<double>(Prism_text), code);
            }
            else
            {
                switch (code)
                {
                    case 1:
                        label1.Text = "ПР";
                        break;
                    case 2:
                        label1.Text = "ПЛ";
                        break;
                    case 3:
                        label1.Text = "БО";
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the prism constant rounded to one decimal. For example, -30.04 is shown as "-30".
        /// </summary>
        public void Prism_Const(double code)
        {
            if (label12.InvokeRequired)
            {
                label12.Invoke(new Action<double>(Prism_Const), code);
            }
            else
                label12.Text = $"{Math.Round(code, 1)}";
        }
        /// <summary>
        /// Sets the mode caption from codes 1–4, using the reverse of the mapping in TS_mode_Click.
        /// For example, code 3 gives "Трек", which that click maps back to 3. Other codes leave the
        /// caption unchanged.
        /// </summary>
        public void Measure_text(double code)
        {
            if (TS_mode.InvokeRequired)
            {
                TS_mode.Invoke(new Action<double>(Measure_text), code);
            }
            else
            {
                switch (code)
                {
                    case 1:
                        TS_mode.Text = "Точно";
                        break;
                    case 2:
                        TS_mode.Text = "Норм";
                        break;
                    case 3:
                        TS_mode.Text = "Трек";
                        break;
                    case 4:
                        TS_mode.Text = "Длин";
                        break;
                }
            }
        }

        /// <summary>
        /// Tints the battery icon by charge level and shows the number in label13. The light theme
        /// is assumed when RadioButton3 is checked.
        /// </summary>
        public void Battery_text(double code)
        {
            if (label13.InvokeRequired)
            {
                label13.Invoke(new Action<double>(Battery_text), code);
            }
            else
            {
                bool isLightTheme = true;
                if (!RadioButton3.Checked)
                {
                    isLightTheme = false;
                }
                Image originalImage = Properties.Resources.B_charg_1626419;
                // Neutral is kept for any value that none of the branches below matches, such as a
                // negative number or NaN.
                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);

                // Логика выбора цвета в зависимости от значения <code>
                if (code >= 67)
                {
                    // The thresholds are: 67 and above gives Secondary, 33 up to just under 67
                    // gives Warning, above 0 up to just under 33 gives Accent, and exactly 0 gives
                    // Neutral. For example, 50 selects Warning.
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                }
                else if (code >= 33)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme);
                }
                else if (code > 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme);
                }
                else if (code == 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);
                }

                if (pictureBox3 != null)
                {
                    if (originalImage != null)
                    {
                        pictureBox3.Image = ThemeManager.ColorizeIcon(originalImage, iconColor, 50);
                    }
                }
                label13.Text = $"{code}";
            }





        }


        /// <summary>
        /// Uses the same colour thresholds as Battery_text, but shows the number in gnss_Bat and
        /// also sets the picture box to Zoom mode.
        /// </summary>
        public void Battery_GNSS_text(double code)
        {
            if (gnss_Bat.InvokeRequired)
            {
                gnss_Bat.Invoke(new Action<double>(Battery_GNSS_text), code);
            }
            else
            {
                bool isLightTheme = true;
                if (!RadioButton3.Checked)
                {
                    isLightTheme = false;
                }
                Image originalImage = Properties.Resources.B_charg_1626419;
                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme); // Цвет по умолчанию

                // Логика выбора цвета в зависимости от значения <code>
                if (code >= 67)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme); // Устройство "в порядке"
                }
                else if (code >= 33)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme); // Внимание
                }
                else if (code > 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme); // Ошибка
                }
                else if (code == 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme); // Выключено
                }

                if (pictureBox3 != null)
                {
                    if (originalImage != null)
                    {
                        pictureBox3.Image = ThemeManager.ColorizeIcon(originalImage, iconColor, 50);
                        pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
                    }
                }
                gnss_Bat.Text = $"{code}";
            }
        }

        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void TabPage11_Click(object sender, EventArgs e)
        {

        }




        /// <summary>
        /// Starts one survey measurement with the given code and attribute, which are stored in
        /// Code and Atribute first. The GNSS-laser, tacheometer and office checks are independent,
        /// so one call can start several of them.
        /// </summary>
        public async void surv(string loc_code = "", string loc_atr = "") // loc_code = Кодировка объекта  
        {
            Code = loc_code;
            Atribute = loc_atr;
            // The survey flag is set on both the survey object and the form before any measurement
            // starts.
            survey.SurvFlag = true;
            SurvFlag = true;


            if (GNSS_rb.Checked)
            {
                if (laser_chek.Checked)
                {
                    try
                    {
                        // When imuison is false, both flags are cleared again before the laser
                        // measurement starts.
                        if (!imuison)
                        {
                            survey.SurvFlag = false;
                            SurvFlag = false;
                        }
                        var deviceManager = DeviceManager.Instance;
                        // As in Button26_Click, a missing or differently typed GNSS device leaves
                        // gnssDevices null. The resulting exception is caught and logged.
                        var gnssDevices = deviceManager.GetDevicesByType("GNSS").FirstOrDefault() as UniversalGnss;
                        await gnssDevices.Laser_Mesure();
                        LogEvent("Измерение Лазером запущено");
                    }
                    catch (Exception ex) { LogEvent($"Ошибка измерения Лазером: {ex.Message}"); }
                }
            }

            if (TS_check.Checked && IsTacheometerAvailable)
            {
                try
                {
                    // Unlike Button26_Click, this path does not reset coomand_dist before
                    // measuring.
                    await CurrentTacheometer.MeasureDistanceAsync();
                    LogEvent("Измерение расстояния запущено");
                }
                catch (Exception ex) { LogEvent($"Ошибка измерения: {ex.Message}"); }
            }



            if (Office.Checked)
            {
                // Office mode calls survey.office() directly and does not await it.
                survey.office();
            }
        }

        public void input_imu_dist()
        {

        }

        /// <summary>
        /// Starts stakeout of the kind chosen in comboBox2. It clears map mode and the stake flags,
        /// shows the result labels and runs the stake routine on a thread-pool thread. The three
        /// tacheometer labels are shown only in tacheometer mode.
        /// </summary>
        public async void Button22_Click(object sender, EventArgs e)
        {
            if (acadInstance != null && acadInstance.IsConnected)
            {
                await survey.kill_map();
                label3.Visible = true; label7.Visible = true; Label18.Visible = true; Label10.Visible = true;
                if (TS_check.Checked) { label21.Visible = true; label22.Visible = true; label23.Visible = true; }
                Label10.Text = "";
                Label18.Text = "";
                stake_point_flag = false;
                stake_line_flag = false;
                survey.mapflag = false;
                try
                {

                    // A comboBox2 text matching none of the three cases starts nothing.
                    switch (comboBox2.Text)
                    {
                        case "Точка":
                            await Task.Run(() => survey.stake_point(0, 0, 0)); // Асинхронный вызов
                            break;
                        case "Линия":
                            await Task.Run(() => survey.stake_line(0, 0, 0)); // Асинхронный вызов
                            break;
                        case "Плоск.":
                            // The plane stakeout dialog is shown on the UI thread before
                            // stake_plan starts in the background.
                            ShowStakeDialog();
                            await Task.Run(() => survey.stake_plan(0, 0, 0)); // Асинхронный вызов
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the awaited Task.Run calls come back to this thread and are
                    // shown in a message box.
                    MessageBox.Show($"Ошибка выполнения операции: {ex.Message}");
                }
            }
            else
                MessageBox.Show("Сначала подключите CAD-систему и чертёж на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        /// <summary>
        /// double.MaxValue means "no value" and blanks the label. Any other value is rounded away
        /// from zero to three decimals. The label turns Secondary when the absolute value is within
        /// survey.dopuskstake_dist, and Accent otherwise.
        /// </summary>
        public void Label10_update(double data)
        {
            if (data == double.MaxValue)
            {
                string dist = "";
                if (Label10.InvokeRequired)
                {
                    Label10.Invoke(new Action(() =>
                    {
                        Label10.Text = dist;
                    }));
                }
                else
                {
                    Label10.Text = dist;
                }
            }
            else
            {
                // The colour is worked out before the Invoke, so the UI-thread delegate only
                // assigns values. For example, with a tolerance of 0.02, the value -0.015 is
                // Secondary and the value 0.5 is Accent.
                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, main_isLightTheme);
                if (Math.Abs(data) <= survey.dopuskstake_dist) { iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, main_isLightTheme); }
                // "F3" always shows three decimals, for example 1.23456 becomes "1.235" and 2
                // becomes "2.000".
                string dist = (Math.Round(data, 3, MidpointRounding.AwayFromZero)).ToString("F3");
                if (Label10.InvokeRequired)
                {
                    Label10.Invoke(new Action(() =>
                    {
                        Label10.Text = $"{dist}";
                        Label10.ForeColor = iconColor;
                    }));
                }
                else
                {

                    Label10.Text = dist;
                    Label10.ForeColor = iconColor;

                }
            }

        }

        /// <summary>
        /// Uses the same blanking sentinel, tolerance colouring and three-decimal format as
        /// Label10_update, applied to Label18.
        /// </summary>
        public void Label18_update(double data)
        {

            if (data == double.MaxValue)
            {
                string elev = "";
                if (Label18.InvokeRequired)
                {
                    Label18.Invoke(new Action(() =>
                    {
                        Label18.Text = elev;
                    }));
                }
                else
                {
                    Label18.Text = elev;
                }
            }
            else
            {
                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, main_isLightTheme);
                if (Math.Abs(data) <= survey.dopuskstake_dist) { iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, main_isLightTheme); }
                string elev = (Math.Round(data, 3, MidpointRounding.AwayFromZero)).ToString("F3");
                if (Label18.InvokeRequired)
                {
                    Label18.Invoke(new Action(() =>
                    {
                        Label18.Text = $"{elev}";
                        Label18.ForeColor = iconColor;
                    }));
                }
                else
                {
                    Label18.Text = elev;
                    Label18.ForeColor = iconColor;

                }
            }
        }

        /// <summary>
        /// Blanks label21 on double.MaxValue. Any other value becomes an arrow string from
        /// ConvertNumberWithArrows, and no colour is applied.
        /// </summary>
        public void label21_update(double data)
        {

            if (data == double.MaxValue)
            {
                string dist = "";
                if (label21.InvokeRequired)
                {
                    label21.Invoke(new Action(() =>
                    {
                        label21.Text = dist;
                    }));
                }
                else
                {
                    label21.Text = dist;
                }
            }
            else
            {
                string dist = ConvertNumberWithArrows(data);
                if (label21.InvokeRequired)
                {
                    label21.Invoke(new Action(() =>
                    {
                        label21.Text = dist;
                    }));
                }
                else
                {
                    label21.Text = dist;

                }
            }
        }
        /// <summary>
        /// Rounds away from zero to three decimals, then prefixes "←" for negative and "→" for
        /// positive values. For example, -0.1234 gives "←0.123". Anything that rounds to zero, such
        /// as ±0.0004, gives "0". The number uses default formatting, so 1.5 gives "→1.5" with no
        /// padding.
        /// </summary>
        public static string ConvertNumberWithArrows(double number)
        {
            double rounded = Math.Round(number, 3, MidpointRounding.AwayFromZero);
            if (rounded < 0) return "←" + Math.Abs(rounded).ToString();
            else if (rounded > 0) return "→" + rounded.ToString();
            else
                return "0";
        }

        /// <summary>
        /// Works like ConvertNumberWithArrows but uses "↑" for negative and "↓" for positive
        /// values. For example, 0.25 gives "↓0.25".
        /// </summary>
        public static string ConvertNumberWithArrows2(double number)
        {
            double rounded = Math.Round(number, 3, MidpointRounding.AwayFromZero);
            if (rounded < 0) return "↑" + Math.Abs(rounded).ToString();
            else if (rounded > 0) return "↓" + rounded.ToString();
            else
                return "0";
        }

        /// <summary>
        /// Blanks label22 on double.MaxValue, and otherwise shows the value as an up or down arrow
        /// string from ConvertNumberWithArrows2.
        /// </summary>
        public void label22_update(double data)
        {
            if (data == double.MaxValue)
            {
                string dist = "";
                if (label22.InvokeRequired)
                {
                    label22.Invoke(new Action(() =>
                    {
                        label22.Text = dist;
                    }));
                }
                else
                {
                    label22.Text = dist;
                }
            }
            else
            {
                string dist = ConvertNumberWithArrows2(data);
                if (label22.InvokeRequired)
                {
                    label22.Invoke(new Action(() =>
                    {
                        label22.Text = dist;
                    }));
                }
                else
                {
                    label22.Text = dist;

                }
            }

        }

    }
}
