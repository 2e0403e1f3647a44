/*
 * Handles device management and the touch-oriented survey buttons of the main form. A device is
 * deleted in two steps: the click handler checks the selection and asks for confirmation, then
 * DeleteDeviceAsync detaches the device from the forwarder and the device manager, drops its saved
 * settings and clears the cached fields that the lazy CurrentTacheometer and CurrentGNSS
 * properties refill. Each survey button passes its caption and a paired text box to surv. Once the
 * setup methods have attached their handlers, a button's caption can be changed in ShowEditDialog,
 * opened by a right-click or an 800 ms left press; two of the buttons edit survey distances
 * instead. Other handlers toggle the AHK-based Parsec mode, drive the CAD view through survey, and
 * reset flags and labels when a total station or GNSS disconnects.
 */
using System;
using TelteVio.Devices;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Management;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Linq;
using InTheHand.Net.Bluetooth;
using WindowsInput;
using WindowsInput.Native;
using System.Linq; 

namespace TelteVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Returns untyped connection parameters chosen by connection type: the first element is a
        /// string naming the port, address or host, and the second is an int. The type check is an
        /// exact, case-sensitive match, so only "TotalStation" gets a third string on its serial,
        /// Bluetooth, TCP and default arrays; every other device type gets two elements. NTRIP
        /// gives five elements in both branches, and an unhandled enum value falls back to the
        /// serial array.
        /// </summary>
        private object[] GetTempParameters(ConnectionType connectionType, string selectedDeviceType)
        {
            if (selectedDeviceType == "TotalStation")
            {
                switch (connectionType)
                {
                    case ConnectionType.Serial:
                        return new object[] { "COM1", 9600, "Leica GeoCom" };
                    case ConnectionType.BluetoothClassic:
                        return new object[] { "00:00:00:00:00:00", 9600, "Leica GeoCom" };
                    case ConnectionType.TcpIp:
                        return new object[] { "192.168.1.1", 5000, "Leica GeoCom" };
                    case ConnectionType.NTRIP:
                        return new object[] { "ntrip.example.com", 2101, "MP", "user", "pass" };
                    default:
                        return new object[] { "COM1", 9600, "Leica GeoCom" };
                }
            }
            else
            {
                switch (connectionType)
                {
                    case ConnectionType.Serial:
                        return new object[] { "COM1", 9600 };
                    case ConnectionType.BluetoothClassic:
                        return new object[] { "00:00:00:00:00:00", 9600 };
                    case ConnectionType.TcpIp:
                        return new object[] { "192.168.1.1", 5000 };
                    case ConnectionType.NTRIP:
                        return new object[] { "ntrip.example.com", 2101, "MP", "user", "pass" };
                    default:
                        return new object[] { "COM1", 9600 };
                }
            }
        }

        /// <summary>
        /// Uses the same element layout as GetTempParameters but does not split by device type. An
        /// unhandled connection type yields an empty array, so a caller must check Length before
        /// reading element 0.
        /// </summary>
        private object[] GetBaseConnectionParameters(ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case ConnectionType.Serial:
                    return new object[] { "COM1", 9600 };
                case ConnectionType.BluetoothClassic:
                    return new object[] { "COM1", 9600 };
                case ConnectionType.TcpIp:
                    return new object[] { "localhost", 5000 };
                case ConnectionType.NTRIP:
                    return new object[] { "localhost", 2101, "mount", "user", "pass" };
                default:
                    return new object[0];
            }
        }

        private void deviceList_SelectedIndexChanged(object sender, EventArgs e) { }

        /// <summary>
        /// This handler only validates the selection and asks for confirmation. The removal itself
        /// is done in DeleteDeviceAsync, whose logged exceptions are rethrown and shown here to the
        /// user.
        /// </summary>
        private async void BtnDeleteDevice_Click(object sender, EventArgs e)
        {
            if (deviceList.SelectedItems.Count == 0)
            {
                MessageBox.Show("Выберите устройство для удаления", "Информация",
                              MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Item Tags are expected to hold the device id string; a Tag of any other type becomes
            // null here, and that null is passed to GetDevice.
            string deviceId = deviceList.SelectedItems[0].Tag as string;
            var device = _deviceManager.GetDevice(deviceId);

            if (device == null)
            {
                MessageBox.Show("Устройство не найдено", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The confirmation text uses the saved DeviceName when a settings entry exists and has
            // one. Otherwise it uses the device type, so an entry whose name is null still falls
            // back to DeviceType through ??.
            string deviceName = device.DeviceType;
            var settings = _deviceSettings.FirstOrDefault(s => s.DeviceId == deviceId);
            if (settings != null)
                deviceName = settings.DeviceName ?? deviceName;

            // Button2 (No) is the default button, so pressing Enter by reflex does not delete
            // anything.
            DialogResult result = MessageBox.Show(
                $"Вы уверены, что хотите удалить устройство \"{deviceName}\"?\n\n" +
                $"ID: {deviceId}\nТип: {device.DeviceType}",
                "Подтверждение удаления",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2);

            if (result == DialogResult.Yes)
            {
                try
                {
                    await DeleteDeviceAsync(deviceId);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Ошибка удаления устройства: {ex.Message}", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order: the device leaves NtripDataForwarder first, is disconnected
        /// next (followed by a 2 s pause), and only then leaves the manager. Settings are removed
        /// and saved even when the manager no longer knows the id, so a settings entry left without
        /// a device can still be deleted. The list is refreshed before the cached tacheometer and
        /// GNSS fields are cleared.
        /// </summary>
        private async Task DeleteDeviceAsync(string deviceId)
        {
            try
            {
                LogEvent($"Удаление устройства: {deviceId}");

                var device = _deviceManager.GetDevice(deviceId);

                if (device != null)
                {
                    // Отключаем от форвардера
                    NtripDataForwarder.UnregisterDevice(deviceId);

                    // Если устройство подключено, отключаем его
                    if (device.IsConnected)
                    {
                        LogEvent($"Отключение устройства {deviceId}...");
                        await _deviceManager.DisconnectDeviceAsync(deviceId);

                        // Ждем немного для завершения отключения
                        await Task.Delay(2000);
                    }

                    // Удаляем из менеджера устройств
                    _deviceManager.UnregisterDevice(deviceId);
                }

                // Удаляем из настроек
                var setting = _deviceSettings.FirstOrDefault(s => s.DeviceId == deviceId);
                // The settings are saved only when an entry was actually removed; with no matching
                // entry the persisted settings are left untouched.
                if (setting != null)
                {
                    _deviceSettings.Remove(setting);
                    DeviceSettings.SaveSettings(_deviceSettings);
                }

                // Обновляем список
                UpdateDeviceList();

                // Очищаем ссылки
                if (currentTacheometer?.DeviceId == deviceId)
                    currentTacheometer = null;
                // Like the tacheometer field above, this field would also be replaced by the lazy
                // getter, because GetDevice no longer returns the cached object; clearing it here
                // drops the reference at once.
                if (_currentGNSS?.DeviceId == deviceId)
                    _currentGNSS = null;

                // Даем время для завершения всех операций
                await Task.Delay(1000);

                LogEvent($"Устройство {deviceId} полностью удалено");
            }
            catch (Exception ex)
            {
                // Steps already finished are not undone. For example, if SaveSettings throws, the
                // device is already unregistered and its entry is already gone from the in-memory
                // list before the error is logged and rethrown.
                LogEvent($"Ошибка удаления устройства {deviceId}: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Writes a settings object's connection parameters to the console. Values deserialized
        /// with System.Text.Json arrive as JsonElement, so for those the ValueKind and a typed read
        /// are printed as well.
        /// </summary>
        private void DebugConnectionParameters(DeviceSettings settings)
        {
            Console.WriteLine($"=== Отладка параметров для {settings.DeviceName} ===");
            Console.WriteLine($"ConnectionType: {settings.ConnectionType}");

            if (settings.ConnectionParameters != null)
            {
                foreach (var kvp in settings.ConnectionParameters)
                {
                    Console.WriteLine($"Параметр: {kvp.Key}");
                    Console.WriteLine($"  Тип: {kvp.Value.GetType()}");
                    Console.WriteLine($"  Значение: {kvp.Value}");

                    if (kvp.Value is System.Text.Json.JsonElement jsonElement)
                    {
                        Console.WriteLine($"  Json ValueKind: {jsonElement.ValueKind}");
                        try
                        {
                            // GetInt32 throws for numbers that are not whole 32-bit values, such
                            // as 9600.5 or 3000000000; the catch below prints that error and the
                            // loop goes on to the next parameter.
                            if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.Number)
                            {
                                Console.WriteLine($"  Как число: {jsonElement.GetInt32()}");
                            }
                            else if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.String)
                            {
                                Console.WriteLine($"  Как строка: {jsonElement.GetString()}");
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"  Ошибка преобразования: {ex.Message}");
                        }
                    }
                }
            }
            Console.WriteLine("=== Конец отладки ===");
        }

        private void btnForceRegister_Click(object sender, EventArgs e) { }

        /// <summary>
        /// Lazy lookup. The first registered "TotalStation" that is a UniversalTotalStation is
        /// cached and returned while the manager still holds it under its id; a device removed or
        /// rebuilt under the same id is looked up again. While none is found, the lookup repeats
        /// on every access.
        /// </summary>
        public UniversalTotalStation CurrentTacheometer
        {
            get
            {
                if (currentTacheometer == null || _deviceManager.GetDevice(currentTacheometer.DeviceId) != currentTacheometer)
                {
                    currentTacheometer = _deviceManager
                        .GetDevicesByType("TotalStation")
                        .FirstOrDefault() as UniversalTotalStation;
                }
                return currentTacheometer;
            }
        }

        public bool IsTacheometerAvailable => CurrentTacheometer != null && CurrentTacheometer.IsConnected;

        /// <summary>
        /// Uses the same lazy lookup as CurrentTacheometer, for "GNSS" devices. Only the first
        /// device returned for that type is tried: if it is not a UniversalGnss, the as cast gives
        /// null and the lookup runs again on the next access.
        /// </summary>
        public UniversalGnss CurrentGNSS
        {
            get
            {
                if (_currentGNSS == null || _deviceManager.GetDevice(_currentGNSS.DeviceId) != _currentGNSS)
                {
                    _currentGNSS = _deviceManager
                        .GetDevicesByType("GNSS")
                        .FirstOrDefault() as UniversalGnss;
                }
                return _currentGNSS;
            }
        }

        /// <summary>
        /// Reads CurrentGNSS twice, and either read may repeat the manager lookup. A device that is
        /// registered but not connected counts as unavailable.
        /// </summary>
        public bool IsGNSSAvailable => CurrentGNSS != null && CurrentGNSS.IsConnected;

        private void panel3_Paint(object sender, PaintEventArgs e) { }
        private void panel7_Paint(object sender, PaintEventArgs e) { }
        private void panel10_Paint(object sender, PaintEventArgs e) { }

        private void tableLayoutPanel5_Paint(object sender, PaintEventArgs e) { }

        private void label20_Click(object sender, EventArgs e)
        {
            // GetInstance is called on every click. A visible form is only brought to the front; a
            // hidden one is shown non-modally.
            Qualit form = Qualit.GetInstance();
            if (form.Visible)
            {
                form.Activate();
            }
            else
            {
                form.Show();
            }
        }

        private void textBox28_TextChanged(object sender, EventArgs e) { }

        private void textBox29_TextChanged(object sender, EventArgs e) { }

        /// <summary>
        /// Each survey button passes its current caption and the text of its own paired text box to
        /// surv. Because ShowEditDialog lets the user edit the caption, what is sent follows the
        /// edited text, not the designer text.
        /// </summary>
        private void button49_Click(object sender, EventArgs e)
        {
            surv(button49.Text, textBox29.Text);
        }


        /// <summary>
        /// Gives every listed button a right-button MouseDown handler that opens ShowEditDialog.
        /// Each call adds another subscription, so calling this twice would open the dialog twice
        /// per right-click, one after the other.
        /// </summary>
        private void SetupRightClickForSpecificButtons()
        {
            var buttonSide = new List<Button>
        {
            button43, button49, button50, button51, button52,
            button53, button54, button55, button56, button59,
            button69, button70, button71, button72, button73,
            button74, button75, button76, button60, button85,
            button86, button87, button88, button89, button90,
            button91, button92, button57, button61, button62,
            button63, button64, button65, button66, button67,
            button68, button58, button77, button78, button79,
            button80, button81, button82, button83, button84 ,
            Button9,Button10,Button11,Button12,Button13,Button14,
            Button15,Button16,Button17,button93,Button22
            
        };

            foreach (var btn in buttonSide)
            {
                // Null fields are skipped here. The long-press setup below has no such check.
                if (btn != null)
                {
                    // Добавляем ПКМ-обработчик
                    btn.MouseDown += (sender, e) =>
                    {
                        // Only the right button reacts, and any ContextMenuStrip is removed below
                        // so that a right-click opens just this dialog.
                        if (e.Button == MouseButtons.Right)
                        {
                            ShowEditDialog(btn);
                        }
                    };

                    // Удаляем контекстное меню, если оно осталось
                    btn.ContextMenuStrip = null;
                }
            }
        }



        /// <summary>
        /// Uses the same button list as SetupRightClickForSpecificButtons, so each button's editor
        /// opens by either right-click or a long left press. AddLongPressHandler dereferences each
        /// button, so every listed field must already be created when this runs.
        /// </summary>
        private void SetupLongPressForAllButtons()
        {
            var buttonSide = new List<Button>
    {
        button43,button49,button50,button51,button52,
        button53,button54,button55,button56,button59,
        button69,button70,button71,button72,button73,
        button74,button75,button76,button60,button85,
        button86,button87,button88,button89,button90,
        button91,button92,button57,button61,button62,
        button63,button64,button65,button66,button67,
        button68,button58,button77,button78,button79,
        button80,button81,button82,button83,button84,
        Button9,Button10,Button11,Button12,Button13,Button14,
            Button15,Button16,Button17,button93,Button22
    };

            foreach (var btn in buttonSide)
            {
                AddLongPressHandler(btn, 800); // 800 мс = 0.8 секунды
            }
        }

        /// <summary>
        /// Each button gets its own Windows Forms timer. Its Tick runs on the UI thread, so it can
        /// open the modal dialog directly. A left press starts the timer; releasing the button or
        /// leaving it within durationMs (800 ms from the caller) stops it, and otherwise Tick
        /// fires.
        /// </summary>
        private void AddLongPressHandler(Button button, int durationMs)
        {
            System.Windows.Forms.Timer longPressTimer = new System.Windows.Forms.Timer();
            longPressTimer.Interval = durationMs;

            longPressTimer.Tick += (s, e) =>
            {
                // The timer is stopped before the modal dialog opens. Otherwise it would keep
                // ticking while the dialog pumps messages and would open further dialogs, one per
                // interval.
                longPressTimer.Stop();
                ShowEditDialog(button);
            };

            button.MouseDown += (s, e) =>
            {
                if (e.Button == MouseButtons.Left)
                    longPressTimer.Start();
            };

            button.MouseUp += (s, e) => longPressTimer.Stop();
            button.MouseLeave += (s, e) => longPressTimer.Stop();

            // The timer lives as long as its button and is disposed together with it.
            button.Disposed += (s, e) => longPressTimer.Dispose();
        }





        /// <summary>
        /// Opens a modal editor for a button. For most buttons, OK replaces the caption with the
        /// typed text, even empty text. For button93 and Button22, matched by Name, the box instead
        /// shows and edits survey.autosurv_dist or survey.dopuskstake_dist with three decimals (2.5
        /// shows as "2.500"), and the caption stays as it is.
        /// </summary>
        private void ShowEditDialog(Button button)
        {
            using (Form form = new Form())
            {
                form.Text = "Редактирование текста кнопки";
                form.Width = 600;
                form.Height = 300;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MaximizeBox = false;
                form.MinimizeBox = false;

                Font bigFont = new Font("Segoe UI", 22, FontStyle.Regular, GraphicsUnit.Point, 204);

                TextBox textBox = new TextBox()
                {
                    Text = button.Text,
                    Width = 540,
                    Height = 60,
                    Top = 40,
                    Left = 20,
                    Font = bigFont,
                    TextAlign = HorizontalAlignment.Center
                };

                Button okButton = new Button()
                {
                    Text = "OK",
                    Top = 140,
                    Left = 180,
                    Width = 150,
                    Height = 60,
                    Font = bigFont
                };

                Button cancelButton = new Button()
                {
                    Text = "Отмена",
                    Top = 140,
                    Left = 350,   // 180 + 150 + 20
                    Width = 150,
                    Height = 60,
                    Font = bigFont
                };
                if (button.Name == "button93")
                {
                    form.Text = "Расстояние для Автозаписи в метрах.";
                    textBox.Text = survey.autosurv_dist.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);

                }
                if (button.Name == "Button22")
                {
                    form.Text = "Допуск в метрах.";
                    textBox.Text = survey.dopuskstake_dist.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);

                }


                // Setting DialogResult on a modal form closes it, so each button both sets the
                // result and ends ShowDialog.
                okButton.Click += (s, e) =>
                {
                    form.DialogResult = DialogResult.OK;
                };

                cancelButton.Click += (s, e) =>
                {
                    form.DialogResult = DialogResult.Cancel;
                };

                form.Controls.AddRange(new Control[] { textBox, okButton, cancelButton });
                // Enter maps to OK and Esc to Cancel. Closing the window with its title-bar button
                // also returns Cancel, so nothing changes.
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;

                // Selecting the whole text lets the first keystroke replace the old value.
                textBox.SelectAll();
                textBox.Focus();
                // Показываем диалог и проверяем результат
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    if (button.Name == "button93")
                    {

                        double dis;
                        // A comma is read as the decimal point, like ".", so "1.5" and "1,5"
                        // both give 1.5.
                        // Text that does not parse leaves the distance unchanged, with no message.
                        if (double.TryParse(textBox.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out dis))
                        {
                            survey.autosurv_dist = dis;// Передаём число
                        }

                    }
                    else if (button.Name == "Button22")
                    {
                        double ddis;
                        // Parses the same way as the auto-record distance. NumberStyles.Any also
                        // accepts a leading sign and surrounding spaces, so " -0.5 " is stored as
                        // -0.5 without a range check.
                        if (double.TryParse(textBox.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out ddis))
                        {
                            survey.dopuskstake_dist = ddis;// Передаём число
                        }
                    }
                    else button.Text = textBox.Text;
                }
            }
        }


        private async void button5_Click_2(object sender, EventArgs e)
        {
            await survey.ZoomExtents();
        }

        private async void button7_Click_2(object sender, EventArgs e)
        {
            // The CAD connection is checked first. The three survey calls are awaited in turn, so
            // the window is activated only after kill_map finishes, and the interactive pan starts
            // last.
            if (acadInstance != null && acadInstance.IsConnected)
            {
                await survey.kill_map();
                await survey.ActivateAutoCADWindowAsync();
                await survey.InteractivePanWithCommand();

            }
            else MessageBox.Show("Сначала подключите CAD-систему на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void button53_Click(object sender, EventArgs e)
        {
            surv(button53.Text, textBox35.Text);
        }

       

        private void button43_Click(object sender, EventArgs e)
        {
            surv(button43.Text, textBox28.Text);
        }

        private void button50_Click_1(object sender, EventArgs e)
        {
            surv(button50.Text, textBox31.Text);
        }

        private void textBox31_TextChanged(object sender, EventArgs e)
        {

        }

        private void button51_Click(object sender, EventArgs e)
        {
            surv(button51.Text, textBox33.Text);
        }

        private void button52_Click(object sender, EventArgs e)
        {
            surv(button52.Text, textBox34.Text);
        }

        private void button54_Click(object sender, EventArgs e)
        {
            surv(button54.Text, textBox36.Text);
        }

        private void button55_Click(object sender, EventArgs e)
        {
            surv(button55.Text, textBox37.Text);
        }

        private void button56_Click(object sender, EventArgs e)
        {
            surv(button56.Text, textBox38.Text);
        }

        private void button59_Click(object sender, EventArgs e)
        {
            surv(button59.Text, textBox41.Text);
        }

        private void button69_Click(object sender, EventArgs e)
        {
            surv(button69.Text, textBox51.Text);
        }

        private void button70_Click(object sender, EventArgs e)
        {
            surv(button70.Text, textBox52.Text);
        }

        private void button71_Click(object sender, EventArgs e)
        {
            surv(button71.Text, textBox53.Text);
        }

        private void button72_Click(object sender, EventArgs e)
        {
            surv(button72.Text, textBox54.Text);
        }

        private void button73_Click(object sender, EventArgs e)
        {
            surv(button73.Text, textBox55.Text);
        }

        private void button74_Click(object sender, EventArgs e)
        {
            surv(button74.Text, textBox56.Text);
        }

        private void button75_Click(object sender, EventArgs e)
        {
            surv(button75.Text, textBox57.Text);
        }

        private void button76_Click(object sender, EventArgs e)
        {
            surv(button76.Text, textBox58.Text);
        }

        /// <summary>
        /// This handler and the ones after it keep the caption-plus-text-box pattern. The pairing
        /// is fixed per handler and does not follow the numbers, e.g. button60 reads textBox42 and
        /// button85 reads textBox67.
        /// </summary>
        private void button60_Click(object sender, EventArgs e)
        {
            surv(button60.Text, textBox42.Text);
        }

        private void button85_Click(object sender, EventArgs e)
        {
            surv(button85.Text, textBox67.Text);
        }

        private void button86_Click(object sender, EventArgs e)
        {
            surv(button86.Text, textBox68.Text);
        }

        private void button87_Click(object sender, EventArgs e)
        {
            surv(button87.Text, textBox69.Text);
        }

        private void button88_Click(object sender, EventArgs e)
        {
            surv(button88.Text, textBox70.Text);
        }

        private void button89_Click(object sender, EventArgs e)
        {
            surv(button89.Text, textBox71.Text);
        }

        private void button90_Click(object sender, EventArgs e)
        {
            surv(button90.Text, textBox72.Text);
        }

        private void button91_Click(object sender, EventArgs e)
        {
            surv(button91.Text, textBox73.Text);
        }

        private void button92_Click(object sender, EventArgs e)
        {
            surv(button92.Text, textBox74.Text);
        }

        private void button57_Click(object sender, EventArgs e)
        {
            surv(button57.Text, textBox39.Text);
        }

        private void button61_Click(object sender, EventArgs e)
        {
            surv(button61.Text, textBox43.Text);
        }

        private void button62_Click(object sender, EventArgs e)
        {
            surv(button62.Text, textBox44.Text);
        }

        private void button63_Click(object sender, EventArgs e)
        {
            surv(button63.Text, textBox45.Text);
        }

        private void button64_Click(object sender, EventArgs e)
        {
            surv(button64.Text, textBox46.Text);
        }

        private void button65_Click(object sender, EventArgs e)
        {
            surv(button65.Text, textBox47.Text);
        }

        private void button66_Click(object sender, EventArgs e)
        {
            surv(button66.Text, textBox48.Text);
        }

        private void button67_Click(object sender, EventArgs e)
        {
            surv(button67.Text, textBox49.Text);
        }

        private void button68_Click(object sender, EventArgs e)
        {
            surv(button68.Text, textBox50.Text);
        }

        private void button58_Click(object sender, EventArgs e)
        {
            surv(button58.Text, textBox40.Text);
        }

        private void button77_Click(object sender, EventArgs e)
        {
            surv(button77.Text, textBox59.Text);
        }

        private void button78_Click(object sender, EventArgs e)
        {
            surv(button78.Text, textBox60.Text);
        }

        private void button79_Click(object sender, EventArgs e)
        {
            surv(button79.Text, textBox61.Text);
        }

        private void button80_Click(object sender, EventArgs e)
        {
            surv(button80.Text, textBox62.Text);
        }

        private void button81_Click(object sender, EventArgs e)
        {
            surv(button81.Text, textBox63.Text);
        }

        private void button82_Click(object sender, EventArgs e)
        {
            surv(button82.Text, textBox64.Text);
        }

        private void button83_Click(object sender, EventArgs e)
        {
            surv(button83.Text, textBox65.Text);
        }

        private void button84_Click(object sender, EventArgs e)
        {
            surv(button84.Text, textBox66.Text);
        }


        /// <summary>
        /// The AhkScriptManager is created on first use and reused on later toggles. When
        /// StartScript returns false or throws, the checkbox is unchecked. If
        /// Parsec_chb_CheckedChanged_1 handles that box, unchecking raises it again and runs
        /// DisableParsecTouchpadMode, which calls StopScript and resets the caption.
        /// </summary>
        private void EnableParsecTouchpadMode()
        {
            try
            {
                if (_ahkManager == null)
                {
                    _ahkManager = new AhkScriptManager();
                }

                if (_ahkManager.StartScript())
                {
                    _isParsecModeEnabled = true;
                    Parsec_chb.Text = "Parsec Mode ✅";
                    LogEvent("Режим Parsec для AutoCAD включен (AHK)");
                }
                else
                {
                    Parsec_chb.Checked = false;
                }
            }
            catch (Exception ex)
            {
                LogEvent($"Ошибка включения режима Parsec: {ex.Message}");
                Parsec_chb.Checked = false;
            }
        }



        private void DisableParsecTouchpadMode()
        {
            try
            {
                // StopScript is skipped when no manager was ever created, and the flag and caption
                // are still reset. If StopScript throws, the flag and caption keep their enabled
                // state and only the error is logged.
                _ahkManager?.StopScript();

                _isParsecModeEnabled = false;
                Parsec_chb.Text = "Parsec Mode";

                LogEvent("Режим Parsec для AutoCAD выключен");
            }
            catch (Exception ex)
            {
                LogEvent($"Ошибка выключения режима Parsec: {ex.Message}");
            }
        }
        /// <summary>
        /// Dispatches on the checkbox's new state, so a change made from code runs the same enable
        /// or disable path as a user click.
        /// </summary>
        private void Parsec_chb_CheckedChanged_1(object sender, EventArgs e)
        {
            if (Parsec_chb.Checked)
            {
                EnableParsecTouchpadMode();
            }
            else
            {
                DisableParsecTouchpadMode();
            }
        }



        /// <summary>
        /// Asks which staking construction to use and stores the answer in stake_plan3point_flag.
        /// Only the "3 точки" button or Enter sets it to true; the other button, Esc or closing the
        /// window sets it to false. TopMost keeps the dialog above other windows while it is open.
        /// </summary>
        private void ShowStakeDialog()
        {
            using (Form form = new Form())
            {
                form.Text = "Выберите тип построения";
                form.Width = 600;
                form.Height = 300;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MaximizeBox = true;
                form.MinimizeBox = true;
                form.TopMost = true;

                Font bigFont = new Font("Segoe UI", 20, FontStyle.Regular, GraphicsUnit.Point, 204);

                Button okButton = new Button()
                {
                    Text = "3 точки",
                    Top = 140,
                    Left = 50,
                    Width = 200,
                    Height = 60,
                    Font = bigFont
                };

                Button cancelButton = new Button()
                {
                    Text = "3Д Полилин.",
                    Top = 140,
                    Left = 350,
                    Width = 200,
                    Height = 60,
                    Font = bigFont
                };



                okButton.Click += (s, e) =>
                {
                    form.DialogResult = DialogResult.OK;
                };

                cancelButton.Click += (s, e) =>
                {
                    form.DialogResult = DialogResult.Cancel;
                };

                form.Controls.AddRange(new Control[] { okButton, cancelButton });
                form.AcceptButton = okButton;
                form.CancelButton = cancelButton;



                // Показываем диалог и проверяем результат
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                 stake_plan3point_flag = true;

                }
                else
                {
                    stake_plan3point_flag = false;
                }

            }
        }
        /// <summary>
        /// Brings the CAD main window to the front using its HWND, restoring it first if it is
        /// minimized. It does nothing when no application object is available, and any exception,
        /// for example from reading HWND, is only written to the console.
        /// </summary>
        public void ActivateAutoCADWindow()
        {
            if (acadInstance?.AcadApp != null)
            {
                try
                {
                    // HWND is read as a number and wrapped in an IntPtr for the native window
                    // calls.
                    IntPtr hWnd = new IntPtr(acadInstance.AcadApp.HWND);

                    if (NativeMethods.IsIconic(hWnd))
                    {
                        NativeMethods.ShowWindow(hWnd, 9); // SW_RESTORE
                    }

                    NativeMethods.SetForegroundWindow(hWnd);
                    NativeMethods.BringWindowToTop(hWnd);
                }

                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка при активации окна AutoCAD: {ex.Message}");
                }
            }
        }

        private async void button18_Click(object sender, EventArgs e)
        {
            // kill_map is awaited before Close, so the form closes only after kill_map completes;
            // if kill_map throws, Close is never reached.
            await survey.kill_map();
            Close();
        }

        /// <summary>
        /// Only direct children of the form are visited, so buttons inside panels or layout
        /// containers keep their padding. AutoScaleMode.Dpi makes the form scale with the display
        /// DPI instead of the font size.
        /// </summary>
        private void ConfigureForTouch()
        {
            // Увеличьте все кнопки и контролы для удобства пальца
            foreach (Control control in Controls)
            {
                if (control is Button button)
                {
                    button.Padding = new Padding(10);
                }
                else if (control is ComboBox comboBox)
                {
                }
            }

            DoubleBuffered = true;

            // Увеличьте интерфейс для работы с пальцами
            AutoScaleMode = AutoScaleMode.Dpi;
        }

        private void button19_Click(object sender, EventArgs e)
        {
            survey.command_Enter();
        }

        /// <summary>
        /// Subscribes a DataReceived handler on each device registered as "RTK" that is a
        /// BaseDevice and writes a console line for each one; other devices are skipped without a
        /// message. Nothing is unsubscribed, so each call adds another handler to the same devices.
        /// </summary>
        private void SetupRtkToGnssForwarding()
        {
            try
            {
                // Находим устройства RTK
                var rtkDevices = _deviceManager.GetDevicesByType("RTK");

                foreach (var device in rtkDevices)
                {
                    // Настраиваем обработчик данных
                    if (device is BaseDevice baseDevice)
                    {
                        baseDevice.DataReceived += (sender, e) =>
                        {
                            try
                            {
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"❌ Ошибка пересылки RTK данных: {ex.Message}");
                            }
                        };

                        Console.WriteLine($"✅ Пересылка RTK->GNSS настроена для {device.DeviceId}");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка настройки RTK пересылки: {ex.Message}");
            }
        }




        /// <summary>
        /// This is async void. When TS_check is checked, survey.mapflag is cleared before kill_map
        /// and the other flags and coomand_dist only after it completes, and the label and battery
        /// reset wait for that await too. When the box is unchecked, only the label is cleared and
        /// the battery display is set to 0.
        /// </summary>
        private async void ts_disconnect()
        {
            if (TS_check.Checked)
            {
                survey.mapflag = false;
                await survey.kill_map();
                coomand_dist = 0;
                mapflag = false;
                SurvFlag = false;
                survey.SurvFlag = false;
            }
           
            label12.Text = "";

            Battery_text(0);
        }
        /// <summary>
        /// GNSS counterpart of ts_disconnect, gated by GNSS_rb instead of TS_check. It leaves
        /// coomand_dist alone and clears the status, satellite and two other labels before the GNSS
        /// battery display is set to 0.
        /// </summary>
        private async void gnss_disconnect()
        {
           
            if (GNSS_rb.Checked)
            {
                survey.mapflag = false;
                await survey.kill_map();
                mapflag = false;
                SurvFlag = false;
                survey.SurvFlag = false;
            }
          
            lblStatus.Text = ""; label19.Text = ""; label20.Text = ""; sat_label.Text = "";

            
            Battery_GNSS_text(0);
        }



    }//Закрывающиеся скобки мэйн формы

}
