using System;
using System.Linq;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Text.RegularExpressions;
using InTheHand.Net;
using System.Management;

namespace TelteVio.Devices
{
    public class DeviceConnectionForm : Form
    {
        /// <summary>
        /// Replaced by RecreateDeviceWithNewSettings; the DeviceId stays the same.
        /// </summary>
        private IDevice _device;
        private DeviceSettings _settings;
        /// <summary>
        /// A list owned by the caller, edited in place and saved as a whole.
        /// </summary>
        private List<DeviceSettings> _allSettings;
        private DeviceManager _deviceManager;
        private readonly MainForm mainForm;

        private ComboBox cmbConnectionType;
        private Panel pnlConnectionParams;
        private Button btnConnect, btnDisconnect, btnSave, btnCancel;
        private TextBox txtDeviceName;
        private CheckBox chkAutoConnect;
        private ComboBox cmbProtocolType;
        private ComboBox cmbMountPoint;
        private Button btnLoadMountPoints;
        private ProgressBar progressBarMountPoints;
        private Label lblMountPointsStatus;
        /// <summary>
        /// Maps parameter names to the controls of the current panel; cleared and refilled on every
        /// rebuild. The keys are the same ones used in ConnectionParameters.
        /// </summary>
        private Dictionary<string, Control> _paramControls;

        private Button _btnRefreshBluetooth;

        /// <summary>
        /// Guarded by _bluetoothLoadLock; the list LoadPairedBluetoothDevices is filling, or null.
        /// </summary>
        private ComboBox _bluetoothLoadingDevice;
        private readonly object _bluetoothLoadLock = new object();

        public DeviceConnectionForm(IDevice device, List<DeviceSettings> allSettings)
        {
            _device = device;
            _allSettings = allSettings;
            _deviceManager = DeviceManager.Instance;
            _paramControls = new Dictionary<string, Control>();

            // With no saved entry, a fresh one is named after the device type. It joins
            // _allSettings only when saved.
            _settings = allSettings.FirstOrDefault(s => s.DeviceId == device.DeviceId) ?? new DeviceSettings
            {
                DeviceId = device.DeviceId,
                DeviceType = device.DeviceType,
                DeviceName = device.DeviceType,
                ConnectionType = device.ConnectionType
            };

            // Отладочный вывод
            Console.WriteLine($"Загружаем настройки для устройства: {device.DeviceId}");
            Console.WriteLine($"Тип подключения: {_settings.ConnectionType}");
            Console.WriteLine($"Параметры: {FormatParameters(_settings.ConnectionParameters)}");

            // Must run before LoadSettings, which fills the combos created here.
            InitializeComponent();
            LoadSettings();

            // Looked up after LoadSettings; nothing in loading uses it.
            mainForm = MainForm.CurrentInstance;
            if (mainForm == null)
            {
                throw new InvalidOperationException("MainForm не инициализирован");
            }

            Application.ThreadException += (s, e) =>
            {
                Console.WriteLine($"❌ Глобальная ошибка в форме: {e.Exception.Message}");
            };
        }

        private static string FormatParameters(IEnumerable<KeyValuePair<string, object>> parameters)
        {
            // Masks only the value stored under the key "Password".
            return string.Join(", ", parameters.Select(kv => $"{kv.Key}={(kv.Key == "Password" ? "***" : kv.Value)}"));
        }

        private string FormatParameterArray(IEnumerable<object> values)
        {
            // Positional values carry no keys, so any value equal to the current password text is
            // masked, including a user name that happens to match. An empty password masks
            // nothing, and an int value never equals the string.
            string password = (_paramControls.TryGetValue("Password", out var passwordControl) ? passwordControl as TextBox : null)?.Text;
            return string.Join(", ", values.Select(v => !string.IsNullOrEmpty(password) && Equals(v, password) ? "***" : v));
        }

        /// <summary>
        /// Builds the fixed layout. The protocol row exists only for TotalStation and GNSS and
        /// pushes the panel and buttons down by 65. The button row is 4 × 130 + 3 × 10 = 550 px
        /// wide and centred in ClientSize; a client width of 790 starts it at 120. Handlers are
        /// attached before LoadSettings sets the first selection, so that selection already builds
        /// the panel. Connection types are added as boxed enum values, so SelectedItem casts
        /// straight back to ConnectionType.
        /// </summary>
        private void InitializeComponent()
        {
            this.Size = new Size(800, 600);
            this.Text = "Настройка подключения - " + _device.DeviceType;
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;

            // Увеличиваем шрифты для сенсорного экрана
            this.Font = new Font("Segoe UI", 16, FontStyle.Regular);
            
            // Увеличиваем высоту элементов и отступы
            int yPos = 15;
            int labelHeight = 45;
            int ySpacing = 65;
            int labelWidth = 180;
            int controlWidth = 300;
            int fieldHeight = 45;
            int xLeft = 15;
            int xRight = xLeft + labelWidth + 10;
            
            // Устройство
            var lblDevice = new Label 
            { 
                Text = "Название:", 
                Location = new Point(xLeft, yPos), 
                Size = new Size(labelWidth, labelHeight), 
                Font = new Font("Segoe UI", 16, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft
            };
            txtDeviceName = new TextBox 
            { 
                Location = new Point(xRight, yPos), 
                Size = new Size(controlWidth, fieldHeight), 
                Text = _settings.DeviceName ?? _device.DeviceType,
                Font = new Font("Segoe UI", 16, FontStyle.Regular)
            };
            yPos += ySpacing;
            
            chkAutoConnect = new CheckBox 
            { 
                Text = "Автоподключение при запуске", 
                Location = new Point(xLeft, yPos), 
                Size = new Size(500, fieldHeight), 
                Checked = _settings.AutoConnect,
                Font = new Font("Segoe UI", 16, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft
            };
            yPos += ySpacing;

            // Тип подключения
            var lblConnectionType = new Label 
            { 
                Text = "Тип подключения:", 
                Location = new Point(xLeft, yPos), 
                Size = new Size(labelWidth, labelHeight), 
                Font = new Font("Segoe UI", 16, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft
            };
            cmbConnectionType = new ComboBox 
            { 
                Location = new Point(xRight, yPos), 
                Size = new Size(controlWidth, fieldHeight), 
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 16, FontStyle.Regular)
            };
            cmbConnectionType.Items.AddRange(Enum.GetValues(typeof(ConnectionType)).Cast<object>().ToArray());
            cmbConnectionType.SelectedIndexChanged += cmbConnectionType_SelectedIndexChanged;
            yPos += ySpacing;

            // Протокол для ТПС и GNSS
            if (_device.DeviceType == "TotalStation" || _device.DeviceType == "GNSS")
            {
                var lblProtocol = new Label 
                { 
                    Text = "Протокол:", 
                    Location = new Point(xLeft, yPos), 
                    Size = new Size(labelWidth, labelHeight), 
                    Font = new Font("Segoe UI", 16, FontStyle.Regular),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                cmbProtocolType = new ComboBox 
                { 
                    Location = new Point(xRight, yPos), 
                    Size = new Size(controlWidth, fieldHeight), 
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Name = "cmbProtocolType",
                    Font = new Font("Segoe UI", 16, FontStyle.Regular)
                };

                if (_device.DeviceType == "TotalStation")
                {
                    cmbProtocolType.Items.AddRange(new object[] {
                        "Leica GeoCom", "Leica GSI", "Sokkia/Topcon", "Topcon 1",
                        "Topcon 0.1", "Nikon", "Trimble", "EFT", "Hi-Target", "FOIF", "Alfa GeoCom"
                    });
                }    

                if (_device.DeviceType == "GNSS")
                {
                    cmbProtocolType.Items.AddRange(new object[] {
                        "NMEA", "Unicore", "Good_survey"
                    });
                }
                cmbProtocolType.SelectedIndex = 0;

                this.Controls.AddRange(new Control[] { lblProtocol, cmbProtocolType });
                yPos += ySpacing;
            }

            // Панель параметров подключения
            pnlConnectionParams = new Panel 
            { 
                Location = new Point(xLeft, yPos), 
                Size = new Size(770, 200), 
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("Segoe UI", 16, FontStyle.Regular)
            };
            yPos += 210;


            // Кнопки
            int btnWidth = 130;
            int btnHeight = 50;
            int btnSpacing = 10;
            int totalButtonWidth = (btnWidth * 4) + (btnSpacing * 3);
            
            // Центрируем кнопки используя ширину клиентской области формы
            int btnLeftStart = ((this.ClientSize.Width - totalButtonWidth) / 2);
            
            btnConnect = new Button { Text = "Подкл.", Location = new Point(btnLeftStart, yPos), Size = new Size(btnWidth, btnHeight), Font = new Font("Segoe UI", 16, FontStyle.Regular), UseMnemonic = false };
            btnDisconnect = new Button { Text = "Откл.", Location = new Point(btnLeftStart + btnWidth + btnSpacing, yPos), Size = new Size(btnWidth, btnHeight), Enabled = false, Font = new Font("Segoe UI", 16, FontStyle.Regular), UseMnemonic = false };
            btnSave = new Button { Text = "Сохр.", Location = new Point(btnLeftStart + (btnWidth + btnSpacing) * 2, yPos), Size = new Size(btnWidth, btnHeight), Font = new Font("Segoe UI", 16, FontStyle.Regular), UseMnemonic = false };
            btnCancel = new Button { Text = "Отмена", Location = new Point(btnLeftStart + (btnWidth + btnSpacing) * 3, yPos), Size = new Size(btnWidth, btnHeight), Font = new Font("Segoe UI", 16, FontStyle.Regular), UseMnemonic = false };

            // Кнопка "Применить"
            var btnApply = new Button
            {
                Text = "Применить",
                Location = new Point(btnSave.Left - 130, btnSave.Top),
                Size = new Size(100, btnHeight),
                Font = new Font("Segoe UI", 12, FontStyle.Regular),
                UseMnemonic = false
            };
            btnApply.Click += btnApplySettings_Click;

            // Привязываем обработчики
            btnConnect.Click += btnConnect_Click;
            btnDisconnect.Click += btnDisconnect_Click;
            btnSave.Click += btnSave_Click;
            btnCancel.Click += btnCancel_Click;

            _device.StatusChanged += Device_StatusChanged;

            this.Controls.AddRange(new Control[] {
                lblDevice, txtDeviceName, chkAutoConnect,
                lblConnectionType, cmbConnectionType, pnlConnectionParams,
                btnConnect, btnDisconnect, btnSave, btnCancel
            });

            UpdateConnectionButtons();

            // Настройка для сенсорного экрана
            ConfigureForTouch();
        }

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

                bool success = await _deviceManager.ConnectDeviceAsync(deviceId);

                if (success)
                {
                    mainForm.LogEvent($"Устройство {deviceId} успешно подключено");

                    // Даем время на установление соединения
                    await Task.Delay(2000);
                }
                else
                {
                    mainForm.LogEvent($"Не удалось подключить устройство {deviceId}");
                }
            }
            catch (Exception ex)
            {
                mainForm.LogEvent($"Ошибка подключения устройства {deviceId}: {ex.Message}");
            }
        }

        /// <summary>
        /// Reconnects only when the device is connected and the user agrees; declining saves
        /// nothing. When not connected, the settings are saved without touching the device.
        /// </summary>
        private async void btnApplySettings_Click(object sender, EventArgs e)
        {
            try
            {
                if (_device.IsConnected)
                {
                    var result = MessageBox.Show(
                        "Для применения новых настроек необходимо переподключить устройство. Переподключить сейчас?",
                        "Применение настроек", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                    {
                        // Rebuilding disconnects the old instance; the connect that follows
                        // targets the new one by id.
                        await RecreateDeviceWithNewSettings();
                        await _deviceManager.ConnectDeviceAsync(_device.DeviceId);
                    }
                }
                else
                {
                    // Просто сохраняем настройки
                    SaveSettingsToDevice();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка применения настроек: {ex.Message}",
                              "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies touch sizing to the controls that exist now. The parameter panel is still empty
        /// at this point, so controls added to it later get neither the padding nor the minimum
        /// size.
        /// </summary>
        private void ConfigureForTouch()
        {
            // Увеличиваем размер всех кнопок для сенсорного экрана
            foreach (Control control in this.Controls)
            {
                if (control is Button button)
                {
                    button.Padding = new Padding(8);
                }
                else if (control is ComboBox combo)
                {
                    combo.DropDownHeight = 400;
                }
            }

            // Включаем двойную буферизацию для плавного отображения
            this.DoubleBuffered = true;

            // Устанавливаем масштабирование для сенсорного экрана
            this.AutoScaleMode = AutoScaleMode.Dpi;

            // Увеличиваем минимальные размеры элементов
            foreach (Control control in GetAllControls(this))
            {
                control.MinimumSize = new Size(40, 35);
            }
        }

        /// <summary>
        /// Walks depth-first, yielding each parent before its children.
        /// </summary>
        private IEnumerable<Control> GetAllControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in GetAllControls(control))
                    yield return child;
            }
        }

        /// <summary>
        /// StatusChanged may be raised on another thread. Invoke runs the update on the UI thread
        /// and blocks the raising thread until it is done.
        /// </summary>
        private void Device_StatusChanged(object sender, DeviceStatusChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => Device_StatusChanged(sender, e)));
            }
            else
            {
                UpdateConnectionButtons();
            }
        }

        /// <summary>
        /// async void, called from the constructor. For BluetoothClassic the await below lets the
        /// constructor return first, so the panel is built once the form is running. For other
        /// types the method finishes before the constructor continues.
        /// </summary>
        private async void LoadSettings()
        {
            Console.WriteLine("LoadSettings()");

            // Устанавливаем тип подключения
            if (_settings.ConnectionType != default)
            {
                Console.WriteLine($"Устанавливаем тип подключения: {_settings.ConnectionType}");
                // Setting SelectedItem raises SelectedIndexChanged, which already builds and fills
                // the panel. The calls below build it again, and the second set of controls
                // replaces the first.
                cmbConnectionType.SelectedItem = _settings.ConnectionType;
            }
            else
            {
                cmbConnectionType.SelectedIndex = 0;
            }

            // Устанавливаем протокол
            if ((_device.DeviceType == "TotalStation" || _device.DeviceType == "GNSS") && cmbProtocolType != null)
            {
                if (_settings.ConnectionParameters != null &&
                    _settings.ConnectionParameters.ContainsKey("ProtocolType"))
                {
                    string protocolType = _settings.ConnectionParameters["ProtocolType"]?.ToString();
                    if (!string.IsNullOrEmpty(protocolType))
                    {
                        // The saved protocol is matched by name. See SelectComboBoxItem for the
                        // fallback rules.
                        SelectComboBoxItem(cmbProtocolType, protocolType);
                    }
                }
            }

            // Если Bluetooth - немного ждем
            if (_settings.ConnectionType == ConnectionType.BluetoothClassic)
            {
                await Task.Delay(500);
            }

            ShowConnectionParameters();
            LoadConnectionParameters();

            txtDeviceName.Text = _settings.DeviceName ?? _device.DeviceType;
            chkAutoConnect.Checked = _settings.AutoConnect;

            Console.WriteLine("LoadSettings завершен");
        }

        private void cmbConnectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowConnectionParameters();
        }

        /// <summary>
        /// Rebuilds the parameter panel for the selected type. Old controls are removed from both
        /// the panel and _paramControls, so every key points at a control now shown.
        /// </summary>
        private void ShowConnectionParameters()
        {
            pnlConnectionParams.Controls.Clear();
            _paramControls.Clear();

            if (cmbConnectionType.SelectedItem == null) return;

            ConnectionType connectionType = (ConnectionType)cmbConnectionType.SelectedItem;
            Console.WriteLine($"Показываем параметры для типа: {connectionType}");

            switch (connectionType)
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

            // Загружаем параметры после того, как контролы созданы
            if (_settings.ConnectionType != default)
            {
                LoadConnectionParameters();
            }
        }

        private void ShowSerialParameters()
        {
            int y = 15;
            int lblWidth = 120;
            int cmbWidth = 200;
            int ySpacing = 40;

            var lblPort = new Label { Text = "COM порт:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var cmbPort = new ComboBox { Location = new Point(10 + lblWidth + 5, y), Size = new Size(cmbWidth, ySpacing), DropDownStyle = ComboBoxStyle.DropDownList, Name = "cmbPort", Font = new Font("Segoe UI", 16, FontStyle.Regular) };
            y += 50;

            var lblBaud = new Label { Text = "Скорость:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var cmbBaud = new ComboBox { Location = new Point(10 + lblWidth + 5, y), Size = new Size(cmbWidth, ySpacing), DropDownStyle = ComboBoxStyle.DropDownList, Name = "cmbBaudRate", Font = new Font("Segoe UI", 16, FontStyle.Regular) };
            cmbBaud.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            // 9600 is only the starting selection; LoadConnectionParameters replaces it with a
            // saved BaudRate.
            cmbBaud.SelectedIndex = 0;

            // Ports are listed when the panel is built, so a port added later appears only after
            // the panel is rebuilt.
            LoadAvailableComPorts(cmbPort);

            pnlConnectionParams.Controls.AddRange(new Control[] { lblPort, cmbPort, lblBaud, cmbBaud });

            _paramControls["PortName"] = cmbPort;
            _paramControls["BaudRate"] = cmbBaud;
        }

        private void ShowBluetoothClassicParameters()
        {
            int y = 15;
            int lblWidth = 120;
            int cmbWidth = 250;
            int btnWidth = 100;
            int ySpacing = 40;
            int ySpacingIncrement = 50;

            var lblDevice = new Label { Text = "Устройство:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var cmbDevice = new ComboBox {
                Location = new Point(10 + lblWidth + 5, y),
                Size = new Size(cmbWidth, ySpacing),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Name = "cmbDevice",
                Font = new Font("Segoe UI", 16, FontStyle.Regular)
            };

            var btnRefresh = new Button { 
                Text = "Обновить", 
                Location = new Point(10 + lblWidth + 5 + cmbWidth + 10, y), 
                Size = new Size(btnWidth, ySpacing), 
                Font = new Font("Segoe UI", 16, FontStyle.Regular),
                UseMnemonic = false
            };
            _btnRefreshBluetooth = btnRefresh;
            y += ySpacingIncrement;

            var lblBaud = new Label { Text = "Скорость:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var cmbBaud = new ComboBox {
                Location = new Point(10 + lblWidth + 5, y),
                Size = new Size(cmbWidth, ySpacing),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Name = "cmbBaudRate",
                Font = new Font("Segoe UI", 16, FontStyle.Regular)
            };
            cmbBaud.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            cmbBaud.SelectedIndex = 0;

            // A click that arrives while a load is running returns at once from
            // LoadPairedBluetoothDevices. That method also disables this same button through
            // _btnRefreshBluetooth.
            btnRefresh.Click += async (s, e) => 
            { 
                btnRefresh.Enabled = false;
                btnRefresh.Text = "Загрузка...";
                try
                {
                    await LoadPairedBluetoothDevices(cmbDevice);
                }
                finally
                {
                    btnRefresh.Text = "Обновить";
                    btnRefresh.Enabled = true;
                }
            };

            // Not awaited. The panel is built and shown with the loading entry while the scan
            // runs, and the list fills in later. Code that needs the real list waits for it with
            // WaitForBluetoothDevicesLoaded.
            LoadPairedBluetoothDevices(cmbDevice);

            pnlConnectionParams.Controls.AddRange(new Control[] { lblDevice, cmbDevice, btnRefresh, lblBaud, cmbBaud });

            _paramControls["Device"] = cmbDevice;
            _paramControls["BaudRate"] = cmbBaud;
        }

        private void ShowTcpIpParameters()
        {
            int y = 15;
            int lblWidth = 120;
            int txtWidth = 250;
            int ySpacing = 40;

            var lblHost = new Label { Text = "IP адрес:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 14, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var txtHost = new TextBox { Location = new Point(10 + lblWidth + 5, y), Size = new Size(txtWidth, ySpacing), Name = "txtHost", Font = new Font("Segoe UI", 14, FontStyle.Regular), Text = "host.example" };
            y += 50;

            var lblPort = new Label { Text = "Порт:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 14, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var txtPort = new TextBox { Location = new Point(10 + lblWidth + 5, y), Size = new Size(150, ySpacing), Text = "5000", Name = "txtPort", Font = new Font("Segoe UI", 14, FontStyle.Regular) };

            pnlConnectionParams.Controls.AddRange(new Control[] { lblHost, txtHost, lblPort, txtPort });

            _paramControls["Host"] = txtHost;
            _paramControls["Port"] = txtPort;
        }

        private void ShowNtripParameters()
        {
            int y = 15;
            int rowHeight = 50;
            int lblWidth = 120;
            int txtWidth = 180;
            int ySpacing = 40;
            int smallWidth = 100;
            int smallSpacing = 50;

            // Host и Port
            var lblHost = new Label { Text = "Сервер:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var txtHost = new TextBox { Location = new Point(10 + lblWidth + 5, y), Size = new Size(txtWidth, ySpacing), Name = "txtHost", Font = new Font("Segoe UI", 16, FontStyle.Regular) };

            var lblPort = new Label { Text = "Порт:", Location = new Point(10 + lblWidth + 5 + txtWidth + 10, y), Size = new Size(60, ySpacing), Font = new Font("Segoe UI", 15, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            // 2101 is the usual NTRIP caster port.
            var txtPort = new TextBox { Location = new Point(10 + lblWidth + 5 + txtWidth + 10 + 60 + 5, y), Size = new Size(80, ySpacing), Text = "2101", Name = "txtPort", Font = new Font("Segoe UI", 16, FontStyle.Regular) };
            y += rowHeight;

            // Mount Point с кнопкой загрузки
            var lblMount = new Label { Text = "Mount Point:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };

            // Комбобокс для mount points
            cmbMountPoint = new ComboBox { Location = new Point(10 + lblWidth + 5, y), Size = new Size(txtWidth, ySpacing), Name = "txtMountPoint", DropDownStyle = ComboBoxStyle.DropDown, Font = new Font("Segoe UI", 16, FontStyle.Regular) };

            // The mount-point box is a DropDown rather than a DropDownList, so a name can be typed
            // without loading the table.
            btnLoadMountPoints = new Button { Text = "Загруз.", Location = new Point(10 + lblWidth + 5 + txtWidth + 10, y), Size = new Size(smallWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), UseMnemonic = false };
            btnLoadMountPoints.Click += btnLoadMountPoints_Click;

            progressBarMountPoints = new ProgressBar { Location = new Point(10 + lblWidth + 5 + txtWidth + 10 + smallWidth + 5, y), Size = new Size(80, ySpacing), Visible = false, Style = ProgressBarStyle.Marquee };
            y += rowHeight;

            // Статус загрузки mount points
            lblMountPointsStatus = new Label
            {
                Location = new Point(10, y),
                Size = new Size(500, 25),
                Text = "",
                ForeColor = Color.Blue,
                Font = new Font("Segoe UI", 10, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft
            };
            y += 30;

            // Логин и пароль
            var lblLogin = new Label { Text = "Имя:", Location = new Point(10, y), Size = new Size(lblWidth, ySpacing), Font = new Font("Segoe UI", 16, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var txtLogin = new TextBox { Location = new Point(10 + lblWidth + 5, y), Size = new Size(txtWidth, ySpacing), Name = "txtUsername", Font = new Font("Segoe UI", 16, FontStyle.Regular) };

            var lblPassword = new Label { Text = "Пароль:", Location = new Point(10 + lblWidth + 5 + txtWidth + 10, y), Size = new Size(90, ySpacing), Font = new Font("Segoe UI", 15, FontStyle.Regular), TextAlign = ContentAlignment.MiddleLeft };
            var txtPassword = new TextBox { Location = new Point(10 + lblWidth + 5 + txtWidth + 10 + 90 + 5, y), Size = new Size(txtWidth - smallSpacing - 5, ySpacing), UseSystemPasswordChar = true, Name = "txtPassword", Font = new Font("Segoe UI", 16, FontStyle.Regular) };

            // The eye button's x = 10+120+5+180+10+90+5+125+5 = 550, where 125 is the password
            // width 180−50−5. Its 50 px end at 600, inside the 770 px panel.
            var btnShowPassword = new Button {
                Text = "👁",
                Location = new Point(10 + lblWidth + 5 + txtWidth + 10 + 90 + 5 + (txtWidth - smallSpacing - 5) + 5, y),
                Size = new Size(smallSpacing, ySpacing),
                Font = new Font("Segoe UI", 14, FontStyle.Regular),
                UseMnemonic = false,
                BackColor = SystemColors.Control,
                FlatStyle = FlatStyle.Flat
            };

            btnShowPassword.Click += (s, e) =>
            {
                // Toggles masking; the button shows the lock while the password is visible.
                txtPassword.UseSystemPasswordChar = !txtPassword.UseSystemPasswordChar;
                btnShowPassword.Text = txtPassword.UseSystemPasswordChar ? "👁" : "🔒";
            };

            pnlConnectionParams.Controls.AddRange(new Control[] {
                lblHost, txtHost, lblPort, txtPort,
                lblMount, cmbMountPoint, btnLoadMountPoints, progressBarMountPoints,
                lblMountPointsStatus, // Добавляем статус
                lblLogin, txtLogin, lblPassword, txtPassword, btnShowPassword
            });

            _paramControls["Host"] = txtHost;
            _paramControls["Port"] = txtPort;
            _paramControls["MountPoint"] = cmbMountPoint;
            _paramControls["Username"] = txtLogin;
            _paramControls["Password"] = txtPassword;
        }

        private async void btnLoadMountPoints_Click(object sender, EventArgs e)
        {
            try
            {
                // Получаем параметры подключения
                string host = (_paramControls["Host"] as TextBox)?.Text;
                // These indexers assume the NTRIP panel's keys. This handler is wired only to the
                // button that panel creates.
                string portText = (_paramControls["Port"] as TextBox)?.Text;
                string username = (_paramControls["Username"] as TextBox)?.Text;
                string password = (_paramControls["Password"] as TextBox)?.Text;

                if (string.IsNullOrEmpty(host))
                {
                    MessageBox.Show("Введите адрес сервера", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The port must parse as an int from 1 to 65535; empty text fails TryParse.
                if (!int.TryParse(portText, out int port) || port <= 0 || port > 65535)
                {
                    MessageBox.Show("Введите корректный порт (1-65535)", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Блокируем кнопку и показываем прогресс
                btnLoadMountPoints.Enabled = false;
                progressBarMountPoints.Visible = true;
                lblMountPointsStatus.Text = "Загрузка mount points...";
                lblMountPointsStatus.ForeColor = Color.Blue;

                // Загружаем mount points в отдельной задаче
                var mountPoints = await Task.Run(() => LoadMountPointsFromServer(host, port, username, password));

                // Очищаем и заполняем комбобокс
                cmbMountPoint.Items.Clear();

                // The list has already been cleared at this point, whatever the result. A null
                // from the server call lands in the not-found branch.
                if (mountPoints != null && mountPoints.Any())
                {
                    cmbMountPoint.Items.AddRange(mountPoints.ToArray());
                    lblMountPointsStatus.Text = $"Загружено {mountPoints.Count} mount points";
                    lblMountPointsStatus.ForeColor = Color.Green;

                    // Выбираем первый
                    if (cmbMountPoint.Items.Count > 0)
                    {
                        // Selecting the first item replaces any name typed into the box.
                        cmbMountPoint.SelectedIndex = 0;
                    }
                }
                else
                {
                    lblMountPointsStatus.Text = "Mount points не найдены";
                    lblMountPointsStatus.ForeColor = Color.Orange;
                }
            }
            catch (Exception ex)
            {
                lblMountPointsStatus.Text = $"Ошибка: {ex.Message}";
                lblMountPointsStatus.ForeColor = Color.Red;

                MessageBox.Show($"Ошибка загрузки mount points: {ex.Message}",
                              "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Also runs after the validation returns above, where nothing had been disabled
                // yet.
                btnLoadMountPoints.Enabled = true;
                progressBarMountPoints.Visible = false;
            }
        }

        /// <summary>
        /// Requests the caster's source table over a plain socket. Any failure, including a parse
        /// error, returns null, and the caller reports that as "no mount points" rather than as an
        /// error.
        /// </summary>
        private List<string> LoadMountPointsFromServer(string host, int port, string username, string password)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(host, port);

                    var stream = client.GetStream();
                    var writer = new StreamWriter(stream, Encoding.ASCII);
                    var reader = new StreamReader(stream, Encoding.ASCII);

                    // Версия приложения
                    var version = new Version("3.0.0.23");

                    // Формируем запрос для получения списка mount points
                    var request = new StringBuilder();
                    // An NTRIP 1.0 style request; casters expect a User-Agent that starts with
                    // "NTRIP". "Connection: close" makes the server end the connection after
                    // sending the table, and that is what ends the read loop below.
                    request.AppendLine("GET / HTTP/1.0");
                    request.AppendLine($"User-Agent: NTRIP TelteVio/{version}");
                    request.AppendLine("Accept: */*");
                    request.AppendLine("Connection: close");

                    // Добавляем авторизацию если есть логин/пароль
                    if (!string.IsNullOrEmpty(username))
                    {
                        // HTTP Basic credentials are "user:password" as ASCII, Base64-encoded; for
                        // example "a:b" gives "YTpi". Characters outside ASCII are encoded as '?'.
                        // If the user name is empty, no header is sent, even when a password is
                        // set.
                        var auth = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{password}"));
                        request.AppendLine($"Authorization: Basic {auth}");
                    }

                    // AppendLine ends each line with Environment.NewLine, which is CRLF on
                    // Windows. This blank line ends the header block.
                    request.AppendLine(); // Пустая строка в конце

                    writer.Write(request.ToString());
                    writer.Flush();

                    // Читаем ответ
                    var responseBuilder = new StringBuilder();
                    char[] buffer = new char[4096];
                    int bytesRead;

                    // Reads until the server closes the connection and Read returns 0. The whole
                    // response is held in memory.
                    while ((bytesRead = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        responseBuilder.Append(buffer, 0, bytesRead);
                    }

                    string response = responseBuilder.ToString();
                    return ParseMountPointsFromResponse(response);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Extracts mount-point names from a source table and returns them without duplicates,
        /// sorted by the current culture's string order.
        /// </summary>
        private List<string> ParseMountPointsFromResponse(string response)
        {
            var mountPoints = new List<string>();
            try
            {
                // Разделяем ответ на строки
                var lines = response.Split(new[] { '\r', '\n' },
                                           StringSplitOptions.RemoveEmptyEntries);

                // CAS and NET rows contain ';' but do not start with "STR;", so they match neither
                // accepted form and are ignored.
                foreach (var line in lines)
                {
                    // Пропускаем заголовки HTTP и технические строки
                    if (line.StartsWith("HTTP/") ||
                        line.StartsWith("SOURCETABLE") ||
                        line.StartsWith("ENDSOURCETABLE") ||
                        line.Contains("Content-Type") ||
                        line.Contains("Server:") ||
                        string.IsNullOrWhiteSpace(line))
                        continue;

                    // Ищем строки, начинающиеся с "STR;"
                    // Формат: STR;MountPointName;...
                    if (line.StartsWith("STR;"))
                    {
                        // A line "STR;NAME;..." yields "NAME", trimmed. Lines with an empty second
                        // field are dropped.
                        var parts = line.Split(';');
                        if (parts.Length >= 2 && !string.IsNullOrEmpty(parts[1]))
                        {
                            var mountPoint = parts[1].Trim();
                            // Не добавляем дубликаты
                            if (!mountPoints.Contains(mountPoint))
                            {
                                mountPoints.Add(mountPoint);
                            }
                        }
                    }
                    // Поддержка старого формата (без STR;)
                    else if (!line.Contains(";") && IsValidMountPointName(line.Trim()))
                    {
                        // A line without ';' is taken as a bare name only if IsValidMountPointName
                        // accepts it. That rejects header lines such as "Content-Length: 512"
                        // because of the colon and the space.
                        var potentialMountPoint = line.Trim();
                        if (!mountPoints.Contains(potentialMountPoint))
                        {
                            mountPoints.Add(potentialMountPoint);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка парсинга ответа: {ex.Message}", ex);
            }

            // Сортируем mount points по алфавиту
            var sorted = mountPoints.OrderBy(mp => mp).ToList();
            return sorted;
        }

        private bool IsValidMountPointName(string name)
        {
            // Accepts up to 50 characters made of letters, digits, '.', '-' and '_'. For example,
            // "RTCM3_EPH" passes and "My Mount" does not.
            if (string.IsNullOrWhiteSpace(name) || name.Length > 50)
                return false;

            return Regex.IsMatch(name, @"^[a-zA-Z0-9\.\-_]+$");
        }

        private void LoadAvailableComPorts(ComboBox cmbPort)
        {
            cmbPort.Items.Clear();
            try
            {
                // GetPortNames can return an empty array, and then nothing is selected.
                var ports = SerialPort.GetPortNames();
                cmbPort.Items.AddRange(ports);
                if (cmbPort.Items.Count > 0) cmbPort.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка получения списка портов: " + ex.Message, "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Copies saved values into the panel controls by key; keys with no matching control are
        /// skipped. When there are no saved parameters it also returns before the Bluetooth
        /// reselection.
        /// </summary>
        private void LoadConnectionParameters()
        {
            Console.WriteLine("LoadConnectionParameters()");

            if (_settings.ConnectionParameters == null || _settings.ConnectionParameters.Count == 0)
            {
                Console.WriteLine("Нет параметров для загрузки");
                return;
            }

            Console.WriteLine($"Загружаем {_settings.ConnectionParameters.Count} параметров в UI");

            foreach (var param in _settings.ConnectionParameters)
            {
                Console.WriteLine($"Параметр: {param.Key} = {(param.Key == "Password" ? "***" : param.Value)}");

                if (_paramControls.ContainsKey(param.Key))
                {
                    var control = _paramControls[param.Key];
                    // Values can be ints after saving. A BaudRate of 19200 becomes "19200" and
                    // matches the string item "19200".
                    string value = param.Value?.ToString();

                    Console.WriteLine($"Найден контрол для {param.Key}: {control.GetType().Name}");

                    if (control is ComboBox combo)
                    {
                        Console.WriteLine($"Устанавливаем ComboBox '{param.Key}' в значение: {value}");

                        // Для порта и устройства используем специальную логику
                        if (!combo.Items.Contains(value) && !string.IsNullOrEmpty(value))
                        {
                            // Если элемента нет в списке, устанавливаем текст
                            combo.Text = value;
                        }
                        else
                        {
                            // Ищем по точному совпадению или по содержанию
                            SelectComboBoxItem(combo, value);
                        }
                    }
                    else if (control is TextBox textBox)
                    {
                        Console.WriteLine($"Устанавливаем TextBox '{param.Key}' в значение: {(param.Key == "Password" ? "***" : value)}");
                        textBox.Text = value ?? "";
                    }
                }
                else
                {
                    Console.WriteLine($"Контрол для параметра '{param.Key}' не найден в _paramControls");
                }
            }

            // Особый случай для Bluetooth - проверяем и выбираем устройство
            if (_settings.ConnectionType == ConnectionType.BluetoothClassic)
            {
                LoadBluetoothClassicParameters();
            }

            Console.WriteLine("Загрузка параметров завершена");
        }

        /// <summary>
        /// async void, started without waiting from LoadConnectionParameters, so reselection
        /// finishes after the rest of loading. Errors go only to the console.
        /// </summary>
        private async void LoadBluetoothClassicParameters()
        {
            try
            {
                // Определяем режим подключения
                int connectionMode = 0; // По умолчанию выбор устройства
                // A saved "PortName" selects mode 1. Only mode 0 reselects the device by
                // DeviceAddress.
                if (_settings.ConnectionParameters.ContainsKey("PortName"))
                {
                    connectionMode = 1; // Выбор COM порта
                }

                // Устанавливаем режим подключения
                if (_paramControls.ContainsKey("ConnectionMode") && _paramControls["ConnectionMode"] is ComboBox cmbMode)
                {
                    cmbMode.SelectedIndex = connectionMode;
                }

                // Ждем загрузки устройств и выбираем сохраненное
                if (_paramControls.ContainsKey("Device") && _paramControls["Device"] is ComboBox cmbDevice)
                {
                    // Дополнительное ожидание для устройств
                    await WaitForBluetoothDevicesLoaded(cmbDevice);

                    if (connectionMode == 0 && _settings.ConnectionParameters.ContainsKey("DeviceAddress"))
                    {
                        string deviceAddress = _settings.ConnectionParameters["DeviceAddress"]?.ToString();
                        if (!string.IsNullOrEmpty(deviceAddress))
                        {
                            // Ищем и выбираем устройство по адресу
                            for (int i = 0; i < cmbDevice.Items.Count; i++)
                            {
                                // DeviceAddress was saved from this same Address string, so the
                                // formats match. The compare also accepts either letter case.
                                if (cmbDevice.Items[i] is BluetoothDeviceInfo deviceInfo &&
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
        /// Ожидание загрузки устройств Bluetooth с таймаутом
        /// </summary>
        private async Task WaitForBluetoothDevicesLoaded(ComboBox cmbDevice)
        {
            // Polls every 100 ms until the scan has filled the list or the list is gone. After 10
            // attempts (about one second) it logs once and keeps waiting, so the saved device is
            // reselected after a slow scan too.
            int maxAttempts = 10; // 10 попыток по 100мс = 1 секунда
            int attempt = 0;

            while (!cmbDevice.IsDisposed)
            {
                // Проверяем, есть ли реальные устройства в списке
                if (cmbDevice.Items.Count > 0 &&
                    !(cmbDevice.Items[0] is string && cmbDevice.Items[0].ToString().Contains("Загрузка")))
                {
                    return; // Устройства загружены
                }

                attempt++;
                // Если устройства не загрузились за 1 секунду, логируем и ждём дальше
                if (attempt == maxAttempts)
                    Console.WriteLine("Таймаут ожидания загрузки Bluetooth устройств");
                await Task.Delay(100); // Ждем 100мс
            }
        }

        /// <summary>
        /// Выбирает элемент в ComboBox по значению с улучшенной логикой
        /// </summary>
        private void SelectComboBoxItem(ComboBox comboBox, string value)
        {
            // A null or empty value leaves the selection unchanged. Matching runs in two passes:
            // the whole text ignoring case, then a substring match with case. For example, "leica
            // gsi" selects "Leica GSI". "Topcon" has no whole match and selects "Sokkia/Topcon",
            // the first item that contains it.
            if (string.IsNullOrEmpty(value)) return;

            // 1. Ищем точное совпадение
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (comboBox.Items[i].ToString().Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }

            // 2. Ищем по содержанию
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                // A case-sensitive ordinal substring test; the first hit wins.
                if (comboBox.Items[i].ToString().Contains(value))
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }

            // 3. Если не нашли, просто устанавливаем текст
            comboBox.Text = value;
        }


        /// <summary>
        /// Builds the named parameters saved in DeviceSettings. Numbers go through int.Parse, so
        /// text like "50a0" throws FormatException and a number beyond the int range throws
        /// OverflowException. No port range is checked here, so 70000 passes.
        /// </summary>
        private Dictionary<string, object> GetConnectionParameters()
        {
            var parameters = new Dictionary<string, object>();

            if (cmbConnectionType.SelectedItem == null) return parameters;

            ConnectionType connectionType = (ConnectionType)cmbConnectionType.SelectedItem;

            // Сохраняем протокол если это ТПС или GNSS
            if ((_device.DeviceType == "TotalStation" || _device.DeviceType == "GNSS") && cmbProtocolType != null)
            {
                // The display text is stored, and LoadSettings matches it back by name.
                parameters["ProtocolType"] = cmbProtocolType.Text;
                Console.WriteLine("Сохранен протокол TotalStation: " + cmbProtocolType.Text);
            }

            // Сохраняем параметры в зависимости от типа подключения
            switch (connectionType)
            {
                case ConnectionType.Serial:
                    if (_paramControls.ContainsKey("PortName") && _paramControls["PortName"] is ComboBox cmbPort)
                        parameters["PortName"] = cmbPort.Text;

                    if (_paramControls.ContainsKey("BaudRate") && _paramControls["BaudRate"] is ComboBox cmbBaud)
                        parameters["BaudRate"] = int.Parse(cmbBaud.Text);
                    break;

                case ConnectionType.BluetoothClassic:
                    int mode = 0; // По умолчанию выбор устройства
                    if (_paramControls.ContainsKey("ConnectionMode") && _paramControls["ConnectionMode"] is ComboBox cmbMode)
                        mode = cmbMode.SelectedIndex;

                    if (mode == 0)
                    {
                        // Выбор устройства
                        if (_paramControls.ContainsKey("Device") && _paramControls["Device"] is ComboBox cmbDevice)
                        {
                            // Placeholder strings are not BluetoothDeviceInfo, so when no real
                            // device is selected, no DeviceAddress or DeviceName is stored.
                            var deviceInfo = cmbDevice.SelectedItem as BluetoothDeviceInfo;
                            if (deviceInfo != null)
                            {
                                parameters["DeviceAddress"] = deviceInfo.Address;
                                parameters["DeviceName"] = deviceInfo.Name;
                            }
                        }
                    }
                    else
                    {
                        // Выбор COM порта
                        if (_paramControls.ContainsKey("PortName") && _paramControls["PortName"] is ComboBox cmbBtPort)
                            parameters["PortName"] = cmbBtPort.Text;
                    }

                    if (_paramControls.ContainsKey("BaudRate") && _paramControls["BaudRate"] is ComboBox cmbBtBaud)
                        parameters["BaudRate"] = int.Parse(cmbBtBaud.Text);
                    break;


                case ConnectionType.TcpIp:
                    if (_paramControls.ContainsKey("Host") && _paramControls["Host"] is TextBox txtHost)
                    {
                        string hostValue = txtHost.Text;
                        parameters["Host"] = hostValue;
                    }
                    if (_paramControls.ContainsKey("Port") && _paramControls["Port"] is TextBox txtPort)
                        parameters["Port"] = int.Parse(txtPort.Text);
                    break;

                case ConnectionType.NTRIP:
                    // Сохраняем данные NTRIP клиента
                    if (_paramControls.ContainsKey("Host") && _paramControls["Host"] is TextBox txtHostNTRIP)
                        parameters["Host"] = txtHostNTRIP.Text;

                    if (_paramControls.ContainsKey("Port") && _paramControls["Port"] is TextBox txtPortNTRIP)
                        parameters["Port"] = int.Parse(txtPortNTRIP.Text);

                    if (_paramControls.ContainsKey("MountPoint") && _paramControls["MountPoint"] is ComboBox cmbMountPoint)
                    {
                        // An empty mount point is left out of the dictionary, while the array form
                        // substitutes the first listed one.
                        if (!string.IsNullOrEmpty(cmbMountPoint.Text))
                        {
                            parameters["MountPoint"] = cmbMountPoint.Text;
                            Console.WriteLine($"Сохраняем MountPoint: {cmbMountPoint.Text}");
                        }
                    }

                    if (_paramControls.ContainsKey("Username") && _paramControls["Username"] is TextBox txtUsername)
                        parameters["Username"] = txtUsername.Text;

                    if (_paramControls.ContainsKey("Password") && _paramControls["Password"] is TextBox txtPassword)
                        parameters["Password"] = txtPassword.Text;
                    break;
            }

            Console.WriteLine($"Получены параметры для {connectionType}: {FormatParameters(parameters)}");
            return parameters;
        }

        /// <summary>
        /// Connect is enabled while disconnected and Disconnect while connected. While connecting,
        /// Connect is also disabled and relabelled.
        /// </summary>
        private void UpdateConnectionButtons()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(UpdateConnectionButtons));
            }
            else
            {
                btnConnect.Enabled = !_device.IsConnected;
                btnDisconnect.Enabled = _device.IsConnected;

                // Показываем состояние подключения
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
        }

        /// <summary>
        /// The order of steps matters. Settings are saved first, so _allSettings holds an entry for
        /// this id by the time RecreateDeviceWithNewSettings updates it. A non-numeric port or baud
        /// throws during that save, before the device is touched. After that the device is
        /// disconnected, rebuilt and connected. The finally closes the form with Cancel on every
        /// path, after any error message has been shown.
        /// </summary>
        private async void btnConnect_Click(object sender, EventArgs e)
        {
            try
            {
                btnConnect.Enabled = false;
                btnConnect.Text = "Подключение...";

                // Сохраняем настройки перед подключением
                SaveSettingsToDevice();

                // Получаем параметры из UI
                var connectionType = (ConnectionType)cmbConnectionType.SelectedItem;
                var connectionParams = GetConnectionParametersArray();

                Console.WriteLine($"🔄 Ручное подключение: {_device.DeviceId}, Type: {connectionType}");
                Console.WriteLine($"📋 Параметры: {FormatParameterArray(connectionParams)}");

                // Если устройство подключено - сначала отключаем
                if (_device.IsConnected)
                {
                    Console.WriteLine($"🔌 Отключаем устройство перед переподключением...");
                    await _deviceManager.DisconnectDeviceAsync(_device.DeviceId);
                    await Task.Delay(1000);
                }

                // Пересоздаем устройство с новыми параметрами
                await RecreateDeviceWithNewSettings();

                // Пытаемся подключиться
                Console.WriteLine($"🔗 Подключаем устройство...");
                // Connects by id, so it reaches the instance registered under that id by
                // RecreateDeviceWithNewSettings.
                bool success = await _deviceManager.ConnectDeviceAsync(_device.DeviceId);

                if (success)
                {
                    Console.WriteLine($"✅ Устройство успешно подключено");

                    // The awaits above can outlast the form. These checks keep a closed form from
                    // being touched.
                    if (IsHandleCreated && !IsDisposed)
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
                if (IsHandleCreated && !IsDisposed)
                {
                    MessageBox.Show($"Ошибка подключения: {ex.Message}", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    UpdateConnectionButtons();
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
        }

        private bool HasConnectionParametersChanged()
        {
            var currentParams = GetConnectionParameters();
            var savedParams = _settings.ConnectionParameters ?? new Dictionary<string, object>();

            return !currentParams.SequenceEqual(savedParams);
        }

        /// <summary>
        /// Replaces the registered device with one built from the current UI values, keeping the
        /// same DeviceId. Errors, and a device that could not be built, are logged and thrown, so
        /// the caller shows them instead of connecting by id.
        /// </summary>
        private async Task RecreateDeviceWithNewSettings()
        {
            try
            {
                string deviceId = _device.DeviceId;
                string deviceType = _device.DeviceType;
                ConnectionType connectionType = (ConnectionType)cmbConnectionType.SelectedItem;
                // UI values are read before the first await, so the new device gets what was on
                // screen when the rebuild started.
                object[] connectionParams = GetConnectionParametersArray();

                Console.WriteLine($"🔄 Пересоздание устройства: {deviceId}");

                // СОХРАНЯЕМ текущие настройки перед удалением
                var currentSettings = _allSettings.FirstOrDefault(s => s.DeviceId == deviceId);

                // ВАЖНО: Сначала отключаем и удаляем старое устройство
                if (_device.IsConnected)
                {
                    await _deviceManager.DisconnectDeviceAsync(deviceId);
                    await Task.Delay(500);
                }

                // ВАЖНО: Удаляем устройство ИЗ МЕНЕДЖЕРА (но не из настроек)
                _deviceManager.UnregisterDevice(deviceId);

                await Task.Delay(300); // Даем платформе время

                // Создаем новое устройство
                Console.WriteLine($"🔧 Создаем новое устройство с параметрами: {FormatParameterArray(connectionParams)}");
                // Created under the old id, so ConnectDeviceAsync(_device.DeviceId) and the saved
                // settings still refer to it.
                var newDevice = await _deviceManager.CreateDeviceAsync(deviceId, connectionType, deviceType, connectionParams);

                if (newDevice != null)
                {
                    _device = newDevice;
                    // Removing before adding leaves exactly one subscription on the new instance,
                    // even if it was already subscribed.
                    _device.StatusChanged -= Device_StatusChanged;
                    _device.StatusChanged += Device_StatusChanged;

                    // ОБНОВЛЯЕМ настройки, а не перезаписываем
                    if (currentSettings != null)
                    {
                        currentSettings.ConnectionType = connectionType;
                        // Stores the named form of the same values, which LoadConnectionParameters
                        // reads back by key.
                        currentSettings.ConnectionParameters = GetConnectionParameters();
                        // Сохраняем остальные параметры (AutoConnect, DeviceName и т.д.)
                        DeviceSettings.SaveSettings(_allSettings);
                    }

                    Console.WriteLine($"✅ Устройство успешно пересоздано: {_device.DeviceId}");
                }
                else
                {
                    throw new InvalidOperationException($"Не удалось создать устройство {deviceId}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка пересоздания устройства: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Builds the positional argument list passed to CreateDeviceAsync. The slot order per type
        /// is: Serial [port, baud], BluetoothClassic [address, baud], TcpIp [host, port], NTRIP
        /// [host, port, mount point, user, password]. For TotalStation and GNSS the protocol name
        /// is appended last. Reordering these adds changes what each slot holds. A missing control
        /// drops its slot, and every later value moves forward one place.
        /// </summary>
        private object[] GetConnectionParametersArray()
        {
            var paramsList = new List<object>();

            if (cmbConnectionType.SelectedItem == null) return paramsList.ToArray();

            ConnectionType connectionType = (ConnectionType)cmbConnectionType.SelectedItem;

            Console.WriteLine($"🔧 Формирование параметров для {connectionType}");

            try
            {
                switch (connectionType)
                {
                    case ConnectionType.Serial:
                        if (_paramControls.ContainsKey("PortName") && _paramControls["PortName"] is ComboBox cmbPort)
                            paramsList.Add(cmbPort.Text);

                        if (_paramControls.ContainsKey("BaudRate") && _paramControls["BaudRate"] is ComboBox cmbBaud)
                            paramsList.Add(int.Parse(cmbBaud.Text));
                        break;

                    case ConnectionType.BluetoothClassic:

                        if (_paramControls.ContainsKey("Device") && _paramControls["Device"] is ComboBox cmbDevice)
                        {
                            var deviceInfo = cmbDevice.SelectedItem as BluetoothDeviceInfo;
                            if (deviceInfo != null)
                            {
                                paramsList.Add(deviceInfo.Address);
                                // BaudRate is always registered together with Device by
                                // ShowBluetoothClassicParameters. The "9600" fallback applies only
                                // if that control is not a ComboBox.
                                paramsList.Add(int.Parse((_paramControls["BaudRate"] as ComboBox)?.Text ?? "9600"));
                            }
                            else if (!string.IsNullOrEmpty(cmbDevice.Text))
                            {
                                paramsList.Add(cmbDevice.Text);
                                paramsList.Add(int.Parse((_paramControls["BaudRate"] as ComboBox)?.Text ?? "9600"));
                            }
                        }
                        break;

                    case ConnectionType.TcpIp:
                        if (_paramControls.ContainsKey("Host") && _paramControls["Host"] is TextBox txtHost)
                        {
                            string hostValue = txtHost.Text;
                            paramsList.Add(hostValue);
                        }

                        if (_paramControls.ContainsKey("Port") && _paramControls["Port"] is TextBox txtPort)
                            paramsList.Add(int.Parse(txtPort.Text));
                        break;

                    case ConnectionType.NTRIP:
                        if (_paramControls.ContainsKey("Host") && _paramControls["Host"] is TextBox txtHost2)
                        {
                            string hostValue2 = txtHost2.Text;
                            paramsList.Add(hostValue2);
                        }

                        if (_paramControls.ContainsKey("Port") && _paramControls["Port"] is TextBox txtPort2)
                            paramsList.Add(int.Parse(txtPort2.Text));

                        // ДЛЯ NTRIP: MountPoint теперь может быть ComboBox
                        if (_paramControls.ContainsKey("MountPoint") && _paramControls["MountPoint"] is ComboBox cmbMountPoint)
                        {
                            string mountPoint = cmbMountPoint.Text;
                            if (string.IsNullOrEmpty(mountPoint))
                            {
                                // Если не выбран из списка, используем первый в списке
                                mountPoint = cmbMountPoint.Items.Count > 0 ? cmbMountPoint.Items[0].ToString() : "";
                            }
                            paramsList.Add(mountPoint);
                        }

                        if (_paramControls.ContainsKey("Username") && _paramControls["Username"] is TextBox txtUsername)
                            paramsList.Add(txtUsername.Text);

                        if (_paramControls.ContainsKey("Password") && _paramControls["Password"] is TextBox txtPassword)
                            paramsList.Add(txtPassword.Text);
                        break;
                }

                // Protocol type для ТПС и GNSS
                if ((_device.DeviceType == "TotalStation" || _device.DeviceType == "GNSS") && cmbProtocolType != null)
                {
                    paramsList.Add(cmbProtocolType.Text);
                    Console.WriteLine($"✅ Добавлен протокол: {cmbProtocolType.Text}");
                }

                Console.WriteLine($"📦 Сформированы параметры ({connectionType}): {FormatParameterArray(paramsList)}");
                return paramsList.ToArray();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка формирования параметров: {ex.Message}");
                // Rethrown after logging so the caller's catch shows the error.
                throw;
            }
        }

        private async Task UpdateBaseDeviceConnection(BaseDevice device, DeviceConnection newConnection)
        {
            // Если устройство подключено - сначала отключаем
            if (device.IsConnected)
            {
                await device.DisconnectAsync();
            }

            // Освобождаем старое подключение
            device.Dispose();

            // Ищем метод InitializeConnection через рефлексию
            var initializeMethod = typeof(BaseDevice).GetMethod("InitializeConnection",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            if (initializeMethod != null)
            {
                initializeMethod.Invoke(device, new object[] { newConnection });
            }
            else
            {
                // Альтернативный способ - пересоздаем устройство через менеджер
                await RecreateDeviceWithNewConnection();
            }
        }

        private async Task RecreateDeviceWithNewConnection()
        {
            // Полностью пересоздаем устройство через DeviceManager
            string deviceId = _device.DeviceId;
            string deviceType = _device.DeviceType;
            ConnectionType connectionType = (ConnectionType)cmbConnectionType.SelectedItem;
            object[] connectionParams = GetConnectionParametersArray();

            await _deviceManager.DisconnectDeviceAsync(deviceId);
            _deviceManager.UnregisterDevice(deviceId);

            var newDevice = await _deviceManager.CreateDeviceAsync(connectionType, deviceType, connectionParams);
            if (newDevice != null)
            {
                _device = newDevice;
                _device.StatusChanged -= Device_StatusChanged;
                _device.StatusChanged += Device_StatusChanged;
            }
        }

        private async void btnDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                btnDisconnect.Enabled = false;
                btnDisconnect.Text = "Отключение...";

                // A false result is turned into an exception so the same catch shows the message
                // and restores the buttons.
                bool success = await _deviceManager.DisconnectDeviceAsync(_device.DeviceId);

                if (!success)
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

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                SaveSettingsToDevice();
                // Reached only when saving succeeded; on an error the form stays open.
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
        /// Writes the form's values into _settings and saves the whole list. Fields are assigned in
        /// order, so if GetConnectionParameters throws, the new name and type stay on _settings in
        /// memory while nothing is written to storage.
        /// </summary>
        private void SaveSettingsToDevice()
        {
            try
            {
                _settings.DeviceName = txtDeviceName.Text;
                _settings.ConnectionType = (ConnectionType)cmbConnectionType.SelectedItem;
                _settings.ConnectionParameters = GetConnectionParameters();
                _settings.AutoConnect = chkAutoConnect.Checked;

                // Отладочный вывод
                Console.WriteLine($"💾 Сохранение настроек: {_settings.DeviceName}");
                Console.WriteLine($"🔗 Тип подключения: {_settings.ConnectionType}");
                Console.WriteLine($"⚙️ Параметры: {FormatParameters(_settings.ConnectionParameters)}");

                // Ищем существующие настройки для правильного обновления
                var existingSettings = _allSettings.FirstOrDefault(s => s.DeviceId == _settings.DeviceId);
                if (existingSettings != null)
                {
                    // Replaces by DeviceId: the old entry is removed and _settings is added at the
                    // end. A fresh _settings from the constructor joins the list on its first
                    // save. When _settings is the existing entry itself, it only moves to the end.
                    _allSettings.Remove(existingSettings);
                }
                _allSettings.Add(_settings);

                DeviceSettings.SaveSettings(_allSettings);
                Console.WriteLine($"✅ Настройки сохранены успешно");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка сохранения настроек: {ex.Message}");
                // Rethrown so Save keeps the form open and shows the error, and Connect stops
                // before touching the device.
                throw;
            }
        }

        /// <summary>
        /// Detaches from the current device instance so its status events stop reaching the closed
        /// form.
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
        /// Fills cmbDevice with paired devices from a background scan. A call for the list that is
        /// being loaded returns at once and leaves it to the running load; the list of a rebuilt
        /// panel gets its own load.
        /// </summary>
        private async Task LoadPairedBluetoothDevices(ComboBox cmbDevice)
        {
            lock (_bluetoothLoadLock)
            {
                if (_bluetoothLoadingDevice == cmbDevice)
                {
                    Console.WriteLine("⚠️ Загрузка Bluetooth уже выполняется, пропускаем");
                    // This return sits before the try, so the finally that clears the field runs
                    // only for the call that set it.
                    return;
                }
                _bluetoothLoadingDevice = cmbDevice;
            }

            try
            {
                // Блокируем UI элементы
                if (_btnRefreshBluetooth != null && !_btnRefreshBluetooth.IsDisposed)
                {
                    _btnRefreshBluetooth.Enabled = false;
                    _btnRefreshBluetooth.Text = "Загрузка...";
                }

                // Проверяем, не уничтожен ли список
                if (cmbDevice == null || cmbDevice.IsDisposed)
                {
                    Console.WriteLine("⚠️ ComboBox уничтожен, отмена загрузки Bluetooth");
                    // This return is inside the try, so the finally still clears the loading
                    // field.
                    return;
                }

                // Блокируем ComboBox
                cmbDevice.Enabled = false;
                cmbDevice.Items.Clear();
                // WaitForBluetoothDevicesLoaded treats a string item containing "Загрузка" as
                // still loading. This text and that check must stay in step.
                cmbDevice.Items.Add("Загрузка устройств...");
                cmbDevice.SelectedIndex = 0;

                // Запускаем сканирование в асинхронном потоке с обработкой ошибок
                List<BluetoothDeviceInfo> devices = null;
                try
                {
                    // GetPairedBluetoothDevices blocks with sleeps and waits up to 5 seconds, so
                    // it runs off the UI thread.
                    devices = await Task.Run(() => GetPairedBluetoothDevices());
                }
                catch (Exception taskEx)
                {
                    Console.WriteLine($"❌ Ошибка в фоновой задаче Bluetooth: {taskEx.Message}");
                    // A failed scan shows up as an empty result, that is, the "no paired devices"
                    // entry.
                    devices = new List<BluetoothDeviceInfo>();
                }

                // Возвращаемся в UI поток для обновления интерфейса
                if (this.IsDisposed || !this.IsHandleCreated)
                {
                    Console.WriteLine("⚠️ Форма закрыта, отмена обновления UI");
                    return;
                }

                // After the await the method normally resumes on the UI thread. Invoke covers the
                // case where it does not.
                if (cmbDevice.InvokeRequired)
                {
                    cmbDevice.Invoke(new Action(() => UpdateBluetoothDeviceList(cmbDevice, devices)));
                }
                else
                {
                    UpdateBluetoothDeviceList(cmbDevice, devices);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка загрузки Bluetooth: {ex.Message}");
                try
                {
                    // The error display is guarded too, and any exception from it is dropped, so
                    // the finally still runs.
                    if (!this.IsDisposed && this.IsHandleCreated && cmbDevice != null && !cmbDevice.IsDisposed)
                    {
                        if (cmbDevice.InvokeRequired)
                        {
                            cmbDevice.Invoke(new Action(() =>
                            {
                                cmbDevice.Items.Clear();
                                cmbDevice.Items.Add("Ошибка загрузки");
                                cmbDevice.SelectedIndex = 0;
                                cmbDevice.Enabled = true;
                            }));
                        }
                        else
                        {
                            cmbDevice.Items.Clear();
                            cmbDevice.Items.Add("Ошибка загрузки");
                            cmbDevice.SelectedIndex = 0;
                            cmbDevice.Enabled = true;
                        }
                    }
                }
                catch { }
            }
            finally
            {
                // Разблокируем UI
                if (_btnRefreshBluetooth != null && !_btnRefreshBluetooth.IsDisposed)
                {
                    _btnRefreshBluetooth.Text = "Обновить";
                    _btnRefreshBluetooth.Enabled = true;
                }
                lock (_bluetoothLoadLock)
                {
                    if (_bluetoothLoadingDevice == cmbDevice) _bluetoothLoadingDevice = null;
                }
            }
        }

        private void UpdateBluetoothDeviceList(ComboBox cmbDevice, List<BluetoothDeviceInfo> devices)
        {
            if (cmbDevice == null || cmbDevice.IsDisposed)
                return;

            cmbDevice.Items.Clear();

            if (devices != null && devices.Any())
            {
                foreach (var device in devices)
                {
                    cmbDevice.Items.Add(device);
                }
                cmbDevice.SelectedIndex = 0;
                Console.WriteLine($"✅ Загружено {devices.Count} Bluetooth устройств");
            }
            else
            {
                cmbDevice.Items.Add("Нет сопряженных устройств");
                cmbDevice.SelectedIndex = 0;
                Console.WriteLine("ℹ️ Сопряженные устройства не найдены");
            }
            cmbDevice.Enabled = true;
        }

        private async Task LoadPairedBluetoothDevices1(ComboBox cmbDevice)
        {
            try
            {
                cmbDevice.Enabled = false;
                cmbDevice.Items.Clear();
                cmbDevice.Items.Add("Загрузка устройств...");
                cmbDevice.SelectedIndex = 0;

                // Запускаем сканирование в асинхронном потоке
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
                cmbDevice.Items.Add($"Ошибка: {ex.Message}");
                cmbDevice.SelectedIndex = 0;
                cmbDevice.Enabled = true;

                MessageBox.Show($"Ошибка загрузки Bluetooth устройств: {ex.Message}",
                              "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private List<BluetoothDeviceInfo> GetPairedBluetoothDevices1()
        {
            var devices = new List<BluetoothDeviceInfo>();

            // Проверяем доступность Bluetooth радио перед сканированием
            if (!IsBluetoothRadioAvailable())
            {
                System.Console.WriteLine("⚠️ Bluetooth недоступен, пропускаем сканирование");
                return devices;
            }

            try
            {
                var client = new InTheHand.Net.Sockets.BluetoothClient();
                var sockectDevices = client.DiscoverDevices(255, true, true, false);

                foreach (var device in sockectDevices)
                {
                    var bluetoothDevice = new BluetoothDeviceInfo
                    {
                        Name = device.DeviceName,
                        Address = device.DeviceAddress.ToString(),
                        IsPaired = device.Authenticated,
                        IsConnected = device.Connected,
                        DeviceType = device.ClassOfDevice.Device.ToString(),
                        ConnectionType = ConnectionType.BluetoothClassic
                    };

                    bluetoothDevice.ComPort = GetBluetoothComPort(device.DeviceAddress);

                    devices.Add(bluetoothDevice);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Не удалось получить список Bluetooth устройств: {ex.Message}", ex);
            }

            return devices;
        }

        /// <summary>
        /// Получает список сопряжённых Bluetooth устройств кастомным способом
        /// </summary>
        private List<BluetoothDeviceInfo> GetPairedBluetoothDevices()
        {
            // Never returns null; any failure gives an empty or partial list. It runs on a pool
            // thread, so its sleeps do not block the UI.
            var devices = new List<BluetoothDeviceInfo>();

            // Быстрая проверка доступности Bluetooth радио перед сканированием
            if (!IsBluetoothRadioAvailable())
            {
                System.Console.WriteLine("⚠️ Bluetooth недоступен, пропускаем сканирование");
                return devices;
            }

            try
            {
                InTheHand.Net.Sockets.BluetoothClient client = null;
                try
                {
                    try
                    {
                        client = new InTheHand.Net.Sockets.BluetoothClient();
                    }
                    catch (PlatformNotSupportedException)
                    {
                        System.Console.WriteLine("⚠️ Bluetooth не поддерживается на этой платформе");
                        return devices;
                    }
                    catch (Exception clientEx)
                    {
                        System.Console.WriteLine($"⚠️ Bluetooth недоступен: {clientEx.Message}");
                        return devices;
                    }

                    // Дополнительная проверка - попытка получить информацию о радио устройстве
                    try
                    {
                        // Checked again because IsBluetoothRadioAvailable may have tried to switch
                        // the radio on.
                        var radio = InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio;
                        if (radio == null)
                        {
                            System.Console.WriteLine("⚠️ Bluetooth радио не найдено");
                            return devices;
                        }

                        System.Console.WriteLine($"Bluetooth Radio: {radio.Name}, Mode: {radio.Mode}");

                        if (radio.Mode == InTheHand.Net.Bluetooth.RadioMode.PowerOff)
                        {
                            System.Console.WriteLine("⚠️ Bluetooth выключен");
                            return devices;
                        }
                    }
                    catch (Exception radioEx)
                    {
                        System.Console.WriteLine($"⚠️ Ошибка проверки радио: {radioEx.Message}");
                        return devices;
                    }

                    InTheHand.Net.Sockets.BluetoothDeviceInfo[] bluetoothDevices = null;
                    try
                    {
                        // Используем Task с таймаутом вместо Thread.Sleep
                        var scanTask = System.Threading.Tasks.Task.Run(() =>
                        {
                            try
                            {
                                // With arguments 255, true, true, false, this asks for up to 255
                                // authenticated and remembered devices and no unknown ones, so it
                                // lists paired devices rather than running a fresh inquiry. Errors
                                // become an empty array, so Wait below does not see them.
                                return client.DiscoverDevices(255, true, true, false);
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine($"Ошибка в задаче сканирования: {ex.Message}");
                                return Array.Empty<InTheHand.Net.Sockets.BluetoothDeviceInfo>();
                            }
                        });

                        // Waits at most 5 seconds; on timeout the result is empty.
                        if (scanTask.Wait(TimeSpan.FromSeconds(5)))
                        {
                            bluetoothDevices = scanTask.Result;
                            System.Console.WriteLine($"✅ Сканирование завершено, найдено устройств: {bluetoothDevices?.Length ?? 0}");
                        }
                        else
                        {
                            System.Console.WriteLine("⏱️ Таймаут сканирования Bluetooth (превышено 5 секунд)");
                            return devices;
                        }
                    }
                    catch (AggregateException agEx)
                    {
                        // Wait wraps task failures in an AggregateException, so the inner
                        // exception is the one logged.
                        Exception innerEx = agEx.InnerException ?? agEx;
                        System.Console.WriteLine($"❌ Ошибка сканирования: {innerEx.GetType().Name}: {innerEx.Message}");
                        Thread.Sleep(1000);
                        return devices;
                    }
                    catch (Exception discoverEx)
                    {
                        System.Console.WriteLine($"❌ Ошибка сканирования: {discoverEx.GetType().Name}: {discoverEx.Message}");
                        Thread.Sleep(1000);
                        return devices;
                    }

                    if (bluetoothDevices == null || bluetoothDevices.Length == 0)
                    {
                        System.Console.WriteLine("ℹ️ Сопряженные Bluetooth устройства не найдены");
                        return devices;
                    }

                    System.Console.WriteLine($"Конвертация {bluetoothDevices.Length} устройств в кастомный формат:");
                    foreach (var device in bluetoothDevices)
                    {
                        // The try is per device, so one failing entry is skipped without losing
                        // the rest.
                        try
                        {
                            if (device == null)
                                continue;

                            var bluetoothDevice = new BluetoothDeviceInfo
                            {
                                Name = device.DeviceName ?? "Неизвестное устройство",
                                OriginalName = device.DeviceName,
                                Address = device.DeviceAddress.ToString(),
                                IsPaired = device.Authenticated,
                                IsConnected = device.Connected,
                                DeviceType = device.ClassOfDevice.Device.ToString(),
                                ConnectionType = ConnectionType.BluetoothClassic,
                                ComPort = string.Empty
                            };

                            // Получаем COM порт с обработкой ошибок
                            try
                            {
                                bluetoothDevice.ComPort = GetBluetoothComPort(device.DeviceAddress);
                            }
                            catch
                            {
                                // Игнорируем ошибки получения COM порта
                                bluetoothDevice.ComPort = string.Empty;
                            }

                            System.Console.WriteLine($"  - {bluetoothDevice.Name} ({bluetoothDevice.Address}) [COM: {bluetoothDevice.ComPort}]");
                            devices.Add(bluetoothDevice);
                        }
                        catch (Exception convEx)
                        {
                            System.Console.WriteLine($"⚠️ Ошибка обработки устройства: {convEx.Message}");
                        }
                    }
                }
                finally
                {
                    // Аккуратно закрываем клиент
                    if (client != null)
                    {
                        // Close and Dispose are guarded separately so a failure in one does not
                        // skip the other.
                        try
                        {
                            client.Close();
                        }
                        catch { }
                        try
                        {
                            ((IDisposable)client).Dispose();
                        }
                        catch { }
                    }

                    // Даем время на финализацию
                    System.Threading.Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"❌ Критическая ошибка Bluetooth: {ex.GetType().Name}: {ex.Message}");
                System.Threading.Thread.Sleep(2000);
            }

            return devices;
        }

        /// <summary>
        /// Проверяет, что Bluetooth радио доступно и готово к сканированию
        /// </summary>
        private bool IsBluetoothRadioAvailable()
        {
            // Returns true when the primary radio is on. A radio that is off is switched to
            // Connectable and checked again after one second.
            try
            {
                var radio = InTheHand.Net.Bluetooth.BluetoothRadio.PrimaryRadio;
                if (radio == null)
                {
                    System.Console.WriteLine("⚠️ BluetoothRadio.PrimaryRadio == null");
                    return false;
                }

                System.Console.WriteLine($"Bluetooth Mode: {radio.Mode}");

                if (radio.Mode == InTheHand.Net.Bluetooth.RadioMode.PowerOff)
                {
                    // Пытаемся включить Bluetooth
                    try
                    {
                        System.Console.WriteLine("🔄 Попытка включить Bluetooth...");
                        radio.Mode = InTheHand.Net.Bluetooth.RadioMode.Connectable;
                        Thread.Sleep(1000); // Даем время на включение

                        // Проверяем, что включилось
                        System.Console.WriteLine($"Новый режим: {radio.Mode}");
                        return radio.Mode != InTheHand.Net.Bluetooth.RadioMode.PowerOff;
                    }
                    catch (Exception switchEx)
                    {
                        System.Console.WriteLine($"❌ Не удалось включить Bluetooth: {switchEx.Message}");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"❌ Ошибка проверки Bluetooth: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string, never null, when no port qualifies or listing the ports fails.
        /// </summary>
        private string GetBluetoothComPort(InTheHand.Net.BluetoothAddress address)
        {
            try
            {
                // Получаем список всех COM портов и проверяем, какие из них связаны с Bluetooth
                var ports = SerialPort.GetPortNames();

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

        private bool IsBluetoothPort(string portName, InTheHand.Net.BluetoothAddress address)
        {
            try
            {
                using (var testPort = new SerialPort(portName))
                {
                    // Пытаемся открыть порт для проверки
                    testPort.Open();
                    testPort.Close();

                    // Упрощенный подход: любой открывающийся COM порт считается подходящим
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        private void UpdateNtripConnect()
        {
            var devices = _deviceManager.GetAllDevices();

            // Устройства GNSS
            var devicesToRemoveFromForward = devices.Where(device => device.DeviceType == "GNSS");

            foreach (var device in devicesToRemoveFromForward)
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
