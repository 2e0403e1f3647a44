/*
 * Stores form settings as key=value lines in a text file and restores them into fields and
 * controls. It also handles the form's shutdown, the list of coordinate-system files, and the UI
 * event handlers that pass survey, stakeout, map and voice actions to the survey object, the
 * tacheometer and the GNSS device. LoadSettings, SaveSettings and SaveTheme all share the file at
 * SettingsFilePath. SaveTheme rewrites only the two theme lines and keeps every other line. The
 * update methods near the end can be called from worker threads and use Invoke to switch to the UI
 * thread. For the stakeout labels, double.MaxValue means "clear the text".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelteVio.Devices;

namespace TelteVio
{
    public partial class MainForm
    {
        /// <summary>
        /// Reads the settings file line by line and applies each recognised key. A key that matches
        /// no branch falls through the if-chain and changes nothing, so a line such as
        /// TextBox14.Text, which SaveSettings writes, is read here but not applied.
        /// </summary>
        private void LoadSettings()
        {
            // When the file does not exist, every field and control keeps its current value, and
            // the Qualit settings at the end are not loaded either.
            if (!File.Exists(SettingsFilePath)) return;

            // The whole file is read into memory at once, and the lines are applied in file order,
            // so a later duplicate key overwrites an earlier one.
            string[] lines = File.ReadAllLines(SettingsFilePath);
            foreach (string line in lines)
            {
                // Blank or whitespace-only lines are skipped before splitting, so empty trailing
                // lines in the file do no harm.
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                // Splitting with a limit of 2 keeps any further '=' inside the value; for example
                // "label1.Text=a=b" gives the key "label1.Text" and the value "a=b". A line with
                // no '=' gives one part and is skipped.
                string[] parts = line.Split(new[] { '=' }, 2);
                if (parts.Length != 2)
                {
                    continue;
                }

                // The key is not trimmed, so matching is exact; "ts_hi = 5" gives the key "ts_hi "
                // and matches no branch.
                string key = parts[0];
                string value = parts[1];

                // Each line has its own try, so a value that fails to parse only skips that key
                // and the rest of the file still loads.
                try
                {
                    // Station coordinates are written and read with the invariant culture, so they
                    // survive a change of system locale. The other doubles use the current culture
                    // both when written and when read.
                    if (key == "station")
                    {
                        // The station value must have exactly three comma-separated parts;
                        // "station=1.5,2,3" sets station to 1.5, 2 and 3, and two or four parts
                        // are ignored.
                        string[] stationParts = value.Split(new[] { ',' });
                        if (stationParts.Length == 3)
                        {
                            // The three parses run one after another, so if the second part is not
                            // a number, station[0] has already changed and the exception leaves
                            // the rest as they were.
                            station[0] = double.Parse(stationParts[0], CultureInfo.InvariantCulture);
                            station[1] = double.Parse(stationParts[1], CultureInfo.InvariantCulture);
                            station[2] = double.Parse(stationParts[2], CultureInfo.InvariantCulture);
                        }
                    }
                    else if (key == "ts_hi")
                        ts_hi = double.Parse(value);
                    else if (key == "imu_glas_DeltaAngleZ")
                        imu_glas_DeltaAngleZ = double.Parse(value);
                    else if (key == "autosurv_dist")
                        survey.autosurv_dist = double.Parse(value);
                    else if (key == "dopuskstake_dist")
                        survey.dopuskstake_dist = double.Parse(value);
                    else if (key == "checkBox6.Checked")
                        checkBox6.Checked = bool.Parse(value);
                    else if (key == "GNSS_rb.Checked")
                        GNSS_rb.Checked = bool.Parse(value);
                    else if (key == "TS_check.Checked")
                        TS_check.Checked = bool.Parse(value);
                    else if (key == "Office.Checked")
                        Office.Checked = bool.Parse(value);
                    else if (key == "RadioButton5.Checked")
                        RadioButton5.Checked = bool.Parse(value);
                    else if (key == "RadioButton6.Checked")
                        RadioButton6.Checked = bool.Parse(value);
                    else if (key == "RadioButton3.Checked")
                    {
                        // bool.Parse ignores case, so it accepts the "True"/"False" text that
                        // SaveSettings and SaveTheme write with bool.ToString. Any other text
                        // throws and is caught below.
                        RadioButton3.Checked = bool.Parse(value);
                        // Сразу применяем тему, если это светлая
                        if (bool.Parse(value)) SwitchTheme(true);
                    }
                    else if (key == "RadioButton4.Checked")
                    {
                        // If both theme lines are true, the one that comes later in the file calls
                        // SwitchTheme last and decides the theme.
                        RadioButton4.Checked = bool.Parse(value);
                        // Сразу применяем тему, если это тёмная
                        if (bool.Parse(value)) SwitchTheme(false);
                    }
                    else if (key == "checkBox3.Checked")
                        checkBox3.Checked = bool.Parse(value);
                    else if (key == "checkBox2.Checked")
                        checkBox2.Checked = bool.Parse(value);
                    else if (key == "filesSC_ComboBox.Text")
                        filesSC_ComboBox.Text = value;
                    else if (key == "ComboBox1.Text")
                        ComboBox1.Text = value;
                    else if (key == "TS_mode.Text")
                        TS_mode.Text = value;
                    else if (key == "label1.Text")
                        label1.Text = value;
                    else if (key == "TabPage5.Text")
                        TabPage5.Text = value;
                    else if (key == "TabPage6.Text")
                        TabPage6.Text = value;
                    else if (key == "TabPage7.Text")
                        TabPage7.Text = value;
                    else if (key == "TabPage9.Text")
                        TabPage9.Text = value;
                    else if (key == "TabPage11.Text")
                        TabPage11.Text = value;
                    else if (key == "TabPage12.Text")
                        TabPage12.Text = value;
                }
                catch (Exception ex)
                {
                    // Failures are reported only to the console, and the setting keeps the value
                    // it had before this line.
                    Console.WriteLine($"Error loading setting {key}: {ex.Message}");
                }
            }

            // Вызываем Qualit.LoadSettings() для загрузки дополнительных настроек
            var qualit = new Qualit();
            // A separate Qualit instance loads its own settings after all main-file lines have
            // been applied. This is reached only when the main settings file exists.
            qualit.LoadSettings();
        }

        /// <summary>
        /// Сохраняет настройки приложения в файл.
        /// </summary>
        private void SaveSettings()
        {
            // Builds the full list of keys from current values and replaces the whole file, so any
            // line not in this list, including one added by another writer, is lost. Apart from
            // station, doubles are formatted with the current culture, and bools become
            // "True"/"False".
            var lines = new List<string>
            {
                $"station={station[0].ToString(CultureInfo.InvariantCulture)},{station[1].ToString(CultureInfo.InvariantCulture)},{station[2].ToString(CultureInfo.InvariantCulture)}",
                $"ts_hi={ts_hi}",
                $"imu_glas_DeltaAngleZ={imu_glas_DeltaAngleZ}",
                $"autosurv_dist={survey.autosurv_dist}",
                $"dopuskstake_dist={survey.dopuskstake_dist}",
                $"GNSS_rb.Checked={GNSS_rb.Checked}",
                $"TS_check.Checked={TS_check.Checked}",
                $"Office.Checked={Office.Checked}",
                $"RadioButton5.Checked={RadioButton5.Checked}",
                $"RadioButton6.Checked={RadioButton6.Checked}",
                $"RadioButton3.Checked={RadioButton3.Checked}",
                $"RadioButton4.Checked={RadioButton4.Checked}",
                $"checkBox3.Checked={checkBox3.Checked}",
                $"checkBox2.Checked={checkBox2.Checked}",
                $"checkBox6.Checked={checkBox6.Checked}",
                $"filesSC_ComboBox.Text={filesSC_ComboBox.Text}",
                $"ComboBox1.Text={ComboBox1.Text}",
                $"TS_mode.Text={TS_mode.Text}",
                $"label1.Text={label1.Text}",
                $"TextBox14.Text={TextBox14.Text}",
                $"TextBox32.Text={TextBox32.Text}",
                $"TextBox13.Text={TextBox13.Text}",
                $"TextBox10.Text={TextBox10.Text}",
                $"TextBox11.Text={TextBox11.Text}",
                $"TabPage5.Text={TabPage5.Text}",
                $"TabPage6.Text={TabPage6.Text}",
                $"TabPage7.Text={TabPage7.Text}",
                $"TabPage9.Text={TabPage9.Text}",
                $"TabPage11.Text={TabPage11.Text}",
                $"TabPage12.Text={TabPage12.Text}"
            };
            // WriteAllLines creates the file or replaces its contents entirely.
            File.WriteAllLines(SettingsFilePath, lines);

            // Вызываем Qualit.SaveSettings() для сохранения дополнительных настроек
            var qualit = new Qualit();
            // Qualit's own settings are saved after the main file has been written, again through
            // a new instance.
            qualit.SaveSettings();
        }

        /// <summary>
        /// Updates only the theme entries. It reads the existing lines, drops any earlier
        /// RadioButton3/RadioButton4 lines, appends fresh ones and writes everything back. For
        /// example, isLightTheme=true appends "RadioButton3.Checked=True" and
        /// "RadioButton4.Checked=False"; if the file is missing, it ends up with just those two
        /// lines.
        /// </summary>
        private void SaveTheme(bool isLightTheme)
        {
            // Загружаем текущий файл настроек
            var lines = File.Exists(SettingsFilePath) ? File.ReadAllLines(SettingsFilePath).ToList() : new List<string>();

            // Удаляем прежние строки темы (RadioButton3/4)
            lines.RemoveAll(line =>
                line.StartsWith("RadioButton3.Checked=") ||
                line.StartsWith("RadioButton4.Checked="));

            // Добавляем строки темы (RadioButton3/4)
            lines.Add($"RadioButton3.Checked={isLightTheme}");
            // Both lines are always written as opposites, so LoadSettings finds exactly one theme
            // set to true and calls SwitchTheme once.
            lines.Add($"RadioButton4.Checked={!isLightTheme}");

            // Сохраняем файл
            File.WriteAllLines(SettingsFilePath, lines);
        }

        /// <summary>
        /// Shutdown order: save settings, stop voice, timer and the hotkey manager, cancel both
        /// background loops, wait briefly for them, and only then dispose the serial connections,
        /// so the loops never run against already-disposed ports. e.Cancel is never set, so the
        /// form closes even when a step fails.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                LogEvent("Начало закрытия формы...");
                // Settings are saved first, while every control still holds its value. If this
                // throws, the outer catch logs the error and all later steps, including task
                // cancellation and port disposal, are skipped.
                SaveSettings();
                appSettings?.SaveSettings(Controls);
                voice?.Dispose();
                programLaunchTimer.Stop();
                _ahkManager?.Dispose();

                // Cancel only signals the tokens; the tasks stop only when their own code checks
                // the token, which is why the wait below follows.
                _gnssNtripCancellationTokenSource?.Cancel();
                _tsCancellationTokenSource?.Cancel();
                LogEvent("Задачи отменены, ожидание завершения...");

                try
                {
                    // Only tasks that exist and are still running are collected, so WaitAll is
                    // never given a null or finished task.
                    var tasksToWait = new List<Task>();
                    if (_gnssNtripDataProcessingTask != null && !_gnssNtripDataProcessingTask.IsCompleted) tasksToWait.Add(_gnssNtripDataProcessingTask);
                    if (_tsDataProcessingTask != null && !_tsDataProcessingTask.IsCompleted) tasksToWait.Add(_tsDataProcessingTask);
                    if (tasksToWait.Count > 0)
                    {
                        // WaitAll blocks the UI thread for at most 5 seconds. It throws
                        // AggregateException if a task faulted or was cancelled, and it returns
                        // false on timeout without throwing, which the code here does not check.
                        Task.WaitAll(tasksToWait.ToArray(), TimeSpan.FromSeconds(5));
                        LogEvent("Задачи завершены.");
                    }
                    else
                    {
                        LogEvent("Нет активных задач для ожидания.");
                    }
                }
                catch (AggregateException aex)
                {
                    // Flatten merges nested aggregate exceptions, but only the top-level Message
                    // is logged, not each inner exception.
                    LogEvent($"Ошибка при завершении задач: {aex.Flatten().Message}");
                }
                catch (Exception ex)
                {
                    LogEvent($"Ошибка при ожидании задач: {ex.Message}");
                }

                LogEvent("Закрытие соединений...");
                // Ports are disposed after the wait so that processing loops still running up to
                // that point keep a live connection.
                serialGnss?.Dispose();
                serialTS?.Dispose();
                LogEvent("Соединения закрыты, завершение закрытия формы...");
            }
            catch (Exception ex)
            {
                // Any failure in the steps above ends up here; it is logged and the form still
                // closes.
                LogEvent($"Критическая ошибка при закрытии формы: {ex.Message}");
            }
        }

        /// <summary>
        /// Reconnects the GNSS serial port and then NTRIP using the settings objects stored on
        /// serialGnss. Each step runs only when its IsSerialPortConnected or IsNtripConnected flag
        /// is true. The serial connect is synchronous and the NTRIP connect is awaited after it.
        /// </summary>
        private async Task ConnectSavedSettings()
        {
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
        /// Fills filesSC_ComboBox with the names of coordinate-system files from the Coord_Systems
        /// folder under appDataPath. Each of the seven patterns is searched separately and the
        /// results are merged. Items are appended without clearing the list first, so calling this
        /// twice lists each file twice.
        /// </summary>
        private void LoadProj4Files()
        {
            string folderPath = Path.Combine(appDataPath, "Coord_Systems");
            if (Directory.Exists(folderPath))
            {
                string[] extensions = { "*.proj4", "*.proj", "*.xml", "*.sp", "*.prj", "*.wkt", "*.txt" };
                var files = new List<string>();

                foreach (var extension in extensions)
                {
                    string[] filesForExtension = Directory.GetFiles(folderPath, extension);
                    files.AddRange(filesForExtension);
                }

                // Сортировка файлов по имени
                files.Sort(); // Сортирует список строк в лексикографическом порядке

                foreach (string fileName in files)
                {
                    string shortFileName = Path.GetFileName(fileName);
                    // Only the file name is stored; filesSC_ComboBox_SelectedIndexChanged rebuilds
                    // the full path from appDataPath.
                    filesSC_ComboBox.Items.Add(shortFileName);
                }
                Console.WriteLine($"Найдено файлов систем координат: {files.Count}");
            }
            else
            {
                // When the folder is missing, the user gets a message and the combo box is left as
                // it was.
                MessageBox.Show("Папка с файлами .proj4 не найдена.");
            }
        }

        /// <summary>
        /// Loads the selected coordinate-system file and makes its text the active projection, both
        /// in serialGnss and in the form's ProjString.
        /// </summary>
        private void filesSC_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string fileName = filesSC_ComboBox.SelectedItem.ToString();
            string filePath = Path.Combine(appDataPath, "Coord_Systems", fileName);
            if (File.Exists(filePath))
            {
                string newProjString = File.ReadAllText(filePath);
                // The whole file text is passed on unchanged, whatever the file extension, so a
                // .prj or .xml file must already hold text that SetProjString accepts.
                serialGnss.SetProjString(newProjString);
                ProjString = newProjString;
            }
            else
            {
                MessageBox.Show("Файл не найден.");
            }
        }

        /// <summary>
        /// Starts a measurement with an empty code and attribute; surv is async void, so the click
        /// returns before the measurement finishes.
        /// </summary>
        public async void Button6_Click(object sender, EventArgs e)
        {
            surv();
        }

        private void Label3_Click(object sender, EventArgs e)
        {

        }

        private void lblStatus_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Stops automatic surveying: it copies Button38's text colour to button93, awaits
        /// survey.kill_surv, and then, if the total station is enabled and available, resets
        /// coomand_dist to 0 and stops its measurement. Tacheometer errors are only logged.
        /// </summary>
        public async void Button21_Click(object sender, EventArgs e)
        {
            button93.ForeColor = Button38.ForeColor;
            await survey.kill_surv();
            if (TS_check.Checked && IsTacheometerAvailable)
            {
                try
                {
                    coomand_dist = 0;
                    await CurrentTacheometer.StopMeasureAsync();
                    LogEvent("Остановка измерений");
                }
                catch (Exception ex)
                {
                    LogEvent($"Ошибка измерения: {ex.Message}");
                }

            }
        }

        private void Label5_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Parses TextBox14 with the current culture, so the decimal separator it accepts depends
        /// on the system locale. Text that does not parse returns 0, so a caller cannot tell 0 from
        /// invalid input.
        /// </summary>
        public double GetTextBox14Value()
        {
            if (double.TryParse(TextBox14.Text, out double result))
            {
                return result;
            }
            // Возвращаем значение по умолчанию, например, 0
            return 0;
        }

        /// <summary>
        /// Same approach as GetTextBox14Value: a current-culture parse, with 0 returned when the
        /// text is not a number.
        /// </summary>
        public double GetTextBox32Value()
        {
            if (double.TryParse(TextBox32.Text, out double result))
            {
                return result;
            }
            // Возвращаем значение по умолчанию, если текст не является числом
            return 0;
        }

        /// <summary>
        /// Blocks every typed character except digits and control keys such as Backspace. Pasted
        /// text is not checked here, which is why TextBox13_TextChanged checks the result again.
        /// </summary>
        private void TextBox13_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps TextBox13 empty or holding a positive int. Setting Text inside the handler raises
        /// TextChanged again, so trimming repeats until the text is valid. For example, "0" becomes
        /// "", "12a" becomes "12", and "05" is kept because it parses as 5.
        /// </summary>
        private void TextBox13_TextChanged(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                // Разрешаем пустую строку, чтобы пользователь мог удалить весь текст
                return;
            }
            if (!int.TryParse(textBox.Text, out int value) || value <= 0)
            {
                // Если текст не является положительным числом, удаляем последний символ
                textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
                // Помещаем курсор в конец текста
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        /// <summary>
        /// The three checks run one after another, and any of them can cancel the key. A minus sign
        /// is accepted only while the box is empty, because the check looks at the text length, not
        /// the caret position. A dot is refused once the text already has one. Pasted text bypasses
        /// all of these checks.
        /// </summary>
        private void TextBox32_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Проверяем, является ли введённый символ цифрой, разделителем или минусом
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '-' && e.KeyChar != '.')
            {
                e.Handled = true; // Отменяем ввод символа, если он некорректен
            }

            // Разрешаем только один минус в начале
            if (e.KeyChar == '-' && ((TextBox)sender).Text.Length > 0)
            {
                e.Handled = true; // Отменяем ввод минуса, если он не в начале или есть другой минус
            }

            // Разрешаем только одну точку
            if (e.KeyChar == '.' && ((TextBox)sender).Text.Contains('.'))
            {
                e.Handled = true; // Отменяем ввод точки, если она уже есть
            }
        }

        /// <summary>
        /// Applies exactly the same key rules to TextBox14 as TextBox32_KeyPress applies to
        /// TextBox32.
        /// </summary>
        private void TextBox14_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Проверяем, является ли введённый символ цифрой, разделителем или минусом
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '-' && e.KeyChar != '.')
            {
                e.Handled = true; // Отменяем ввод символа, если он некорректен
            }

            // Разрешаем только один минус в начале
            if (e.KeyChar == '-' && ((TextBox)sender).Text.Length > 0)
            {
                e.Handled = true; // Отменяем ввод минуса, если он не в начале или есть другой минус
            }

            // Разрешаем только одну точку
            if (e.KeyChar == '.' && ((TextBox)sender).Text.Contains('.'))
            {
                e.Handled = true; // Отменяем ввод точки, если она уже есть
            }
        }

        /// <summary>
        /// Button9 to Button17 each start a measurement with their own caption as the point code
        /// and the matching box, TextBox1 to TextBox9 in order, as the attribute.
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
        /// Starts map-tracking measurement. It needs a connected CAD instance; otherwise it shows
        /// an error and does nothing. survey.mapflag is set before the device checks, so tracking
        /// mode is on even when no device is selected. The total-station and GNSS-laser steps are
        /// independent, and both run if both modes are active.
        /// </summary>
        public async void Button26_Click(object sender, EventArgs e)
        {
            if (acadInstance != null && acadInstance.IsConnected)
            {
                survey.mapflag = true;
                if (TS_check.Checked && IsTacheometerAvailable)
                {
                    coomand_dist = 0;
                    mapflag = true;

                    try
                    {
                        await CurrentTacheometer.MeasureDistanceAsync();
                        LogEvent("Измерение расстояния запущено");
                    }
                    catch (Exception ex)
                    {
                        LogEvent($"Ошибка измерения: {ex.Message}");
                    }
                }

                if (GNSS_rb.Checked)
                {
                    if (laser_chek.Checked)
                    {
                        try
                        {
                            var deviceManager = DeviceManager.Instance;
                            // If no GNSS device is registered, or the first one is not a
                            // UniversalGnss, the cast gives null, the call throws, and the catch
                            // below logs the failure.
                            var gnssDevices = deviceManager.GetDevicesByType("GNSS").FirstOrDefault() as UniversalGnss;
                            await gnssDevices.Laser_Mesure();
                            LogEvent("Измерение Лазером запущено");
                        }
                        catch (Exception ex)
                        {
                            LogEvent($"Ошибка измерения Лазером: {ex.Message}");
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Сначала подключите CAD-систему и Чертёж на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stops map tracking. It clears survey.mapflag, awaits kill_map and command_Update in that
        /// order, and then stops the total station if it is enabled and available.
        /// </summary>
        public async void Button25_Click(object sender, EventArgs e)
        {
            survey.mapflag = false;
            await survey.kill_map();
            await survey.command_Update();
            if (TS_check.Checked && IsTacheometerAvailable)
            {
                try
                {
                    coomand_dist = 0;
                    await CurrentTacheometer.StopMeasureAsync();
                    LogEvent("Остановка измерений");
                }
                catch (Exception ex)
                {
                    LogEvent($"Ошибка: {ex.Message}");
                }

            }
        }

        /// <summary>
        /// Toggles voice control on and off, depending on whether it is running.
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
        /// Stops voice control whenever the main window loses activation. It returns at once if
        /// voice is null or already stopped.
        /// </summary>
        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            if (voice == null || !voice.IsRunning)
                return;
            Console.WriteLine("MainForm_Deactivate");

            this.Invoke(new MethodInvoker(() =>
            {
                voice.Stop();
            }));
        }

        /// <summary>
        /// Colours the headset icon on Button3 with the given colour and replaces the button image
        /// with a new bitmap on every call.
        /// </summary>
        public void voice_color(Color isRunning)
        {
            Image icon = Properties.Resources.B_headset_3917617__3_;
            if (icon != null)
            {
                Image coloredIcon = ThemeManager.ColorizeIcon(icon, isRunning, 50);
                Button3.Image = coloredIcon;
            }
        }

        public void voice_focus()
        {
            Button3.Focus();
        }

        /// <summary>
        /// Button24 and the handlers below each forward to one survey command; only Button47 (undo)
        /// awaits its command, and the others return as soon as the call returns.
        /// </summary>
        public void Button24_Click(object sender, EventArgs e)
        {
            survey.command_in();
        }

        public void Button23_Click(object sender, EventArgs e)
        {
            survey.command_out();
        }

        /// <summary>
        /// Interactive zoom: after checking the CAD connection, it awaits kill_map, brings the
        /// AutoCAD window forward, and then awaits the point pick. Each step finishes before the
        /// next one starts.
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
            {
                MessageBox.Show("Сначала подключите CAD-систему на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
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

        public async void Button47_Click(object sender, EventArgs e)
        {
            await survey.command_undo();
        }

        public void Button46_Click(object sender, EventArgs e)
        {
            survey.command_redo();
        }

        public void Button44_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps a single Surve_Mode window. The current TS_mode text is turned into index 1 to 4
        /// (the reverse of Measure_text), and unknown text gives 0. The FormClosed handler clears
        /// surveMode, so the next click opens a new window instead of calling Show on a closed one.
        /// </summary>
        private void TS_mode_Click(object sender, EventArgs e)
        {
            if (surveMode == null || surveMode.IsDisposed)
            {
                int indexmode = 0;
                switch (TS_mode.Text)
                {
                    case "Точно": indexmode = 1; break;
                    case "Норм": indexmode = 2; break;
                    case "Трек": indexmode = 3; break;
                    case "Длин": indexmode = 4; break;
                }

                surveMode = new Surve_Mode(this, indexmode);
                surveMode.FormClosed += (s, args) => surveMode = null;
                surveMode.Show();
            }
            else
            {
                surveMode.Show();
            }
        }

        /// <summary>
        /// Keeps a single Prism window, which is given serialTS. A form opened with Show is
        /// disposed when it closes, so the IsDisposed check makes the next click create a new one.
        /// </summary>
        private void label1_Click(object sender, EventArgs e)
        {
            if (prism == null || prism.IsDisposed)
            {
                prism = new Prism(serialTS, this);
                prism.FormClosed += (s, args) => tps = null;
                prism.Show();
            }
            else
            {
                prism.Show();
            }
        }

        /// <summary>
        /// Sets the prism-type label from a numeric code, switching to the UI thread first if
        /// needed. Only exact values 1, 2 and 3 match; for example 2.0 gives "ПЛ", while 2.5 or 0
        /// leaves the label unchanged.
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
                    case 1: label1.Text = "ПР"; break;
                    case 2: label1.Text = "ПЛ"; break;
                    case 3: label1.Text = "БО"; break;
                }
            }
        }

        /// <summary>
        /// Shows the prism constant rounded to one decimal place in the current culture; for
        /// example 34.46 becomes "34.5", or "34,5" in a culture that uses a comma.
        /// </summary>
        public void Prism_Const(double code)
        {
            if (label12.InvokeRequired)
            {
                label12.Invoke(new Action<double>(Prism_Const), code);
            }
            else
                label12.Text = Math.Round(code, 1).ToString();
        }

        /// <summary>
        /// Shows the measuring mode for codes 1 to 4, in the same order TS_mode_Click uses to turn
        /// the text back into an index. Any other code leaves the text unchanged.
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
                    case 1: TS_mode.Text = "Точно"; break;
                    case 2: TS_mode.Text = "Норм"; break;
                    case 3: TS_mode.Text = "Трек"; break;
                    case 4: TS_mode.Text = "Длин"; break;
                }
            }
        }

        /// <summary>
        /// Shows the total-station battery level, switching to the UI thread if needed. The theme
        /// is taken from RadioButton3.Checked, and the icon colour follows the level. At 67 or more
        /// the colour is Secondary, from 33 up to under 67 it is Warning, above 0 and under 33 it
        /// is Accent, and at 0 or below it stays Neutral. For example, 50 gives Warning.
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

                Image icon = Properties.Resources.B_charg_1626419;

                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);

                if (code >= 67)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme); // Зеленый
                }
                else if (code >= 33)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme); // Желтый
                }
                else if (code > 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme); // Красный
                }
                else if (code == 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme); // Нейтральный
                }

                if (pictureBox3 != null && icon != null)
                {
                    pictureBox3.Image = ThemeManager.ColorizeIcon(icon, iconColor, 50);
                }

                // The raw value is shown with default double formatting, so 50 shows as "50" and
                // 49.5 as "49.5" in the current culture.
                label13.Text = code.ToString();
            }
        }

        /// <summary>
        /// Shows the GNSS battery level with the same thresholds as Battery_text. It colours the
        /// same pictureBox3 icon, so whichever battery update ran last sets that icon. The number
        /// goes to gnss_Bat instead of label13.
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

                Image icon = Properties.Resources.B_charg_1626419;

                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme);

                if (code >= 67)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme); // Зеленый
                }
                else if (code >= 33)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Warning, isLightTheme); // Желтый
                }
                else if (code > 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme); // Красный
                }
                else if (code == 0)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Neutral, isLightTheme); // Нейтральный
                }

                if (pictureBox3 != null && icon != null)
                {
                    pictureBox3.Image = ThemeManager.ColorizeIcon(icon, iconColor, 50);
                    // Zoom scaling is set only here, so the icon keeps its aspect ratio inside
                    // pictureBox3 once a GNSS update has run.
                    pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;

                }

                gnss_Bat.Text = code.ToString();
            }
        }

        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void TabPage11_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starts one measurement with the given point code and attribute. It stores them and sets
        /// SurvFlag on both the form and survey before any device is triggered. GNSS laser, total
        /// station and office steps are checked independently, so with several modes active one
        /// call runs all of them. Device errors are logged and never reach the caller.
        /// </summary>
        public async void surv(string loc_code = "", string loc_atr = "")
        {
            Code = loc_code;

            Atribute = loc_atr;
            survey.SurvFlag = true;
            SurvFlag = true;
            if (GNSS_rb.Checked)
            {
                if (laser_chek.Checked)
                {
                    try
                    {
                        // Without the IMU, the survey flags are cleared again before the laser is
                        // triggered, so this laser measurement does not run with SurvFlag set.
                        if (!imuison)
                        {
                            survey.SurvFlag = false;
                            SurvFlag = false;
                        }
                        var deviceManager = DeviceManager.Instance;
                        var gnssDevices = deviceManager.GetDevicesByType("GNSS").FirstOrDefault() as UniversalGnss;
                        await gnssDevices.Laser_Mesure();
                        LogEvent("Измерение Лазером запущено");
                    }
                    catch (Exception ex)
                    {
                        LogEvent($"Ошибка измерения Лазером: {ex.Message}");
                    }
                }
            }

            // Unlike Button26_Click, this does not reset coomand_dist before starting the
            // total-station distance measurement.
            if (TS_check.Checked && IsTacheometerAvailable)
            {
                try
                {
                    await CurrentTacheometer.MeasureDistanceAsync();
                    LogEvent("Измерение расстояния запущено");
                }
                catch (Exception ex)
                {
                    LogEvent($"Ошибка измерения: {ex.Message}");
                }
            }
            if (Office.Checked)
            {
                survey.office();
            }
        }

        public void input_imu_dist()
        {

        }

        /// <summary>
        /// Starts stakeout. It needs a connected CAD instance, first stops map tracking, shows the
        /// result labels (the three total-station ones only in TS mode), clears the distance and
        /// height text and the stake flags, and then picks point, line or plane stakeout from
        /// comboBox2. Any other text runs nothing.
        /// </summary>
        public async void Button22_Click(object sender, EventArgs e)
        {
            if (acadInstance != null && acadInstance.IsConnected)
            {
                await survey.kill_map();

                label3.Visible = true;
                label7.Visible = true;
                Label18.Visible = true;
                Label10.Visible = true;
                if (TS_check.Checked)
                {
                    label21.Visible = true;
                    label22.Visible = true;
                    label23.Visible = true;
                }

                Label10.Text = "";
                Label18.Text = "";
                stake_point_flag = false;
                stake_line_flag = false;
                survey.mapflag = false;

                try
                {
                    switch (comboBox2.Text)
                    {
                        case "Точка":
                            // Stakeout runs on a thread-pool thread, which is why Label10_update
                            // and the other label updaters switch to the UI thread with Invoke.
                            await Task.Run(() => survey.stake_point());
                            break;
                        case "Линия":
                            await Task.Run(() => survey.stake_line());
                            break;
                        case "Плоск.":
                            // The stakeout dialog is shown on the UI thread before the plane
                            // routine starts in the background.
                            ShowStakeDialog();
                            await Task.Run(() => survey.stake_plan());
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the awaited stakeout task come back here and are shown to
                    // the user.
                    MessageBox.Show($"Ошибка выполнения операции: {ex.Message}");
                }
            }
            else
            {
                MessageBox.Show("Сначала подключите CAD-систему и чертёж на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows a stakeout distance. double.MaxValue clears the text and leaves the colour
        /// unchanged. Any other value is rounded to 3 decimals away from zero and formatted "F3".
        /// The colour is Secondary when |data| is within survey.dopuskstake_dist and Accent
        /// otherwise, using the isLightTheme field. For example, with a tolerance of 0.02, -0.0153
        /// shows "-0.015" in Secondary.
        /// </summary>
        public void Label10_update(double data)
        {
            if (data == double.MaxValue)
            {
                string dist = "";
                if (Label10.InvokeRequired)
                {
                    Label10.Invoke(new Action(() => { Label10.Text = dist; }));
                }
                else
                {
                    Label10.Text = dist;
                }
            }
            else
            {
                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme);

                if (Math.Abs(data) <= survey.dopuskstake_dist)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                }

                string dist = Math.Round(data, 3, MidpointRounding.AwayFromZero).ToString("F3");
                if (Label10.InvokeRequired)
                {
                    // Invoke blocks the calling stakeout thread until the UI thread has set both
                    // text and colour.
                    Label10.Invoke(new Action(() =>
                    {
                        Label10.Text = dist;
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
        /// Same as Label10_update, with the same dopuskstake_dist tolerance and MaxValue-clears
        /// rule, applied to the elevation label Label18.
        /// </summary>
        public void Label18_update(double data)
        {
            if (data == double.MaxValue)
            {
                string elev = "";
                if (Label18.InvokeRequired)
                {
                    Label18.Invoke(new Action(() => { Label18.Text = elev; }));
                }
                else
                {
                    Label18.Text = elev;
                }
            }
            else
            {
                Color iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Accent, isLightTheme);

                if (Math.Abs(data) <= survey.dopuskstake_dist)
                {
                    iconColor = ThemeManager.GetColor(ThemeManager.IconColorType.Secondary, isLightTheme);
                }

                string elev = Math.Round(data, 3, MidpointRounding.AwayFromZero).ToString("F3");
                if (Label18.InvokeRequired)
                {
                    Label18.Invoke(new Action(() =>
                    {
                        Label18.Text = elev;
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
        /// Shows a left/right offset as arrow text from ConvertNumberWithArrows, switching to the
        /// UI thread if needed; double.MaxValue clears it.
        /// </summary>
        public void label21_update(double data)
        {
            if (data == double.MaxValue)
            {
                string dist = "";
                if (label21.InvokeRequired)
                {
                    label21.Invoke(new Action(() => { label21.Text = dist; }));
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
                    label21.Invoke(new Action(() => { label21.Text = dist; }));
                }
                else
                {
                    label21.Text = dist;
                }
            }
        }

        /// <summary>
        /// Rounds to 3 decimals away from zero and then adds a sign arrow: negative gives "←" with
        /// the absolute value, positive gives "→". For example, -1.23456 becomes "←1.235" and 1.5
        /// becomes "→1.5" with no padding. Anything that rounds to zero, such as 0.0004 or -0.0004,
        /// gives "0".
        /// </summary>
        public static string ConvertNumberWithArrows(double number)
        {
            double roundedNumber = Math.Round(number, 3, MidpointRounding.AwayFromZero);

            if (roundedNumber < 0)
                return $"←{Math.Abs(roundedNumber)}";
            else if (roundedNumber > 0)
                return $"→{roundedNumber}";
            else
                return "0";
        }

        /// <summary>
        /// Works the same way as ConvertNumberWithArrows but with vertical arrows: negative gives
        /// "↑", positive gives "↓". For example, 0.25 becomes "↓0.25" and -2 becomes "↑2".
        /// </summary>
        public static string ConvertNumberWithArrows2(double number)
        {
            double roundedNumber = Math.Round(number, 3, MidpointRounding.AwayFromZero);

            if (roundedNumber < 0)
                return $"↑{Math.Abs(roundedNumber)}";
            else if (roundedNumber > 0)
                return $"↓{roundedNumber}";
            else
                return "0";
        }

        /// <summary>
        /// Shows a forward/back offset as vertical-arrow text from ConvertNumberWithArrows2,
        /// switching to the UI thread if needed; double.MaxValue clears it.
        /// </summary>
        public void label22_update(double data)
        {
            if (data == double.MaxValue)
            {
                string dist = "";
                if (label22.InvokeRequired)
                {
                    label22.Invoke(new Action(() => { label22.Text = dist; }));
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
                    label22.Invoke(new Action(() => { label22.Text = dist; }));
                }
                else
                {
                    label22.Text = dist;
                }
            }
        }
    }
}
