/*
 * A WinForms dialog that edits one device's connection settings (name, auto-connect, connection
 * type, type-specific parameters and, for TotalStation devices, a protocol) and can save them,
 * connect, disconnect or rebuild the device through the DeviceManager singleton. The constructor
 * finds or creates the DeviceSettings entry and builds the fixed controls. LoadSettings then
 * selects the saved type, which rebuilds the parameter panel and copies saved values into it
 * through the shared _paramControls map. Each type's builder registers its inputs in that map
 * under parameter keys, and GetConnectionParameters and GetConnectionParametersArray read them
 * back as a keyed dictionary for storage and a positional array for device creation. Connecting
 * saves the settings, unregisters the device, creates a replacement under the same ID and connects
 * it, while StatusChanged events keep the Connect and Disconnect buttons in step; NTRIP mount
 * points and paired Bluetooth devices are fetched on the thread pool.
 */
using TelteVio.GnssDevices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelteVio.Devices
{
    public class DeviceConnectionForm : Form
    {
        /// <summary>
        /// The device being configured; RecreateDeviceWithNewSettings swaps in the instance
        /// DeviceManager creates, so every later call (button handlers, status checks, the
        /// OnFormClosed unsubscribe) acts on that replacement.
        /// </summary>
        private IDevice _device;
        /// <summary>
        /// Settings entry edited by the form: either the matching object from _allSettings or a
        /// fresh one, which joins the list only when SaveSettingsToDevice adds it.
        /// </summary>
        private DeviceSettings _settings;
        /// <summary>
        /// The caller's list of all device settings; SaveSettingsToDevice and
        /// RecreateDeviceWithNewSettings change it in place and pass the whole list to
        /// DeviceSettings.SaveSettings.
        /// </summary>
        private List<DeviceSettings> _allSettings;
        /// <summary>
        /// Singleton taken from DeviceManager.Instance; every connect, disconnect, unregister and
        /// create goes through it by device ID.
        /// </summary>
        private DeviceManager _deviceManager;

        // Компоненты управления
        private ComboBox cmbConnectionType;
        /// <summary>
        /// Holds only the controls of the currently selected connection type;
        /// ShowConnectionParameters clears and refills it on every type change.
        /// </summary>
        private Panel pnlConnectionParams;
        private Button btnConnect;
        private Button btnDisconnect;
        private Button btnSave;
        private Button btnCancel;
        private TextBox txtDeviceName;
        private CheckBox chkAutoConnect;
        /// <summary>
        /// Created only when DeviceType is exactly "TotalStation" and null otherwise, which is why
        /// every reader checks it for null first.
        /// </summary>
        private ComboBox cmbProtocolType;
        /// <summary>
        /// Set from MainForm.CurrentInstance at the end of the constructor; ConnectDeviceSimple
        /// writes its log lines through it.
        /// </summary>
        private readonly MainForm mainForm;
        /// <summary>
        /// These four are reassigned each time the NTRIP panel is built, so they point at the
        /// latest NTRIP controls; btnLoadMountPoints_Click relies on that.
        /// </summary>
        private ComboBox cmbMountPoint;
        private Button btnLoadMountPoints;
        private ProgressBar progressBarMountPoints;
        private Label lblMountPointsStatus;

        // Параметры подключения
        private Dictionary<string, Control> _paramControls;

        /// <summary>
        /// Order matters: settings are resolved first because InitializeComponent reads them for
        /// the default name and check box, and LoadSettings needs the controls that
        /// InitializeComponent creates.
        /// </summary>
        public DeviceConnectionForm(IDevice device, List<DeviceSettings> allSettings)
        {
            _device = device;
            // The lookup is by DeviceId. When nothing matches, a new entry is seeded with the
            // device type as both type and name and with the device's current ConnectionType, so
            // LoadSettings selects that type rather than the first one in the list.
            _allSettings = allSettings;
            // Гарантированно создаем настройки с текущим ConnectionType устройства
            _settings = allSettings.FirstOrDefault(s => s.DeviceId == device.DeviceId) ?? new DeviceSettings
            {
                DeviceId = device.DeviceId,
                DeviceType = device.DeviceType,
                DeviceName = device.DeviceType,
                ConnectionType = device.ConnectionType // Важно: устанавливаем тип из устройства
            };

            // Diagnostic console trace; values under the key "Password" go through MaskForLog and
            // print as ***.
            Console.WriteLine($"Загружаем настройки для устройства: {device.DeviceId}");
            Console.WriteLine($"Тип подключения: {_settings.ConnectionType}");
            Console.WriteLine($"Параметры: {string.Join(", ", _settings.ConnectionParameters.Select(kv => $"{kv.Key}={MaskForLog(kv.Key, kv.Value)}"))}");

            _deviceManager = DeviceManager.Instance;
            // Filled by the Show*Parameters builders; it must exist before LoadSettings triggers
            // the first panel build.
            _paramControls = new Dictionary<string, Control>();

            // InitializeComponent builds the fixed controls and hooks SelectedIndexChanged.
            // LoadSettings then selects the saved type, which fires that handler and builds the
            // parameter panel.
            InitializeComponent();
            // LoadSettings is async void. For Bluetooth settings it pauses at its Task.Delay, and
            // the rest (panel build, name and check box refresh) finishes after the constructor
            // has returned.
            LoadSettings();

            // This runs last, after the controls are built and settings loaded; with no current
            // MainForm the constructor throws InvalidOperationException and no form is returned to
            // the caller.
            mainForm = MainForm.CurrentInstance;
                if (mainForm == null)
                {
                    throw new InvalidOperationException("MainForm не инициализирован");
                }
            
        }

        /// <summary>
        /// Builds the fixed controls with a running yPos that grows by 65 per row: name at 15,
        /// auto-connect at 80, connection type at 145, the TotalStation-only protocol row at 210,
        /// then the panel at 210 or 275. Buttons sit 210 below the panel top (200 height plus a 10
        /// gap). Four 130-wide buttons with three 10 gaps span 550, so the first starts at
        /// ClientSize.Width/2 − 275. SelectedIndexChanged is hooked before LoadSettings selects a
        /// type, so that selection builds the panel. ConfigureForTouch only sees the controls added
        /// by this point.
        /// </summary>
        private void InitializeComponent()
        {
            // Строго фиксированный размер без возможности изменения
            // Установка размеров и заголовка
            this.Size = new System.Drawing.Size(800, 600);
            this.Text = "Настройка подключения - " + _device.DeviceType;

            // Фиксированные свойства формы
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular); // Увеличили базовый шрифт

            // Увеличенные отступы и размеры элементов
            int yPos = 15;
            int rowHeight = 65; // Высота строки
            int labelWidth = 180; // Увеличили ширину пояснений
            int controlWidth = 300; // Увеличили ширину полей ввода
            int controlHeight = 45; // Увеличили высоту полей ввода
            int leftMargin = 15;

            // Название устройства
            var lblName = new Label
            {
                Text = "Название:",
                Location = new System.Drawing.Point(leftMargin, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            txtDeviceName = new TextBox
            {
                Location = new System.Drawing.Point(leftMargin + labelWidth + 10, yPos),
                Size = new System.Drawing.Size(controlWidth, controlHeight),
                Text = _settings.DeviceName ?? _device.DeviceType,
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            yPos += rowHeight;

            // Автоподключение
            chkAutoConnect = new CheckBox
            {
                Text = "Автоподключение при запуске",
                Location = new System.Drawing.Point(leftMargin, yPos),
                Size = new System.Drawing.Size(500, controlHeight),
                Checked = _settings.AutoConnect,
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            yPos += rowHeight;

            // Тип подключения
            var lblConnType = new Label
            {
                Text = "Тип подключения:",
                Location = new System.Drawing.Point(leftMargin, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            cmbConnectionType = new ComboBox
            {
                Location = new System.Drawing.Point(leftMargin + labelWidth + 10, yPos),
                Size = new System.Drawing.Size(controlWidth, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            cmbConnectionType.Items.AddRange((object[])Enum.GetValues(typeof(ConnectionType)).Cast<object>().ToArray());
            cmbConnectionType.SelectedIndexChanged += cmbConnectionType_SelectedIndexChanged;

            yPos += rowHeight;

            // Протокол (только для TotalStation)
            if (_device.DeviceType == "TotalStation")
            {
                var lblProtocol = new Label
                {
                    Text = "Протокол:",
                    Location = new System.Drawing.Point(leftMargin, yPos),
                    Size = new System.Drawing.Size(labelWidth, controlHeight),
                    Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                    TextAlign = System.Drawing.ContentAlignment.MiddleLeft
                };

                cmbProtocolType = new ComboBox
                {
                    Location = new System.Drawing.Point(leftMargin + labelWidth + 10, yPos),
                    Size = new System.Drawing.Size(controlWidth, controlHeight),
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Name = "cmbProtocolType",
                    Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
                };

                // Добавляем протоколы
                cmbProtocolType.Items.AddRange(new object[]
                {
                    "Leica GeoCom",
                    "Leica GSI",
                    "Sokkia/Topcon",
                    "Topcon 1",
                    "Topcon 0.1",
                    "Nikon",
                    "Trimble",
                    "EFT",
                    "Hi-Target",
                    "FOIF",
                    "Alfa GeoCom"
                });

                // Выбираем значение по умолчанию
                cmbProtocolType.SelectedIndex = 0;

                this.Controls.AddRange(new Control[] { lblProtocol, cmbProtocolType });
                yPos += rowHeight;
            }

            // Панель параметров подключения
            pnlConnectionParams = new Panel
            {
                Location = new System.Drawing.Point(leftMargin, yPos),
                Size = new System.Drawing.Size(770, 200),
                BorderStyle = BorderStyle.FixedSingle,
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            yPos += 210;

            // Кнопки управления (компактные)
            int buttonWidth = 130;
            int buttonHeight = 50;
            int buttonSpacing = 10;

            // Общий размер всех 4 кнопок + отступы
            int totalButtonsWidth = buttonWidth * 4 + buttonSpacing * 3; // 4 кнопки + 3 промежутка

            // Центр формы
            int formCenter = ClientSize.Width / 2;

            // Начальная позиция для первой кнопки
            int xStartButtons = formCenter - (totalButtonsWidth / 2);

            // Первая кнопка - Подключить
            btnConnect = new Button
            {
                Text = "Подкл.",
                Location = new System.Drawing.Point(xStartButtons, yPos),
                Size = new System.Drawing.Size(buttonWidth, buttonHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false
            };

            // Вторая кнопка - Отключить
            btnDisconnect = new Button
            {
                Text = "Откл.",
                Location = new System.Drawing.Point(xStartButtons + buttonWidth + buttonSpacing, yPos),
                Size = new System.Drawing.Size(buttonWidth, buttonHeight),
                Enabled = false,
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false
            };

            // Третья кнопка - Сохранить
            btnSave = new Button
            {
                Text = "Сохр.",
                Location = new System.Drawing.Point(xStartButtons + (buttonWidth + buttonSpacing) * 2, yPos),
                Size = new System.Drawing.Size(buttonWidth, buttonHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false
            };

            // Четвертая кнопка - Отмена
            btnCancel = new Button
            {
                Text = "Отмена",
                Location = new System.Drawing.Point(xStartButtons + (buttonWidth + buttonSpacing) * 3, yPos),
                Size = new System.Drawing.Size(buttonWidth, buttonHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false
            };
            var btnApplySettings = new Button
            {
                Text = "Применить",
                Location = new System.Drawing.Point(btnSave.Left - 130, btnSave.Top),
                Size = new System.Drawing.Size(100, buttonHeight),
                Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false
            };
            btnApplySettings.Click += btnApplySettings_Click;

            // Обработчики событий
            btnConnect.Click += btnConnect_Click;
            btnDisconnect.Click += btnDisconnect_Click;
            btnSave.Click += btnSave_Click;
            btnCancel.Click += btnCancel_Click;
            _device.StatusChanged += Device_StatusChanged;

            this.Controls.AddRange(new Control[]
            {
                lblName, txtDeviceName,
                chkAutoConnect,
                lblConnType, cmbConnectionType,
                pnlConnectionParams,
                btnConnect, btnDisconnect,
                btnSave, btnCancel
            });

            UpdateConnectionButtons();
            ConfigureForTouch();
        }
        /// <summary>
        /// Connects by ID through DeviceManager, looking the device up again instead of using
        /// _device. An unknown or already connected ID ends with a message box and no connect
        /// attempt.
        /// </summary>
        private async void ConnectDeviceSimple(string deviceId)
        {
            try
            {
                var device = _deviceManager.GetDevice(deviceId);
                if (device == null)
                {
                    MessageBox.Show("Устройство не найдено", "Ошибка",
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (device.IsConnected)
                {
                    MessageBox.Show("Устройство уже подключено", "Информация",
                                   MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Простое подключение без сложных проверок
                bool result = await _deviceManager.ConnectDeviceAsync(deviceId);

                // The outcome is only logged through mainForm. On success the method then waits 2
                // s before returning, and nothing awaits it because it is async void.
                if (result)
                {
                    mainForm.LogEvent($"Устройство {deviceId} успешно подключено");

                    // Ждем 2 секунды
                    await Task.Delay(2000);

                }
                else
                {
                    mainForm.LogEvent($"Не удалось подключить устройство {deviceId}");
                }
            }
            catch (Exception ex)
            {
                // Every exception, including a failed lookup or connect, ends here as a log line,
                // so none escapes the async void method to the WinForms message loop.
                mainForm.LogEvent($"Ошибка подключения устройства {deviceId}: {ex.Message}");
            }
        }
        /// <summary>
        /// For a connected device, Yes rebuilds the device from the current controls and connects
        /// it again, and No changes nothing. For a disconnected device the form's values are only
        /// saved. The rebuild path stores the new type and parameters through
        /// RecreateDeviceWithNewSettings but not the name or auto-connect flag, which only
        /// SaveSettingsToDevice writes.
        /// </summary>
        private async void btnApplySettings_Click(object sender, EventArgs e)
        {
            try
            {
                // Если устройство уже подключено, предлагаем переподключиться
                if (_device.IsConnected)
                {
                    var result = MessageBox.Show(
                        "Для применения новых настроек необходимо переподключить устройство. Переподключить сейчас?",
                        "Применение настроек",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                    {
                        // RecreateDeviceWithNewSettings disconnects before unregistering, so the
                        // connect that follows targets the newly created instance registered under
                        // the same ID.
                        await RecreateDeviceWithNewSettings();
                        await _deviceManager.ConnectDeviceAsync(_device.DeviceId);
                    }
                }
                else
                {
                    // Просто сохраняем новые настройки
                    SaveSettingsToDevice();
                }
            }
            catch (Exception ex)
            {
                // Failures from parameter parsing, saving or the manager calls are shown here
                // instead of escaping the async void handler.
                MessageBox.Show("Ошибка применения настроек: " + ex.Message,
                               "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Called at the end of InitializeComponent, before LoadSettings fills the parameter panel.
        /// The padding, drop-down height and minimum size therefore reach only the controls present
        /// at that moment; controls added to the panel later keep their defaults.
        /// </summary>
        private void ConfigureForTouch()
        {
            // Увеличиваем кликабильные области
            foreach (Control control in this.Controls)
            {
                // This first pass walks only the form's direct children, so buttons and combo
                // boxes nested in the panel are not touched by it.
                if (control is Button btn)
                {
                    btn.Padding = new Padding(8);
                }
                else if (control is ComboBox cmb)
                {
                    cmb.DropDownHeight = 400; // Увеличиваем высоту выпадающего списка
                }

            }

            // Добавляем буферизацию для плавной работы
            this.DoubleBuffered = true;
            this.AutoScaleMode = AutoScaleMode.Dpi;

            // Фиксируем минимальный размер элементов
            foreach (Control control in GetAllControls(this))
            {
                // Applied to every control that GetAllControls yields, nested ones included, so
                // none of the controls present now can be sized below 40×35.
                control.MinimumSize = new System.Drawing.Size(40, 35);
            }
        }

        // Вспомогательный метод для получения всех дочерних элементов
        private IEnumerable<Control> GetAllControls(Control parent)
        {
            // Depth-first, with each parent before its children: for a form holding a panel with
            // two text boxes, it yields the panel, then both boxes, then the next top-level
            // control. It is lazy, so the tree is read while the caller enumerates.
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in GetAllControls(control))
                    yield return child;
            }
        }

        /// <summary>
        /// StatusChanged can be raised off the UI thread. The handler re-enters itself through
        /// Invoke, which blocks the raising thread until the UI thread has updated the buttons.
        /// </summary>
        private void Device_StatusChanged(object sender, DeviceStatusChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => Device_StatusChanged(sender, e)));
                return;
            }

            UpdateConnectionButtons();
        }

        /// <summary>
        /// Pushes _settings into the controls. Selecting the saved type raises SelectedIndexChanged
        /// and builds the panel, and the explicit ShowConnectionParameters call below builds it
        /// again. The panel and _paramControls are therefore rebuilt twice, with the saved values
        /// applied each time.
        /// </summary>
        private async void LoadSettings()
        {
            // Заполняем тип подключения
            Console.WriteLine("LoadSettings()");
            // The enum's zero value counts as "no saved type" and falls back to the first listed
            // type. SelectedItem matches by Equals, so the boxed enum value finds its entry among
            // the boxed values that Enum.GetValues put in the list.
            if (_settings.ConnectionType != 0)
            {
                Console.WriteLine($"Устанавливаем тип подключения: {_settings.ConnectionType}");
                cmbConnectionType.SelectedItem = _settings.ConnectionType;
            }
            else
            {
                cmbConnectionType.SelectedIndex = 0;
            }

            // Устанавливаем протокол для TotalStation
            if (_device.DeviceType == "TotalStation" && cmbProtocolType != null)
            {
                // The protocol comes from the saved "ProtocolType" parameter and is matched
                // against the eleven listed names by SelectComboBoxItem; a missing or empty value
                // leaves the first protocol selected.
                if (_settings.ConnectionParameters != null &&
                    _settings.ConnectionParameters.ContainsKey("ProtocolType"))
                {
                    string protocolType = _settings.ConnectionParameters["ProtocolType"]?.ToString();
                    if (!string.IsNullOrEmpty(protocolType))
                    {
                        SelectComboBoxItem(cmbProtocolType, protocolType);
                    }
                }
            }

            // Для существующих устройств Bluetooth даем время на загрузку списка
            if (_settings.ConnectionType == ConnectionType.BluetoothClassic)
            {
                // The 500 ms pause gives the paired-device search a head start before parameters
                // are applied. WaitForBluetoothDevicesLoaded then waits until the list has loaded.
                await Task.Delay(500); // Даем время на начало загрузки списка устройств
            }
            // Показываем параметры для выбранного типа
            ShowConnectionParameters();

            // Загружаем конкретные параметры подключения
            LoadConnectionParameters();

            // Заполняем общие поля
            txtDeviceName.Text = _settings.DeviceName ?? _device.DeviceType;
            chkAutoConnect.Checked = _settings.AutoConnect;
            Console.WriteLine("LoadSettings завершен");
        }

        /// <summary>
        /// Each user change of type rebuilds the panel. Because ShowConnectionParameters also
        /// reloads saved values, fields shared between types are refilled from the stored settings.
        /// </summary>
        private void cmbConnectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowConnectionParameters();
        }

        /// <summary>
        /// Clears the panel and the key map before calling the matching builder, so a key from the
        /// previous type never points at a removed control.
        /// </summary>
        private void ShowConnectionParameters()
        {
            pnlConnectionParams.Controls.Clear();
            _paramControls.Clear();

            // With nothing selected, both the panel and _paramControls stay empty, so later reads
            // find no keys.
            if (cmbConnectionType.SelectedItem == null) return;

            var connType = (ConnectionType)cmbConnectionType.SelectedItem;
            Console.WriteLine($"Показываем параметры для типа: {connType}");

            // A ConnectionType value without a case here leaves the panel empty.
            switch (connType)
            {
                case ConnectionType.Serial:
                    ShowSerialParameters();
                    break;
                case ConnectionType.BluetoothClassic:
                    ShowBluetoothClassicParameters();
                    break;
                case ConnectionType.TcpIp:
                    ShowTcpIpParameters();
                    break;
                case ConnectionType.NTRIP:
                    ShowNtripParameters();
                    break;
            }

            // Saved values are applied whenever any type is saved, even if it differs from the one
            // now selected; only keys the new panel registered are used. Example: with saved NTRIP
            // settings, choosing TcpIp fills both text boxes from the NTRIP Host and Port, while
            // MountPoint, Username and Password find no control and are only logged.
            if (_settings.ConnectionType != 0)
            {
                LoadConnectionParameters();
            }
        }

        /// <summary>
        /// Registers PortName and BaudRate, the keys that both parameter readers use for Serial.
        /// The baud list starts at 9600 and is replaced by any saved value once
        /// LoadConnectionParameters runs.
        /// </summary>
        private void ShowSerialParameters()
        {
            int yPos = 15;
            int labelWidth = 120;
            int controlWidth = 200;
            int controlHeight = 40;

            var lblPort = new Label
            {
                Text = "COM порт:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var cmbPort = new ComboBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(controlWidth, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Name = "cmbPort",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            // The second row is 50 below the first, so rows sit at 15 and 65 with 40-high
            // controls, inside the 200-high panel.
            yPos += 50;

            var lblBaudRate = new Label
            {
                Text = "Скорость:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var cmbBaudRate = new ComboBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(controlWidth, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Name = "cmbBaudRate",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            cmbBaudRate.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            cmbBaudRate.SelectedIndex = 0;

            // Загрузка доступных COM портов
            LoadAvailableComPorts(cmbPort);

            // The "BaudRate" key is shared with the Bluetooth panel, so a saved baud rate carries
            // over when switching between the two types.
            pnlConnectionParams.Controls.AddRange(new Control[] { lblPort, cmbPort, lblBaudRate, cmbBaudRate });
            _paramControls["PortName"] = cmbPort;
            _paramControls["BaudRate"] = cmbBaudRate;
        }

        /// <summary>
        /// The device combo first shows a loading placeholder string and later BluetoothDeviceInfo
        /// items; readers tell a real device from a message string by checking the item type. Only
        /// Device and BaudRate are registered here, so lookups of ConnectionMode elsewhere fall
        /// back to mode 0.
        /// </summary>
        private void ShowBluetoothClassicParameters()
        {
            int yPos = 15;
            int labelWidth = 120;
            int controlWidth = 250;
            int controlHeight = 40;
            int btnWidth = 100;

            var lblDevice = new Label
            {
                Text = "Устройство:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var cmbDevice = new ComboBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(controlWidth, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Name = "cmbDevice",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            // Кнопка "Обновить список" без горячих клавиш
            var btnRefresh = new Button
            {
                Text = "Обновить",
                Location = new System.Drawing.Point(10 + labelWidth + 5 + controlWidth + 10, yPos),
                Size = new System.Drawing.Size(btnWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false
            };

            yPos += 50;

            // Скорость
            var lblBaudRate = new Label
            {
                Text = "Скорость:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var cmbBaudRate = new ComboBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(controlWidth, controlHeight),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Name = "cmbBaudRate",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            cmbBaudRate.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            cmbBaudRate.SelectedIndex = 0;

            // Refresh awaits a fresh load of paired devices, which replaces everything listed,
            // including any selection restored from settings.
            btnRefresh.Click += async (s, e) => await LoadPairedBluetoothDevices(cmbDevice);

            // Загрузка сопряженных Bluetooth устройств
            LoadPairedBluetoothDevices(cmbDevice);

            // Добавляем все элементы на панель
            pnlConnectionParams.Controls.AddRange(new Control[]
            {
        lblDevice, cmbDevice, btnRefresh,
        lblBaudRate, cmbBaudRate
            });

            // The load started above is not awaited, so when these keys are registered the combo
            // still shows the placeholder. LoadBluetoothClassicParameters polls until the real
            // list arrives before it selects the saved address.
            _paramControls["Device"] = cmbDevice;
            _paramControls["BaudRate"] = cmbBaudRate;
        }

        /// <summary>
        /// The text boxes start with a default host and port 5000, so an unsaved TCP setup has
        /// values; LoadConnectionParameters then overwrites them with any saved Host and Port.
        /// </summary>
        private void ShowTcpIpParameters()
        {
            int yPos = 15;
            int labelWidth = 120;
            int controlWidth = 250;
            int controlHeight = 40;

            var lblHost = new Label
            {
                Text = "IP адрес:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var txtHost = new TextBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(controlWidth, controlHeight),
                Name = "txtHost",
                Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular),
                Text = "gnss-server.example"
            };

            yPos += 50;

            var lblPort = new Label
            {
                Text = "Порт:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var txtPort = new TextBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(150, controlHeight),
                Text = "5000",
                Name = "txtPort",
                Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular)
            };

            pnlConnectionParams.Controls.AddRange(new Control[] { lblHost, txtHost, lblPort, txtPort });
            _paramControls["Host"] = txtHost;
            _paramControls["Port"] = txtPort;
        }
        /// <summary>
        /// Positions are sums of the widths to their left. Row one: host box at x 135, port label
        /// at 325 (60 wide), port box at 390. Row three: password box at 10+120+5+180+10+90+5 = 420
        /// and 180−50−5 = 125 wide, eye button at 420+125+5 = 550, ending at 600 inside the
        /// 770-wide panel. Rows sit at y 15 and 65, the status line at 115 and the credentials at
        /// 145, whose 40-high controls end at 185, inside the 200-high panel.
        /// </summary>
        private void ShowNtripParameters()
        {
            int yPos = 15;
            int rowHeight = 50;
            int labelWidth = 120;
            int controlHeight = 40;
            int smallControlWidth = 100;
            int buttonHeight = 50;
            int buttonWidth = 50;

            // Ряд 1: Сервер и порт
            var lblHost = new Label
            {
                Text = "Сервер:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var txtHost = new TextBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(180, controlHeight),
                Name = "txtHost",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            var lblPort = new Label
            {
                Text = "Порт:",
                Location = new System.Drawing.Point(10 + labelWidth + 5 + 180 + 10, yPos),
                Size = new System.Drawing.Size(smallControlWidth - 40, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 15F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var txtPort = new TextBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5 + 180 + 10 + smallControlWidth - 40 + 5, yPos),
                Size = new System.Drawing.Size(80, controlHeight),
                Text = "2101",
                Name = "txtPort",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            yPos += rowHeight;

            // Ряд 2: Mount Point (ComboBox с кнопкой загрузки)
            var lblMountPoint = new Label
            {
                Text = "Mount Point:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            cmbMountPoint = new ComboBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(180, controlHeight),
                Name = "txtMountPoint",
                DropDownStyle = ComboBoxStyle.DropDown, // Позволяет вводить вручную
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
            };

            // Starts btnLoadMountPoints_Click, which reads host, port and credentials from
            // _paramControls and refills cmbMountPoint.
            btnLoadMountPoints = new Button
            {
                Text = "Загруз.",
                Location = new System.Drawing.Point(10 + labelWidth + 5 + 180 + 10, yPos),
                Size = new System.Drawing.Size(smallControlWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false
            };
            btnLoadMountPoints.Click += btnLoadMountPoints_Click;

            // Marquee style shows activity without a percentage; the bar is visible only while the
            // source table request runs.
            progressBarMountPoints = new ProgressBar
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5 + 180 + 10 + smallControlWidth + 5, yPos),
                Size = new System.Drawing.Size(80, controlHeight),
                Visible = false,
                Style = System.Windows.Forms.ProgressBarStyle.Marquee
            };

            yPos += rowHeight;

            // Строка статуса
            lblMountPointsStatus = new Label
            {
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(500, 25),
                Text = "",
                ForeColor = System.Drawing.Color.Blue,
                Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            yPos += 30;

            // Ряд 3: Имя пользователя и пароль
            var lblUsername = new Label
            {
                Text = "Имя:",
                Location = new System.Drawing.Point(10, yPos),
                Size = new System.Drawing.Size(labelWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var txtUsername = new TextBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5, yPos),
                Size = new System.Drawing.Size(180, controlHeight),
                Name = "txtUsername",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            var lblPassword = new Label
            {
                Text = "Пароль:",
                Location = new System.Drawing.Point(10 + labelWidth + 5 + 180 + 10, yPos),
                Size = new System.Drawing.Size(smallControlWidth - 10, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 15F, System.Drawing.FontStyle.Regular),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };

            var txtPassword = new TextBox
            {
                Location = new System.Drawing.Point(10 + labelWidth + 5 + 180 + 10 + smallControlWidth - 10 + 5, yPos),
                Size = new System.Drawing.Size(180 - buttonWidth - 5, controlHeight),
                UseSystemPasswordChar = true,
                Name = "txtPassword",
                Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular)
            };

            var btnShowPassword = new Button
            {
                Text = "👁",
                Location = new System.Drawing.Point(
                    10 + labelWidth + 5 + 180 + 10 + smallControlWidth - 10 + 5 + (180 - buttonWidth - 5) + 5,
                    yPos),
                Size = new System.Drawing.Size(buttonWidth, controlHeight),
                Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular),
                UseMnemonic = false,
                BackColor = System.Drawing.SystemColors.Control,
                FlatStyle = FlatStyle.Flat
            };

            // Flips the masking on each click; the button shows the eye while characters are
            // hidden and the lock while they are visible.
            btnShowPassword.Click += (s, e) =>
            {
                txtPassword.UseSystemPasswordChar = !txtPassword.UseSystemPasswordChar;
                btnShowPassword.Text = txtPassword.UseSystemPasswordChar ? "👁" : "🔒";
            };

            // Добавляем все контролы на panel
            pnlConnectionParams.Controls.AddRange(new Control[]
            {
                lblHost, txtHost,
                lblPort, txtPort,
                lblMountPoint, cmbMountPoint, btnLoadMountPoints, progressBarMountPoints,
                lblMountPointsStatus,
                lblUsername, txtUsername,
                lblPassword, txtPassword, btnShowPassword
            });

            // Сохраняем ссылки на контролы
            _paramControls["Host"] = txtHost;
            _paramControls["Port"] = txtPort;
            // MountPoint maps to a ComboBox, so readers must cast this key to ComboBox, while the
            // other four NTRIP keys hold TextBoxes.
            _paramControls["MountPoint"] = cmbMountPoint;
            _paramControls["Username"] = txtUsername;
            _paramControls["Password"] = txtPassword;
        }
        /// <summary>
        /// Validates host and port on the UI thread, runs the blocking request on the thread pool,
        /// and after the await updates the combo and status on the UI thread. The port must parse
        /// and lie in 1–65535: "2101" passes, while "abc" and "70000" show a warning and no request
        /// is made.
        /// </summary>
        private async void btnLoadMountPoints_Click(object sender, EventArgs e)
        {
            try
            {
                // Сохраняем текущие параметры
                string host = (_paramControls["Host"] as TextBox)?.Text;
                string portText = (_paramControls["Port"] as TextBox)?.Text;
                string username = (_paramControls["Username"] as TextBox)?.Text;
                string password = (_paramControls["Password"] as TextBox)?.Text;

                // Проверяем обязательные поля
                if (string.IsNullOrEmpty(host))
                {
                    MessageBox.Show("Введите адрес сервера", "Ошибка",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (!int.TryParse(portText, out int port) || port <= 0 || port > 65535)
                {
                    MessageBox.Show("Введите корректный порт (1-65535)", "Ошибка",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Показываем прогресс
                btnLoadMountPoints.Enabled = false;
                // The button stays disabled while the request runs, so a second click cannot start
                // a parallel load. The finally block re-enables it on every exit, including the
                // early validation returns.
                progressBarMountPoints.Visible = true;
                lblMountPointsStatus.Text = "Загрузка mount points...";
                lblMountPointsStatus.ForeColor = System.Drawing.Color.Blue;

                // Загружаем mount points в фоне
                var mountPoints = await Task.Run(() =>
                    LoadMountPointsFromServer(host, port, username, password));

                // Обновляем UI
                cmbMountPoint.Items.Clear();

                // LoadMountPointsFromServer returns null on any network or parse failure, so
                // failures land in this branch as "not found" rather than in the catch below.
                if (mountPoints != null && mountPoints.Any())
                {
                    // Names arrive deduplicated and sorted. Selecting the first one replaces any
                    // text typed before the load.
                    cmbMountPoint.Items.AddRange(mountPoints.ToArray());
                    lblMountPointsStatus.Text = $"Загружено {mountPoints.Count} mount points";
                    lblMountPointsStatus.ForeColor = System.Drawing.Color.Green;

                    // Выбираем первый элемент
                    if (cmbMountPoint.Items.Count > 0)
                    {
                        cmbMountPoint.SelectedIndex = 0;
                    }
                }
                else
                {
                    lblMountPointsStatus.Text = "Mount points не найдены";
                    lblMountPointsStatus.ForeColor = System.Drawing.Color.Orange;
                }
            }
            catch (Exception ex)
            {
                lblMountPointsStatus.Text = "Ошибка: " + ex.Message;
                lblMountPointsStatus.ForeColor = System.Drawing.Color.Red;

                MessageBox.Show("Ошибка загрузки mount points: " + ex.Message,
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Скрываем прогресс и включаем кнопку
                btnLoadMountPoints.Enabled = true;
                progressBarMountPoints.Visible = false;
            }
        }

        /// <summary>
        /// Requests the NTRIP source table by sending an HTTP/1.0 GET for "/" over a plain
        /// TcpClient, then reads until the server closes the connection, which "Connection: close"
        /// asks for. It runs on a thread-pool thread and blocks on Connect and Read.
        /// </summary>
        private List<string> LoadMountPointsFromServer(string host, int port,
                                     string username, string password)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(host, port);

                    var stream = client.GetStream();
                    var writer = new System.IO.StreamWriter(stream, System.Text.Encoding.ASCII);
                    var reader = new System.IO.StreamReader(stream, System.Text.Encoding.ASCII);

                    // Формируем запрос для получения таблицы точек доступа
                    var requestBuilder = new System.Text.StringBuilder();
                    requestBuilder.AppendLine("GET / HTTP/1.0");
                    requestBuilder.AppendLine("User-Agent: NTRIP TelteVio");
                    requestBuilder.AppendLine("Accept: */*");
                    requestBuilder.AppendLine("Connection: close");

                    // Добавляем авторизацию
                    if (!string.IsNullOrEmpty(username))
                    {
                        // Basic authorization is added only when a user name is given. An empty
                        // password still yields "user:" before Base64 encoding, and ASCII encoding
                        // turns any non-ASCII character into '?'.
                        var auth = username + ":" + password;
                        var base64Auth = Convert.ToBase64String(
                            System.Text.Encoding.ASCII.GetBytes(auth));
                        requestBuilder.AppendLine($"Authorization: Basic {base64Auth}");
                    }

                    // AppendLine ends each line with Environment.NewLine, and this empty line
                    // closes the header block.
                    requestBuilder.AppendLine(); // Пустая строка - конец заголовков
                    writer.Write(requestBuilder.ToString());
                    writer.Flush();

                    // Читаем ответ
                    var response = new System.Text.StringBuilder();
                    var buffer = new char[4096];
                    int bytesRead;

                    // Read returns 0 only at end of stream, so the whole response, headers
                    // included, is collected before parsing.
                    while ((bytesRead = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        response.Append(buffer, 0, bytesRead);
                    }

                    // Парсим ответ
                    return ParseMountPointsFromResponse(response.ToString());
                }
            }
            catch (Exception)
            {
                // Any failure, from a refused connection to a parse exception, becomes null, which
                // the caller reports as no mount points found.
                return null;
            }
        }

        /// <summary>
        /// Example: the lines "SOURCETABLE 200 OK", "STR;MP1;…", "CAS;…" and "ENDSOURCETABLE" yield
        /// ["MP1"]. The first and last lines are skipped, the STR record gives its second field,
        /// and the CAS line contains ';' without the STR prefix, so it is ignored.
        /// </summary>
        private List<string> ParseMountPointsFromResponse(string response)
        {
            var mountPoints = new List<string>();

            try
            {
                // Парсим строку за строкой
                var lines = response.Split(new[] { '\r', '\n' },
                    StringSplitOptions.RemoveEmptyEntries);

                // Splitting on both CR and LF with empty entries removed handles CRLF and bare LF
                // responses the same way.
                foreach (var line in lines)
                {
                    // Пропускаем HTTP заголовки и другие метаданные
                    if (line.StartsWith("HTTP/") ||
                        line.StartsWith("SOURCETABLE") ||
                        line.StartsWith("ENDSOURCETABLE") ||
                        line.Contains("Content-Type") ||
                        line.Contains("Server:") ||
                        string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    // Если строка начинается с "STR;", это Mount Point
                    if (line.StartsWith("STR;"))
                    {
                        // Field 1 of a source table STR record is the mount point, so "STR;MP1;…"
                        // gives "MP1". Duplicates are dropped by List.Contains, which is
                        // case-sensitive.
                        var parts = line.Split(';');
                        if (parts.Length >= 2 && !string.IsNullOrEmpty(parts[1]))
                        {
                            var mountPoint = parts[1].Trim();
                            if (!mountPoints.Contains(mountPoint))
                            {
                                mountPoints.Add(mountPoint);
                            }
                        }
                    }
                    // Альтернативный формат: просто имя без префикса "STR;"
                    else if (!line.Contains(";") && IsValidMountPointName(line.Trim()))
                    {
                        // A bare line is accepted only if IsValidMountPointName passes, so a
                        // header such as "Date: …" is rejected because of its colon and space.
                        var mountPoint = line.Trim();
                        if (!mountPoints.Contains(mountPoint))
                        {
                            mountPoints.Add(mountPoint);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Выбрасываем исключение, чтобы вызывающий код обработал его
                throw new Exception($"Ошибка парсинга ответа: {ex.Message}", ex);
            }

            // Сортируем по алфавиту
            var sorted = mountPoints.OrderBy(mp => mp).ToList();

            // OrderBy uses the default culture-aware string comparison.
            return sorted;
        }

        /// <summary>
        /// Accepts 1–50 characters drawn only from ASCII letters, digits, '.', '-' and '_'.
        /// "RTCM3_EPH" passes, "My Mount" fails on the space, and a 51-character name fails on
        /// length.
        /// </summary>
        private bool IsValidMountPointName(string name)
        {
            // Проверяем, что имя mount point содержит допустимые символы
            if (string.IsNullOrWhiteSpace(name) || name.Length > 50)
                return false;

            // Mount point обычно может содержать буквы, цифры, точки, дефисы, подчеркивания
            return System.Text.RegularExpressions.Regex.IsMatch(name, @"^[a-zA-Z0-9\.\-_]+$");
        }
        /// <summary>
        /// Fills the combo with SerialPort.GetPortNames in the order returned and selects the
        /// first. With no ports the list stays empty and nothing is selected; on failure a warning
        /// is shown and the list stays empty.
        /// </summary>
        private void LoadAvailableComPorts(ComboBox cmbPort)
        {
            cmbPort.Items.Clear();
            try
            {
                string[] ports = System.IO.Ports.SerialPort.GetPortNames();
                cmbPort.Items.AddRange(ports);
                if (cmbPort.Items.Count > 0) cmbPort.SelectedIndex = 0;
            }
            catch(Exception ex)
            {
                MessageBox.Show("Ошибка получения списка портов: " + ex.Message,
                               "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        

        /// <summary>
        /// Copies each saved parameter into the control registered under the same key; keys with no
        /// control, such as ProtocolType, DeviceAddress or DeviceName, are logged and skipped. It
        /// runs from both LoadSettings and ShowConnectionParameters.
        /// </summary>
        private void LoadConnectionParameters()
        {
            Console.WriteLine($"LoadConnectionParameters()");
            // With no saved parameters the builder defaults stay in place, and the Bluetooth
            // device lookup is also skipped because it comes after this return.
            if (_settings.ConnectionParameters == null || _settings.ConnectionParameters.Count == 0)
            {
                Console.WriteLine("Нет параметров для загрузки");
                return;
            }

            Console.WriteLine($"Загружаем {_settings.ConnectionParameters.Count} параметров в UI");

            foreach (var param in _settings.ConnectionParameters)
            {
                Console.WriteLine($"Параметр: {param.Key} = {MaskForLog(param.Key, param.Value)}");

                if (_paramControls.ContainsKey(param.Key))
                {
                    var control = _paramControls[param.Key];
                    // Values are turned into strings, so an int or string 115200 both become
                    // "115200" and match the string items of the baud list.
                    var value = param.Value?.ToString();

                    Console.WriteLine($"Найден контрол для {param.Key}: {control.GetType().Name}");

                    // Для ComboBox устанавливаем значение
                    if (control is ComboBox comboBox)
                    {
                        // A non-empty value that is not among the items is written straight to
                        // Text. Items.Contains compares with Equals, so this test is exact and
                        // case-sensitive.
                        Console.WriteLine($"Устанавливаем ComboBox '{param.Key}' в значение: {value}");

                        // Пробуем найти точное совпадение
                        if (!comboBox.Items.Contains(value) && !string.IsNullOrEmpty(value))
                        {
                            // Если нет точного совпадения, устанавливаем текст напрямую
                            comboBox.Text = value;
                        }
                        else
                        {
                            // Reached when the exact string is listed, or when the value is null
                            // or empty, in which case SelectComboBoxItem returns without changing
                            // anything.
                            SelectComboBoxItem(comboBox, value);
                        }
                    }
                    // Для TextBox устанавливаем текст
                    else if (control is TextBox textBox)
                    {
                        Console.WriteLine($"Устанавливаем TextBox '{param.Key}' в значение: {MaskForLog(param.Key, value)}");
                        // A null value becomes an empty string.
                        textBox.Text = value ?? "";
                    }
                }
                else
                {
                    Console.WriteLine($"Контрол для параметра '{param.Key}' не найден в _paramControls");
                }
            }

            // Дополнительная загрузка для Bluetooth Classic
            if (_settings.ConnectionType == ConnectionType.BluetoothClassic)
            {
                // Chosen by the saved type, not the selected one. The call is async void and
                // finishes after this method returns.
                LoadBluetoothClassicParameters();
            }

            Console.WriteLine("Загрузка параметров завершена");
        }

        /// <summary>
        /// Selects the saved Bluetooth device once the paired list has loaded. The mode is 1 when a
        /// PortName was saved and 0 otherwise; only mode 0 with a saved DeviceAddress searches the
        /// list. Every error ends in the catch as a console line.
        /// </summary>
        private async void LoadBluetoothClassicParameters()
        {
            try
            {
                int connectionMode = 0;

                // Определяем режим подключения
                if (_settings.ConnectionParameters.ContainsKey("PortName"))
                {
                    connectionMode = 1; // COM Port
                }

                // Устанавливаем выбранный режим
                if (_paramControls.ContainsKey("ConnectionMode") &&
                    _paramControls["ConnectionMode"] is ComboBox cmbMode)
                {
                    cmbMode.SelectedIndex = connectionMode;
                }

                // Устанавливаем выбранное устройство из сохранённых настроек
                if (_paramControls.ContainsKey("Device") &&
                    _paramControls["Device"] is ComboBox cmbDevice)
                {
                    // Ждём, пока список устройств загрузится
                    await WaitForBluetoothDevicesLoaded(cmbDevice);

                    // Ищем устройство по адресу
                    if (connectionMode == 0 && _settings.ConnectionParameters.ContainsKey("DeviceAddress"))
                    {
                        var deviceAddress = _settings.ConnectionParameters["DeviceAddress"]?.ToString();
                        if (!string.IsNullOrEmpty(deviceAddress))
                        {
                            // Addresses are compared ignoring case, so a saved address that
                            // differs only in letter case still matches. Message strings fail the
                            // type test and are skipped, and with no match the first item stays
                            // selected.
                            for (int i = 0; i < cmbDevice.Items.Count; i++)
                            {
                                var item = cmbDevice.Items[i];

                                // Теперь item - это BluetoothDeviceInfo объект, сравниваем по свойству Address
                                if (item is BluetoothDeviceInfo deviceInfo &&
                                    deviceInfo.Address.Equals(deviceAddress, StringComparison.OrdinalIgnoreCase))
                                {
                                    cmbDevice.SelectedIndex = i;
                                    Console.WriteLine($"Найдено Bluetooth устройство: {deviceInfo.Name} ({deviceInfo.Address})");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка загрузки Bluetooth параметров: {ex.Message}");
            }
        }
        /// <summary>
        /// Polls every 100 ms until the list has loaded or is gone. The list counts as loaded once its
        /// first item is not the "Загрузка..." placeholder string. A "not found" or error string
        /// also counts as loaded. After 10 attempts (about 1 s) it logs once and keeps waiting.
        /// </summary>
        private async Task WaitForBluetoothDevicesLoaded(ComboBox cmbDevice)
        {
            // Ждём, пока список не загрузится
            int maxAttempts = 10;
            int attempt = 0;

            while (!cmbDevice.IsDisposed)
            {
                // Any item that is not a string, such as a BluetoothDeviceInfo, counts as loaded
                // at once; an empty list keeps the loop waiting.
                if (cmbDevice.Items.Count > 0 &&
                    (!(cmbDevice.Items[0] is string) ||
                     !cmbDevice.Items[0].ToString().Contains("Загрузка")))
                {
                    return;
                }

                attempt++;
                // Если список долго не загружается, логируем и продолжаем ждать
                if (attempt == maxAttempts)
                    Console.WriteLine("Таймаут ожидания загрузки Bluetooth устройств");
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// Tries a case-insensitive exact match, then a case-sensitive substring match, then writes
        /// Text. With the baud list, "960" has no exact match and picks "9600", and "200" picks
        /// "19200" because it comes before "115200". A null or empty value changes nothing.
        /// </summary>
        private void SelectComboBoxItem(ComboBox comboBox, string value)
        {
            if (string.IsNullOrEmpty(value)) return;

            // Сначала пробуем точное совпадение
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (comboBox.Items[i].ToString().Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }

            // Если точного совпадения нет, пробуем частичное
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (comboBox.Items[i].ToString().Contains(value))
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }

            // Если ничего не найдено, устанавливаем значение как текст
            comboBox.Text = value;
        }


        /// <summary>
        /// Builds the keyed dictionary stored as ConnectionParameters. Its keys match the ones
        /// LoadConnectionParameters looks up, so a save and reload round-trip through
        /// _paramControls. Numeric fields go through int.Parse, so non-numeric port or baud text
        /// throws FormatException to the caller.
        /// </summary>
        private Dictionary<string, object> GetConnectionParameters()
        {
            var parameters = new Dictionary<string, object>();

            if (cmbConnectionType.SelectedItem == null) return parameters;

            var connType = (ConnectionType)cmbConnectionType.SelectedItem;

            // Сохраняем протокол для TotalStation
            if (_device.DeviceType == "TotalStation" && cmbProtocolType != null)
            {
                // ProtocolType is stored regardless of the connection type, ahead of the
                // type-specific keys.
                parameters["ProtocolType"] = cmbProtocolType.Text;
                Console.WriteLine($"Сохранен протокол TotalStation: {cmbProtocolType.Text}");
            }

            // Сохраняем параметры по типу подключения
            switch (connType)
            {
                case ConnectionType.Serial:
                    if (_paramControls.ContainsKey("PortName") &&
                        _paramControls["PortName"] is ComboBox cmbPort)
                        parameters["PortName"] = cmbPort.Text;

                    if (_paramControls.ContainsKey("BaudRate") &&
                        _paramControls["BaudRate"] is ComboBox cmbBaudRate)
                        parameters["BaudRate"] = int.Parse(cmbBaudRate.Text);
                    break;

                // No ConnectionMode control is registered by ShowBluetoothClassicParameters, so
                // the mode resolves to 0 and the device address path is taken.
                case ConnectionType.BluetoothClassic:
                    // Проверяем, какой режим выбран
                    int connectionMode = _paramControls.ContainsKey("ConnectionMode")
                        ? (_paramControls["ConnectionMode"] as ComboBox)?.SelectedIndex ?? 0
                        : 0;

                    if (connectionMode == 0) // Прямое подключение
                    {
                        if (_paramControls.ContainsKey("Device") &&
                            _paramControls["Device"] is ComboBox cmbDevice)
                        {
                            var selectedItem = cmbDevice.SelectedItem;
                            // Only a real BluetoothDeviceInfo selection is stored; with the
                            // placeholder or a message string selected, neither DeviceAddress nor
                            // DeviceName is written.
                            if (selectedItem is BluetoothDeviceInfo deviceInfo)
                            {
                                parameters["DeviceAddress"] = deviceInfo.Address;
                                parameters["DeviceName"] = deviceInfo.Name;

                            }
                        }
                    }
                    else // COM Port режим
                    {
                        if (_paramControls.ContainsKey("PortName") &&
                            _paramControls["PortName"] is ComboBox cmbComPort)
                            parameters["PortName"] = cmbComPort.Text;
                    }

                    // Общие параметры для обоих режимов
                    if (_paramControls.ContainsKey("BaudRate") &&
                        _paramControls["BaudRate"] is ComboBox cmbBaudRateBt)
                        parameters["BaudRate"] = int.Parse(cmbBaudRateBt.Text);


                    break;

                case ConnectionType.TcpIp:
                    if (_paramControls.ContainsKey("Host") &&
                        _paramControls["Host"] is TextBox txtHost)
                    {
                        parameters["Host"] = txtHost.Text;

                    }

                    if (_paramControls.ContainsKey("Port") &&
                        _paramControls["Port"] is TextBox txtTcpPort)
                        parameters["Port"] = int.Parse(txtTcpPort.Text);
                    break;

                case ConnectionType.NTRIP:
                    if (_paramControls.ContainsKey("Host") &&
                        _paramControls["Host"] is TextBox txtNtripHost)
                        parameters["Host"] = txtNtripHost.Text;

                    if (_paramControls.ContainsKey("Port") &&
                        _paramControls["Port"] is TextBox txtNtripPort)
                        parameters["Port"] = int.Parse(txtNtripPort.Text);

                    if (_paramControls.ContainsKey("MountPoint") &&
                        _paramControls["MountPoint"] is ComboBox txtNtripMountPoint)
                    {
                        // ВАЖНО: используем .Text вместо выбранного элемента!
                        // Это позволяет вводить вручную значения, которых нет в списке
                        if (!string.IsNullOrEmpty(txtNtripMountPoint.Text))
                        {
                            // An empty mount point omits the key entirely, unlike the array form,
                            // which falls back to the first listed name.
                            parameters["MountPoint"] = txtNtripMountPoint.Text;
                            Console.WriteLine($"Сохраняем MountPoint: {txtNtripMountPoint.Text}");
                        }
                    }

                    if (_paramControls.ContainsKey("Username") &&
                        _paramControls["Username"] is TextBox txtNtripUsername)
                        parameters["Username"] = txtNtripUsername.Text;

                    if (_paramControls.ContainsKey("Password") &&
                        _paramControls["Password"] is TextBox txtNtripPassword)
                        parameters["Password"] = txtNtripPassword.Text;
                    break;
            }
            Console.WriteLine($"Получены параметры для {connType}: {string.Join(", ", parameters.Select(kv => $"{kv.Key}={MaskForLog(kv.Key, kv.Value)}"))}");
            return parameters;
            
        }

        /// <summary>
        /// The buttons mirror IsConnected, and the Connecting status overrides that: while
        /// connecting and not yet connected, both buttons are disabled and Connect reads
        /// "Подключение...". When connected, Connect is off and Disconnect is on. Calls from other
        /// threads are marshalled through the Invoke at the top.
        /// </summary>
        private void UpdateConnectionButtons()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(UpdateConnectionButtons));
                return;
            }

            btnConnect.Enabled = !_device.IsConnected;
            btnDisconnect.Enabled = _device.IsConnected;

            // Обновляем внешний вид кнопки подключения в зависимости от состояния
            if (_device.Status == DeviceStatus.Connecting)
            {
                btnConnect.Enabled = false;
                btnConnect.Text = "Подключение...";
            }
            else
            {
                btnConnect.Text = "Подкл.";
            }
        }

        /// <summary>
        /// Sequence: save settings, disconnect if connected and wait 1 s, rebuild the device from
        /// the controls, then connect the new instance by ID. The finally block closes the form
        /// with DialogResult.Cancel whenever its handle still exists, so the dialog closes after
        /// success, after a false result and after an error message alike.
        /// </summary>
        private async void btnConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Блокируем кнопку на время подключения
                btnConnect.Enabled = false;
                btnConnect.Text = "Подключение...";

                // Сохраняем все настройки перед попыткой подключения
                SaveSettingsToDevice();

                // Получаем параметры подключения
                var connectionType = (ConnectionType)cmbConnectionType.SelectedItem;
                // This array is built only for the log line; RecreateDeviceWithNewSettings builds
                // its own from the same controls.
                var connectionParams = GetConnectionParametersArray();

                Console.WriteLine($"🔄 Ручное подключение: {_device.DeviceId}, Type: {connectionType}");
                Console.WriteLine($"📋 Параметры: {FormatParametersForLog(connectionParams)}");

                // Если устройство уже подключено - отключаем его
                if (_device.IsConnected)
                {
                    Console.WriteLine("🔌 Отключаем устройство перед переподключением...");
                    await _deviceManager.DisconnectDeviceAsync(_device.DeviceId);
                    // The pause comes before the rebuild, whose own disconnect step runs only if
                    // the device still reports itself connected.
                    await Task.Delay(1000); // Ждем полного отключения
                }

                // ВСЕГДА пересоздаем устройство для гарантии применения настроек
                await RecreateDeviceWithNewSettings();

                // Запускаем подключение
                Console.WriteLine("🔗 Подключаем устройство...");
                // Connects whatever instance is registered under the ID at this point, which is
                // the new one when creation succeeded.
                bool result = await _deviceManager.ConnectDeviceAsync(_device.DeviceId);

                if (result)
                {
                    Console.WriteLine("✅ Устройство успешно подключено");

                    if (this.IsHandleCreated && !this.IsDisposed)
                    {
                        DialogResult = DialogResult.Cancel;
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка подключения: {ex.Message}");
                Console.WriteLine($"Stack trace: {ex.StackTrace}");

                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    MessageBox.Show($"Ошибка подключения: {ex.Message}", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Разблокируем кнопку
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    UpdateConnectionButtons();
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
        }

        // Проверка изменений параметров подключения
        private bool HasConnectionParametersChanged()
        {
            // Compares current and saved parameters pair by pair in enumeration order using
            // object.Equals. Boxed ints compare by value, so 2101 equals 2101. Equal pairs
            // enumerated in a different order, or a saved value of another type such as the string
            // "2101", count as a change.
            var currentParams = GetConnectionParameters();
            var originalParams = _settings.ConnectionParameters ?? new Dictionary<string, object>();

            return !currentParams.SequenceEqual(originalParams);
        }

        // Метод для пересоздания устройства с новыми настройками:
        private async Task RecreateDeviceWithNewSettings()
        {
            // Reads the type and positional parameters from the controls first. It then
            // disconnects if needed (500 ms pause), unregisters the ID (300 ms pause) and asks
            // DeviceManager for a new device under the same ID. On a null result _device stays the
            // previous instance; errors are logged and rethrown.
            try
            {
                var deviceId = _device.DeviceId;
                var deviceType = _device.DeviceType;
                var connectionType = (ConnectionType)cmbConnectionType.SelectedItem;
                var connectionParams = GetConnectionParametersArray();

                Console.WriteLine($"🔄 Пересоздание устройства: {deviceId}");

                // Сохраняем ссылку на старые настройки
                var currentSettings = _allSettings.FirstOrDefault(s => s.DeviceId == deviceId);

                // Отключаем старое устройство
                if (_device.IsConnected)
                {
                    await _deviceManager.DisconnectDeviceAsync(deviceId);
                    await Task.Delay(500);
                }

                // Удаляем старое устройство И ЕГО КОМПОНЕНТЫ
                _deviceManager.UnregisterDevice(deviceId);
                await Task.Delay(300);

                // Создаем новое устройство
                Console.WriteLine($"🔧 Создаем новое устройство с параметрами: {FormatParametersForLog(connectionParams)}");
                var newDevice = await _deviceManager.CreateDeviceAsync(deviceId, connectionType, deviceType, connectionParams);
                if (newDevice != null)
                {
                    _device = newDevice;

                    // Подписываемся на события
                    _device.StatusChanged -= Device_StatusChanged;
                    // Removing before adding leaves exactly one handler on the new instance, even
                    // if it was already subscribed.
                    _device.StatusChanged += Device_StatusChanged;

                    // Обновляем настройки
                    if (currentSettings != null)
                    {
                        // currentSettings can be the same object as _settings, so this also
                        // changes what the form holds. It is null when the ID has no saved entry
                        // yet, and then nothing is written.
                        currentSettings.ConnectionType = connectionType;
                        currentSettings.ConnectionParameters = GetConnectionParameters();
                        DeviceSettings.SaveSettings(_allSettings);
                    }

                    Console.WriteLine($"✅ Устройство успешно пересоздано: {_device.DeviceId}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка пересоздания устройства: {ex.Message}");
                throw;


            }
        }
        /// <summary>
        /// Builds the positional array for CreateDeviceAsync, in a fixed order per type: Serial
        /// [port, baud], Bluetooth [address or combo text, baud], TcpIp [host, port], NTRIP [host,
        /// port, mount point, user, password]. For TotalStation the protocol name is appended last.
        /// Example: NTRIP with port "2101", mount "MP1" and empty credentials gives [host, 2101,
        /// "MP1", "", ""].
        /// </summary>
        private object[] GetConnectionParametersArray()
        {
            var paramList = new List<object>();

            if (cmbConnectionType.SelectedItem == null)
                return paramList.ToArray();

            var connType = (ConnectionType)cmbConnectionType.SelectedItem;
            Console.WriteLine($"🔧 Формирование параметров для {connType}");

            try
            {
                switch (connType)
                {
                    case ConnectionType.Serial:
                        if (_paramControls.ContainsKey("PortName") &&
                            _paramControls["PortName"] is ComboBox cmbPort)
                            paramList.Add(cmbPort.Text);

                        if (_paramControls.ContainsKey("BaudRate") &&
                            _paramControls["BaudRate"] is ComboBox cmbBaudRate)
                            paramList.Add(int.Parse(cmbBaudRate.Text));
                        break;

                    case ConnectionType.BluetoothClassic:
                        if (_paramControls.ContainsKey("Device") &&
                            _paramControls["Device"] is ComboBox cmbDevice)
                        {
                            // Для прямого подключения
                            var selectedItem = cmbDevice.SelectedItem;
                            if (selectedItem is BluetoothDeviceInfo deviceInfo)
                            {
                                paramList.Add(deviceInfo.Address); // MAC адрес
                                // The "9600" fallback applies when the BaudRate entry is not a
                                // ComboBox; int.Parse still throws on non-numeric text.
                                paramList.Add(int.Parse((_paramControls["BaudRate"] as ComboBox)?.Text ?? "9600"));
                            }
                            // Для COM порта
                            else if (!string.IsNullOrEmpty(cmbDevice.Text))
                            {
                                // Any selection that is not a device passes the combo's visible
                                // text in the address slot, so a combo showing text always yields
                                // two entries.
                                paramList.Add(cmbDevice.Text); // COM порт
                                paramList.Add(int.Parse((_paramControls["BaudRate"] as ComboBox)?.Text ?? "9600"));
                            }
                        }
                        break;

                    case ConnectionType.TcpIp:
                        if (_paramControls.ContainsKey("Host") &&
                            _paramControls["Host"] is TextBox txtHost)
                            paramList.Add(txtHost.Text);

                        if (_paramControls.ContainsKey("Port") &&
                            _paramControls["Port"] is TextBox txtPort)
                            paramList.Add(int.Parse(txtPort.Text));
                        break;

                    case ConnectionType.NTRIP:
                        if (_paramControls.ContainsKey("Host") &&
                            _paramControls["Host"] is TextBox txtNtripHost)
                            paramList.Add(txtNtripHost.Text);

                        if (_paramControls.ContainsKey("Port") &&
                            _paramControls["Port"] is TextBox txtNtripPort)
                            paramList.Add(int.Parse(txtNtripPort.Text));

                        if (_paramControls.ContainsKey("MountPoint") &&
                            _paramControls["MountPoint"] is ComboBox txtNtripMountPoint)
                        {
                            var mountPoint = txtNtripMountPoint.Text; // ComboBox.Text всегда возвращает текст из списка или введенный вручную
                            if (string.IsNullOrEmpty(mountPoint))
                            {
                                // An empty mount point falls back to the first listed name, or to
                                // "" when the list is empty, so the mount point slot is always
                                // filled.
                                mountPoint = txtNtripMountPoint.Items.Count > 0 ?
                                    txtNtripMountPoint.Items[0].ToString() : "";
                            }

                            paramList.Add(mountPoint);
                        }

                        if (_paramControls.ContainsKey("Username") &&
                            _paramControls["Username"] is TextBox txtNtripUsername)
                            paramList.Add(txtNtripUsername.Text);

                        if (_paramControls.ContainsKey("Password") &&
                            _paramControls["Password"] is TextBox txtNtripPassword)
                            paramList.Add(txtNtripPassword.Text);
                        break;
                }

                // Добавляем ProtocolType для TotalStation
                if (_device.DeviceType == "TotalStation" && cmbProtocolType != null)
                {
                    paramList.Add(cmbProtocolType.Text);
                    Console.WriteLine($"✅ Добавлен протокол: {cmbProtocolType.Text}");
                }

                Console.WriteLine($"📦 Сформированы параметры ({connType}): {FormatParametersForLog(paramList)}");
                return paramList.ToArray();
            }
            catch (Exception ex)
            {
                // Parse failures are logged and rethrown, so RecreateDeviceWithNewSettings stops
                // before it disconnects or unregisters anything.
                Console.WriteLine($"❌ Ошибка формирования параметров: {ex.Message}");
                throw;
            }
        }

        // Скрывает пароль при выводе параметров в лог
        private static object MaskForLog(string key, object value)
        {
            // Masks only the exact key "Password"; every other value, user names included, is
            // returned unchanged.
            return key == "Password" ? "***" : value;
        }

        // Формирует строку параметров для лога без пароля
        private string FormatParametersForLog(IEnumerable<object> values)
        {
            // Positional values carry no keys, so masking is by value: any entry equal to the
            // current password text prints as ***. With password "abc", a user name "abc" is
            // masked too; an empty password masks nothing.
            var password = _paramControls.ContainsKey("Password") ? (_paramControls["Password"] as TextBox)?.Text : null;
            return string.Join(", ", values.Select(v => !string.IsNullOrEmpty(password) && Equals(v, password) ? "***" : v));
        }

        // Альтернативный метод с обновлением через рефлексию
        private async Task UpdateBaseDeviceConnection(BaseDevice device, DeviceConnection newConnection)
        {
            // Сначала отключаемся
            if (device.IsConnected)
            {
                await device.DisconnectAsync();
            }

            // Освобождаем ресурсы устройства
            device.Dispose();

            // Используем рефлексию для вызова protected метода InitializeConnection
            var initializeMethod = typeof(BaseDevice).GetMethod("InitializeConnection",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            // GetMethod with NonPublic and Instance looks up InitializeConnection on BaseDevice.
            // When found, it is invoked on the same instance with newConnection, and exceptions
            // from it arrive wrapped in TargetInvocationException. Otherwise the device is rebuilt
            // through DeviceManager.
            if (initializeMethod != null)
            {
                initializeMethod.Invoke(device, new object[] { newConnection });
            }
            else
            {
                // Если не получается, пересоздаем устройство
                await RecreateDeviceWithNewConnection();
            }
        }

        // Метод для пересоздания устройства
        private async Task RecreateDeviceWithNewConnection()
        {
            // Unlike RecreateDeviceWithNewSettings, this disconnects unconditionally, has no
            // pauses, uses the CreateDeviceAsync overload without an ID, and leaves the settings
            // list untouched.
            var deviceId = _device.DeviceId;
            var deviceType = _device.DeviceType;
            var connectionType = (ConnectionType)cmbConnectionType.SelectedItem;
            var connectionParams = GetConnectionParametersArray();

            // Отключаем и удаляем старое устройство
            await _deviceManager.DisconnectDeviceAsync(deviceId);
            _deviceManager.UnregisterDevice(deviceId);

            // Создаем новое устройство
            var newDevice = await _deviceManager.CreateDeviceAsync(connectionType, deviceType, connectionParams);
            if (newDevice != null)
            {
                _device = newDevice;
                _device.StatusChanged -= Device_StatusChanged;
                _device.StatusChanged += Device_StatusChanged;
            }
        }
        /// <summary>
        /// A false result is turned into an exception so it shares the message box path with thrown
        /// errors. Only that path refreshes the buttons here; after a successful disconnect the
        /// refresh comes through StatusChanged.
        /// </summary>
        private async void btnDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                btnDisconnect.Enabled = false;
                btnDisconnect.Text = "Отключение...";

                bool result = await _deviceManager.DisconnectDeviceAsync(_device.DeviceId);

                if (!result)
                {
                    throw new Exception("Не удалось отключить устройство");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка отключения: {ex.Message}", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);

                UpdateConnectionButtons();
            }
        }

        /// <summary>
        /// On success the dialog returns OK; a failed save, such as a non-numeric port, leaves it
        /// open with an error message.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                SaveSettingsToDevice();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка сохранения: {ex.Message}", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Copies the controls into _settings, then replaces the list entry that has the same
        /// DeviceId by removing it and appending _settings, which moves the device to the end of
        /// the list, and writes the whole list. A new device joins _allSettings only here.
        /// Exceptions, including FormatException from GetConnectionParameters, are logged and
        /// rethrown.
        /// </summary>
        private void SaveSettingsToDevice()
        {

            try
            {
                // Обновляем настройки
                _settings.DeviceName = txtDeviceName.Text;
                // The unboxing cast throws NullReferenceException when no type is selected.
                _settings.ConnectionType = (ConnectionType)cmbConnectionType.SelectedItem;
                _settings.ConnectionParameters = GetConnectionParameters();
                _settings.AutoConnect = chkAutoConnect.Checked;

                Console.WriteLine($"💾 Сохранение настроек: {_settings.DeviceName}");
                Console.WriteLine($"🔗 Тип подключения: {_settings.ConnectionType}");
                Console.WriteLine($"⚙️ Параметры: {string.Join(", ", _settings.ConnectionParameters.Select(kv => $"{kv.Key}={MaskForLog(kv.Key, kv.Value)}"))}");

                // Обновляем настройки в списке
                var existing = _allSettings.FirstOrDefault(s => s.DeviceId == _settings.DeviceId);
                if (existing != null) _allSettings.Remove(existing);
                _allSettings.Add(_settings);

                // Сохраняем в файл
                DeviceSettings.SaveSettings(_allSettings);

                Console.WriteLine($"✅ Настройки сохранены успешно");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка сохранения настроек: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Detaches from the current _device, which after a rebuild is the replacement instance.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (_device != null)
            {
                _device.StatusChanged -= Device_StatusChanged;
            }
            base.OnFormClosed(e);
        }
        /// <summary>
        /// Shows a placeholder whose text contains "Загрузка" (the marker
        /// WaitForBluetoothDevicesLoaded waits on) and disables the combo. It then runs discovery
        /// on the thread pool and refills the combo on the UI thread after the await. Devices are
        /// added as BluetoothDeviceInfo objects, so the combo displays their ToString. An empty
        /// result or an error leaves one message string selected, with the combo enabled again.
        /// </summary>
        private async Task LoadPairedBluetoothDevices(ComboBox cmbDevice)
        {
            try
            {
                cmbDevice.Enabled = false;
                cmbDevice.Items.Clear();
                cmbDevice.Items.Add("Загрузка устройств...");
                cmbDevice.SelectedIndex = 0;

                var devices = await Task.Run(() => GetPairedBluetoothDevices());

                cmbDevice.Items.Clear();
                if (devices.Any())
                {
                    foreach (var device in devices)
                    {
                        cmbDevice.Items.Add(device);
                    }
                    cmbDevice.SelectedIndex = 0;
                }
                else
                {
                    cmbDevice.Items.Add("Сопряженные устройства не найдены");
                    cmbDevice.SelectedIndex = 0;
                }

                cmbDevice.Enabled = true;
            }
            catch (Exception ex)
            {
                cmbDevice.Items.Clear();
                cmbDevice.Items.Add("Ошибка: " + ex.Message);
                cmbDevice.SelectedIndex = 0;
                cmbDevice.Enabled = true;

                MessageBox.Show("Ошибка загрузки Bluetooth устройств: " + ex.Message,
                               "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Maps each device returned by 32feet.NET's BluetoothClient.DiscoverDevices into a
        /// BluetoothDeviceInfo holding the name, the address as a string, the authenticated and
        /// connected flags, the device class and a COM port from GetBluetoothComPort. It runs on a
        /// worker thread, and any failure is rethrown with the original as inner exception.
        /// </summary>
        private List<BluetoothDeviceInfo> GetPairedBluetoothDevices()
        {
            var devices = new List<BluetoothDeviceInfo>();

            try
            {
                // Используем 32feet.NET
                var bluetoothClient = new InTheHand.Net.Sockets.BluetoothClient();
                var pairedDevices = bluetoothClient.DiscoverDevices(255, true, true, false);

                foreach (var device in pairedDevices)
                {
                    var deviceInfo = new BluetoothDeviceInfo
                    {
                        Name = device.DeviceName,
                        Address = device.DeviceAddress.ToString(),
                        IsPaired = device.Authenticated,
                        IsConnected = device.Connected,
                        DeviceType = device.ClassOfDevice.Device.ToString(), // У ClassOfDevice есть свойство Device
                        ConnectionType = ConnectionType.BluetoothClassic
                    };
                    // GetBluetoothComPort tries to open ports, so each device costs up to one open
                    // attempt per COM port, stopping at the first success.
                    deviceInfo.ComPort = GetBluetoothComPort(device.DeviceAddress);
                    devices.Add(deviceInfo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Не удалось получить список Bluetooth устройств: " + ex.Message, ex);
            }

            return devices;
        }

        /// <summary>
        /// Returns the first port, in GetPortNames order, whose name starts with "COM" and for
        /// which IsBluetoothPort returns true. With no such port or any exception, the result is an
        /// empty string.
        /// </summary>
        private string GetBluetoothComPort(InTheHand.Net.BluetoothAddress address)
        {
            try
            {
                // Получаем все COM порты, связанные с Bluetooth
                var ports = System.IO.Ports.SerialPort.GetPortNames();
                foreach (var port in ports)
                {
                    if (port.StartsWith("COM") && IsBluetoothPort(port, address))
                    {
                        return port;
                    }
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true when the named port can be opened and closed, and false on any exception,
        /// for example when the port is already in use.
        /// </summary>
        private bool IsBluetoothPort(string portName, InTheHand.Net.BluetoothAddress address)
        {
            try
            {
                // Проверяем, что COM порт можно открыть
                using (var serialPort = new System.IO.Ports.SerialPort(portName))
                {
                    serialPort.Open();
                    serialPort.Close();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Selects devices whose DeviceType is exactly "GNSS" (case-sensitive) and writes one
        /// console line for each.
        /// </summary>
        private void UpdateNtripConnect()
        {
            // Перебираем все GNSS устройства
            var allDevices = _deviceManager.GetAllDevices();
            var gnssDevices = allDevices.Where(device => device.DeviceType == "GNSS");

            foreach (var device in gnssDevices)
            {
                try
                {
                    Console.WriteLine($"🗑️ Устройство {device.DeviceId} удалено из пересылки");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"❌ Ошибка удаления устройства {device.DeviceId} из пересылки: {ex.Message}");
                }
            }
        }


    }
}
