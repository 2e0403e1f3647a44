/*
 * Manages the main form's device list and device lifecycle, and wires NTRIP correction streams to
 * GNSS receivers. Saved DeviceSettings entries are turned into positional parameter arrays that go
 * to _deviceManager.CreateDeviceAsync. The add and rebuild handlers create devices, let
 * DeviceConnectionForm edit the shared _deviceSettings list, and then connect. Status events
 * refresh the ListView and run per-type disconnect handling. Three routines link NTRIP and GNSS
 * devices: two register pairs with NtripDataForwarder, and one subscribes directly to
 * NtripConnection.DataReceived and pushes each block into every GNSS device.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelteVio.Devices;
using System.Collections.Concurrent;
using System.Net.Sockets;
using DotSpatial.Projections;
using System.Text.Json;

namespace TelteVio
{
    public partial class MainForm : Form
    {
    /// <summary>
    /// Registers every GNSS device with every NTRIP device's live connection, whether or not either
    /// is connected, so N GNSS and M NTRIP devices give N×M RegisterConnection calls. Only pairs
    /// where both sides are BaseDevice take part, since GetConnection is reached through that type.
    /// Each pair has its own try/catch, so one failed registration is logged and the loop goes on
    /// to the next pair.
    /// </summary>
    public void ForceRegisterNtripToGnss()
    {
        try
        {
            Console.WriteLine("=== ПРИНУДИТЕЛЬНАЯ РЕГИСТРАЦИЯ NTRIP->GNSS ===");

            // Both lists are read once, up front, so devices added while the loops run are not
            // included.
            var gnssDevices = _deviceManager.GetDevicesByType("GNSS");
            var ntripDevices = _deviceManager.GetAllDevices().Where(d => d.ConnectionType == ConnectionType.NTRIP).ToList();

            Console.WriteLine($"GNSS устройств: {gnssDevices.Count()}");
            Console.WriteLine($"NTRIP устройств: {ntripDevices.Count()}");

            // Принудительно регистрируем все NTRIP устройства
            foreach (var gnssDevice in gnssDevices)
            {
                foreach (var ntripDevice in ntripDevices)
                {
                    if (ntripDevice is BaseDevice ntripBase && gnssDevice is BaseDevice gnssBase)
                    {
                        try
                        {
                            // Получаем NTRIP соединение
                            var ntripConn = ntripBase.GetConnection() as NtripConnection;
                            if (ntripConn != null)
                            {
                                // Принудительно регистрируем
                                NtripDataForwarder.RegisterConnection(gnssDevice, ntripConn);
                                Console.WriteLine($"✅ Зарегистрировано: {gnssDevice.DeviceId} <-> {ntripConn.ConnectionId}");
                            }
                            else
                            {
                                Console.WriteLine($"❌ NTRIP соединение не найдено для {ntripDevice.DeviceId}");
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"❌ Ошибка регистрации: {ex.Message}");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Ошибка принудительной регистрации: {ex.Message}");
        }
    }

    /// <summary>
    /// Bypasses NtripDataForwarder by attaching a DataReceived handler to each NTRIP device's live
    /// NtripConnection. The handler pushes every received block straight into every GNSS
    /// BaseDevice. The GNSS sequence used inside the handler is the one obtained here, when the
    /// handler is attached.
    /// </summary>
    private void SetupDirectNtripForwarding()
    {
        try
        {
            // Получаем все GNSS устройства
            var gnssDevices = _deviceManager.GetDevicesByType("GNSS");
            var ntripDevices = _deviceManager.GetAllDevices().Where(d => d.ConnectionType == ConnectionType.NTRIP).ToList();

            foreach (var ntripDevice in ntripDevices)
            {
                if (ntripDevice is BaseDevice ntripBase)
                {
                    var ntripConn = ntripBase.GetConnection() as NtripConnection;
                    if (ntripConn != null)
                    {
                        // Подписываемся на данные NTRIP
                        ntripConn.DataReceived += (sender, data) =>
                        {
                            try
                            {
                                Console.WriteLine($"📡 ПРЯМАЯ ПЕРЕСЫЛКА: {data.Length} байт из NTRIP");

                                // Проверяем RTCM данные
                                if (data.Length > 0 && data[0] == 0xD3)
                                {
                                    Console.WriteLine("🎯 RTCM данные для пересылки");
                                }

                                // Отправляем во все GNSS устройства
                                foreach (var gnssDevice in gnssDevices)
                                {
                                    // Only BaseDevice instances expose ReceiveNtripData, so GNSS
                                    // devices of any other IDevice implementation are silently
                                    // skipped.
                                    if (gnssDevice is BaseDevice gnssBase)
                                    {
                                        gnssBase.ReceiveNtripData(data);
                                        Console.WriteLine($"✅ Данные отправлены в {gnssDevice.DeviceId}");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"❌ Ошибка прямой пересылки: {ex.Message}");
                            }
                        };

                        Console.WriteLine($"✅ Прямая пересылка настроена для {ntripConn.ConnectionId}");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Ошибка настройки прямой пересылки: {ex.Message}");
        }
    }

    /// <summary>
    /// Writes a console snapshot of each GNSS and NTRIP device with its IsConnected flag. It only
    /// reads the device lists and does not query NtripDataForwarder.
    /// </summary>
    private void CheckNtripForwarderRegistration()
    {
        try
        {
            var gnssDevices = _deviceManager.GetDevicesByType("GNSS");
            var ntripDevices = _deviceManager.GetAllDevices().Where(d => d.ConnectionType == ConnectionType.NTRIP).ToList();

            Console.WriteLine("=== ПРОВЕРКА РЕГИСТРАЦИИ NTRIP->GNSS ===");

            foreach (var gnss in gnssDevices)
            {
                Console.WriteLine($"GNSS: {gnss.DeviceId}, подключен: {gnss.IsConnected}");
            }

            foreach (var ntrip in ntripDevices)
            {
                Console.WriteLine($"NTRIP: {ntrip.DeviceId}, подключен: {ntrip.IsConnected}");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Ошибка проверки регистрации: {ex.Message}");
        }
    }

    /// <summary>
    /// Like ForceRegisterNtripToGnss, but it considers only devices whose IsConnected is true and
    /// does nothing unless at least one GNSS and one NTRIP device qualify. The GNSS type test
    /// ignores case here. The connection passed to RegisterConnection is built from saved settings
    /// by GetNtripConnectionFromDevice rather than taken from the device, and outcomes go to
    /// LogEvent instead of the console.
    /// </summary>
    private void AutoRegisterNtripToGnssForwarding()
    {
        try
        {
            // Devices are read through DeviceManager.Instance here rather than the form's
            // _deviceManager field.
            var deviceManager = DeviceManager.Instance;
            var allDevices = deviceManager.GetAllDevices();

            // Находим GNSS устройства
            var gnssDevices = allDevices.Where(d =>
                d.DeviceType.Equals("GNSS", StringComparison.OrdinalIgnoreCase) &&
                d.IsConnected).ToList();

            // Находим NTRIP устройства
            var ntripDevices = allDevices.Where(d =>
                d.ConnectionType == ConnectionType.NTRIP &&
                d.IsConnected).ToList();

            if (gnssDevices.Any() && ntripDevices.Any())
            {
                LogEvent($"Автоматическая регистрация пересылки: {gnssDevices.Count} GNSS <-> {ntripDevices.Count} NTRIP");

                foreach (var gnss in gnssDevices)
                {
                    foreach (var ntrip in ntripDevices)
                    {
                        var ntripConnection = GetNtripConnectionFromDevice(ntrip);
                        // A null connection means the NTRIP device has no usable saved
                        // Host/MountPoint, so that pair is skipped without a log entry.
                        if (ntripConnection != null)
                        {
                            NtripDataForwarder.RegisterConnection(gnss, ntripConnection);
                            LogEvent($"Зарегистрирована пересылка: {gnss.DeviceId} <-> {ntripConnection.ConnectionId}");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogEvent($"Ошибка автоматической регистрации пересылки: {ex.Message}");
        }
    }

        /// <summary>
        /// Builds a new NtripConnection from the saved settings that match the device's DeviceId;
        /// it does not return the device's own connection object. It returns null when no settings
        /// match, when the parameters are null, when Host or MountPoint is empty or missing, or
        /// when reading them throws. Username and password may be empty. A missing Port defaults to
        /// 2101.
        /// </summary>
        private NtripConnection GetNtripConnectionFromDevice(IDevice ntripDevice)
        {
            try
            {
                // Ищем настройки устройства
                var settings = _deviceSettings.FirstOrDefault(s => s.DeviceId == ntripDevice.DeviceId);
                if (settings != null && settings.ConnectionParameters != null)
                {
                    // Создаем временное NTRIP соединение для регистрации
                    var host = settings.ConnectionParameters.ContainsKey("Host") ?
                        settings.ConnectionParameters["Host"]?.ToString() : "";
                    // Port goes straight through Convert.ToInt32, without the JsonElement branch
                    // that GetConnectionParametersFromSettings uses. Any conversion exception
                    // lands in the catch below, and the method returns null.
                    var port = settings.ConnectionParameters.ContainsKey("Port") ?
                        Convert.ToInt32(settings.ConnectionParameters["Port"]) : 2101;
                    var mountPoint = settings.ConnectionParameters.ContainsKey("MountPoint") ?
                        settings.ConnectionParameters["MountPoint"]?.ToString() : "";
                    var username = settings.ConnectionParameters.ContainsKey("Username") ?
                        settings.ConnectionParameters["Username"]?.ToString() : "";
                    var password = settings.ConnectionParameters.ContainsKey("Password") ?
                        settings.ConnectionParameters["Password"]?.ToString() : "";

                    if (!string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(mountPoint))
                    {
                        return new NtripConnection(host, port, mountPoint, username, password);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка создания NtripConnection: {ex.Message}");
            }

            return null;
        }


        /// <summary>
        /// Turns a DeviceSettings entry into the positional array that CreateDeviceAsync expects
        /// for its connection type. Bluetooth and Serial give {address or port name, baud,
        /// protocol}, TcpIp gives {host, port, protocol}, and NTRIP gives {host, port, mount point,
        /// username, password}. An empty array means failure: null parameters, a missing required
        /// key, an unhandled connection type, or an exception. CreateDeviceFromSettings treats that
        /// as "cannot create".
        /// </summary>
        private object[] GetConnectionParametersFromSettings(DeviceSettings settings)
        {
            if (settings.ConnectionParameters == null)
                return new object[] { };

            try
            {
                Console.WriteLine($"Получение параметров для {settings.ConnectionType}");
                // The password value is replaced by *** in this dump; every other parameter is
                // printed as stored.
                Console.WriteLine($"Параметры: {string.Join(", ", settings.ConnectionParameters.Select(kv => $"{kv.Key}={(kv.Key == "Password" ? "***" : kv.Value)}"))}");

                switch (settings.ConnectionType)
                {
                    case ConnectionType.BluetoothClassic:
                        // If DeviceAddress is missing, the case breaks and the method falls
                        // through to the empty-array return.
                        if (settings.ConnectionParameters.ContainsKey("DeviceAddress"))
                        {
                            var address = settings.ConnectionParameters["DeviceAddress"]?.ToString();

                            // Корректное преобразование BaudRate
                            int baudRate = 115200;
                            if (settings.ConnectionParameters.ContainsKey("BaudRate"))
                            {
                                var baudRateObj = settings.ConnectionParameters["BaudRate"];
                                Console.WriteLine($"BaudRate тип: {baudRateObj.GetType()}, значение: {baudRateObj}");

                                // Settings read back with System.Text.Json hold object values as
                                // JsonElement, which Convert.ToInt32 cannot handle, so numeric and
                                // string JSON kinds are unpacked separately here.
                                if (baudRateObj is JsonElement jsonBaudRate)
                                {
                                    // Для JsonElement
                                    if (jsonBaudRate.ValueKind == JsonValueKind.Number)
                                    {
                                        baudRate = jsonBaudRate.GetInt32();
                                    }
                                    else if (jsonBaudRate.ValueKind == JsonValueKind.String)
                                    {
                                        // int.TryParse writes 0 to baudRate on failure, so a JSON
                                        // string such as "fast" gives a baud rate of 0 rather than
                                        // the 115200 default. A JSON kind that is neither number
                                        // nor string leaves 115200 in place.
                                        int.TryParse(jsonBaudRate.GetString(), out baudRate);
                                    }
                                }
                                else
                                {
                                    // Для обычных типов
                                    baudRate = Convert.ToInt32(baudRateObj);
                                }
                            }


                            // Получаем тип протокола с значением по умолчанию
                            string protocolType = "Leica GeoCom";
                            if (settings.ConnectionParameters.ContainsKey("ProtocolType"))
                            {
                                // A ProtocolType key whose value is null replaces the "Leica
                                // GeoCom" default with null rather than keeping it.
                                protocolType = settings.ConnectionParameters["ProtocolType"]?.ToString();
                            }

                            Console.WriteLine($"Bluetooth параметры: Address={address}, BaudRate={baudRate}");
                            return new object[] { address, baudRate, protocolType };
                        }
                        break;

                    case ConnectionType.Serial:
                        if (settings.ConnectionParameters.ContainsKey("PortName"))
                        {
                            var port = settings.ConnectionParameters["PortName"]?.ToString();

                            // Корректное преобразование BaudRate
                            int baudRate = 9600;
                            if (settings.ConnectionParameters.ContainsKey("BaudRate"))
                            {
                                var baudRateObj = settings.ConnectionParameters["BaudRate"];
                                if (baudRateObj is JsonElement jsonBaudRate)
                                {
                                    // Unlike the Bluetooth branch, an unparsable JSON string falls
                                    // back to 9600. A boolean or object kind makes GetString
                                    // throw, which ends in the empty-array return.
                                    baudRate = jsonBaudRate.ValueKind == JsonValueKind.Number ?
                                        jsonBaudRate.GetInt32() :
                                        int.TryParse(jsonBaudRate.GetString(), out int br) ? br : 9600;
                                }
                                else
                                {
                                    baudRate = Convert.ToInt32(baudRateObj);
                                }
                            }

                            string protocolType = "Leica GeoCom";
                            if (settings.ConnectionParameters.ContainsKey("ProtocolType"))
                            {
                                protocolType = settings.ConnectionParameters["ProtocolType"]?.ToString();
                            }

                            return new object[] { port, baudRate, protocolType };
                        }
                        break;

                    case ConnectionType.TcpIp:
                        // Both Host and Port must be present; the 5000 default is used only when
                        // Port is a JsonElement string that does not parse.
                        if (settings.ConnectionParameters.ContainsKey("Host") &&
                            settings.ConnectionParameters.ContainsKey("Port"))
                        {
                            var host = settings.ConnectionParameters["Host"]?.ToString();
                            var port = settings.ConnectionParameters["Port"];

                            int tcpPort = 5000;
                            if (port is JsonElement jsonPort)
                            {
                                tcpPort = jsonPort.ValueKind == JsonValueKind.Number ?
                                    jsonPort.GetInt32() :
                                    int.TryParse(jsonPort.GetString(), out int p) ? p : 5000;
                            }
                            else
                            {
                                tcpPort = Convert.ToInt32(port);
                            }

                            // Получаем тип протокола
                            string protocolType = "Leica GeoCom";
                            if (settings.ConnectionParameters.ContainsKey("ProtocolType"))
                            {
                                protocolType = settings.ConnectionParameters["ProtocolType"]?.ToString();
                            }

                            return new object[] { host, tcpPort, protocolType };

                        }
                        break;

                    case ConnectionType.NTRIP:
                        // All five NTRIP keys must be present, though their values may be null or
                        // empty. Only their presence is checked, and the port alone gets a
                        // fallback of 2101.
                        if (settings.ConnectionParameters.ContainsKey("Host") &&
                        settings.ConnectionParameters.ContainsKey("Port") &&
                        settings.ConnectionParameters.ContainsKey("MountPoint") &&
                        settings.ConnectionParameters.ContainsKey("Username") &&
                        settings.ConnectionParameters.ContainsKey("Password"))
                        {
                            var host = settings.ConnectionParameters["Host"]?.ToString();
                            var port = settings.ConnectionParameters["Port"];
                            int ntripPort = 2101;

                            if (port is JsonElement jsonPort)
                            {
                                ntripPort = jsonPort.ValueKind == JsonValueKind.Number ?
                                    jsonPort.GetInt32() :
                                    int.TryParse(jsonPort.GetString(), out int p) ? p : 2101;
                            }
                            else
                            {
                                ntripPort = Convert.ToInt32(port);
                            }

                            var mountPoint = settings.ConnectionParameters["MountPoint"]?.ToString();
                            var username = settings.ConnectionParameters["Username"]?.ToString();
                            var password = settings.ConnectionParameters["Password"]?.ToString();

                            // The password is left out of this log line; it is returned only as
                            // the fifth array element.
                            Console.WriteLine($"NTRIP параметры: Host={host}, Port={ntripPort}, MountPoint={mountPoint}, Username={username}");
                            return new object[] { host, ntripPort, mountPoint, username, password };
                        }
                        else
                        {
                            Console.WriteLine("Не все обязательные параметры NTRIP найдены");
                            LogEvent("Не все обязательные параметры NTRIP найдены для устройства " + settings.DeviceName);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка получения параметров подключения: {ex.Message}");
                LogEvent($"Ошибка получения параметров подключения для {settings.DeviceName}: {ex.Message}");
            }

            return new object[] { };
        }
        /// <summary>
        /// When the device manager has assigned a DeviceId that differs from the saved one,
        /// replaces the settings entry with a copy that carries the real id. The copy has its own
        /// ConnectionParameters dictionary, so later edits to either entry do not affect the
        /// other's key set. The new entry is appended at the end of _deviceSettings, and nothing is
        /// saved to disk here. The method contains no await, so it completes synchronously.
        /// </summary>
        private async Task UpdateSettingsWithRealDeviceId(DeviceSettings oldSettings, IDevice device)
        {
            try
            {
                // Если ID устройства изменился, обновляем настройки
                if (oldSettings.DeviceId != device.DeviceId)
                {
                    LogEvent($"Обновление DeviceId в настройках: {oldSettings.DeviceId} -> {device.DeviceId}");

                    // Обновляем настройки
                    _deviceSettings.Remove(oldSettings);

                    // Создаем новые настройки с правильным DeviceId
                    var newSettings = new DeviceSettings
                    {
                        DeviceId = device.DeviceId, // Используем реальный ID
                        DeviceType = oldSettings.DeviceType,
                        DeviceName = oldSettings.DeviceName,
                        ConnectionType = oldSettings.ConnectionType,
                        ConnectionParameters = new Dictionary<string, object>(oldSettings.ConnectionParameters),
                        AutoConnect = oldSettings.AutoConnect,
                        LastConnected = oldSettings.LastConnected
                    };

                    _deviceSettings.Add(newSettings);
                    LogEvent($"✓ Настройки обновлены с реальным DeviceId: {device.DeviceId}");
                }
                else
                {
                    LogEvent($"✓ DeviceId совпадает: {device.DeviceId}");
                }
            }
            catch (Exception ex)
            {
                LogEvent($"✗ Ошибка обновления DeviceId: {ex.Message}");
            }
        }



        /// <summary>
        /// Builds a two-element {name or host, int} array for Serial, BluetoothClassic and TcpIp,
        /// or the five NTRIP values, using ToString plus int.Parse. That works for both plain
        /// values and JsonElement numbers, since their ToString gives the raw text. Serial and
        /// BluetoothClassic both look up PortName and BaudRate. Any missing key, null value, null
        /// dictionary or unparsable number throws inside the try and gives an empty array.
        /// </summary>
        private object[] GetParametersFromSettings(DeviceSettings settings)
        {
            try
            {
                switch (settings.ConnectionType)
                {
                    case ConnectionType.Serial:
                    case ConnectionType.BluetoothClassic:
                        if (settings.ConnectionParameters.ContainsKey("PortName") &&
                            settings.ConnectionParameters.ContainsKey("BaudRate"))
                        {
                            return new object[]
                            {
                            settings.ConnectionParameters["PortName"].ToString(),
                            int.Parse(settings.ConnectionParameters["BaudRate"].ToString())
                            };
                        }
                        break;

                    case ConnectionType.TcpIp:
                        if (settings.ConnectionParameters.ContainsKey("Host") &&
                            settings.ConnectionParameters.ContainsKey("Port"))
                        {
                            return new object[]
                            {
                            settings.ConnectionParameters["Host"].ToString(),
                            int.Parse(settings.ConnectionParameters["Port"].ToString())
                            };
                        }
                        break;


                    // The NTRIP case indexes keys without ContainsKey checks, so a missing key
                    // raises KeyNotFoundException, which the catch below turns into an empty
                    // array.
                    case ConnectionType.NTRIP:
                        // NTRIP имеет специальные параметры
                        return new object[]
                        {
                    settings.ConnectionParameters["Host"].ToString(),
                    int.Parse(settings.ConnectionParameters["Port"].ToString()),
                    settings.ConnectionParameters["MountPoint"].ToString(),
                    settings.ConnectionParameters["Username"].ToString(),
                    settings.ConnectionParameters["Password"].ToString()
                        };
                }

                return new object[] { };
            }
            catch (Exception ex)
            {
                LogEvent($"Ошибка получения параметров: {ex.Message}");
                return new object[] { };
            }
        }
        /// <summary>
        /// Returns defaultValue both when the key is absent and when it maps to null; otherwise
        /// returns the value's ToString, so a JsonElement string comes back as its text.
        /// </summary>
        private string GetParameterValueSafe(Dictionary<string, object> parameters, string key, string defaultValue = "")
        {
            if (parameters.TryGetValue(key, out object value) && value != null)
                return value.ToString();
            return defaultValue;
        }
        /// <summary>
        /// Recreates a device from a saved settings entry. It converts the parameters with
        /// GetConnectionParametersFromSettings and passes the saved DeviceId, connection type and
        /// device type to CreateDeviceAsync. It returns true only when a device object comes back.
        /// An empty parameter array, a null device or any exception gives false after logging. A
        /// device id that differs from the saved one is reported but still counts as success.
        /// </summary>
        private async Task<bool> CreateDeviceFromSettings(DeviceSettings setting)
        {
            try
            {
                Console.WriteLine($"Создание устройства из настроек: {setting.DeviceName}, ID: {setting.DeviceId}");

                // Получаем параметры подключения из настроек устройства
                var connectionParams = GetConnectionParametersFromSettings(setting);

                if (connectionParams.Length == 0)
                {
                    Console.WriteLine($"Не удалось получить параметры подключения для {setting.DeviceName}");
                    LogEvent($"Не удалось получить параметры подключения для {setting.DeviceName}");
                    return false;
                }
                // For NTRIP, Take(4) drops the fifth element, which is the password, so it never
                // reaches the console.
                Console.WriteLine($"Параметры подключения: {string.Join(", ", setting.ConnectionType == ConnectionType.NTRIP ? connectionParams.Take(4) : connectionParams)}");

                // Создаем устройство с правильными параметрами подключения
                var device = await _deviceManager.CreateDeviceAsync(
                    setting.DeviceId,
                    setting.ConnectionType,
                    setting.DeviceType,
                    connectionParams);

                if (device != null)
                {
                    Console.WriteLine($"Устройство успешно создано: {setting.DeviceName} (ID: {device.DeviceId})");
                    LogEvent($"Устройство создано: {setting.DeviceName}");

                    // Проверяем соответствие ID
                    if (device.DeviceId != setting.DeviceId)
                    {
                        Console.WriteLine($"ВНИМАНИЕ: ID устройства не совпадает! Ожидался: {setting.DeviceId}, получен: {device.DeviceId}");
                    }

                    return true;
                }
                else
                {
                    Console.WriteLine($"Не удалось создать устройство: {setting.DeviceName}");
                    LogEvent($"Ошибка создания устройства: {setting.DeviceName}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Исключение при создании устройства {setting.DeviceName}: {ex}");
                LogEvent($"Исключение при создании устройства {setting.DeviceName}: {ex.Message}");
                return false;
            }
        }
        #region Управление устройствами

        /// <summary>
        /// Tag holds the DeviceId string set in UpdateDeviceList. It is used to look up the device
        /// and open its connection settings over the shared _deviceSettings list, and the list is
        /// refreshed only when the dialog closes with OK.
        /// </summary>
        private void DeviceList_DoubleClick(object sender, EventArgs e)
        {
            if (deviceList.SelectedItems.Count > 0)
            {
                var deviceId = deviceList.SelectedItems[0].Tag as string;
                var device = _deviceManager.GetDevice(deviceId);
                if (device != null)
                {
                    var settingsForm = new DeviceConnectionForm(device, _deviceSettings);
                    if (settingsForm.ShowDialog() == DialogResult.OK)
                    {
                        UpdateDeviceList();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole ListView from _deviceManager on every call, so selection and scroll
        /// position are not kept. Each row shows the saved DeviceName, or the device type when no
        /// settings entry matches. The columns follow in the order type, status text, connection
        /// type and id.
        /// </summary>
        private void UpdateDeviceList()
        {
            deviceList.Items.Clear();

            foreach (var device in _deviceManager.GetAllDevices())
            {
                var setting = _deviceSettings.FirstOrDefault(s => s.DeviceId == device.DeviceId);

                var item = new ListViewItem(setting?.DeviceName ?? device.DeviceType);
                item.SubItems.Add(device.DeviceType);
                item.SubItems.Add(GetStatusText(device.Status));
                item.SubItems.Add(device.ConnectionType.ToString());
                item.SubItems.Add(device.DeviceId);
                item.Tag = device.DeviceId;

                item.BackColor = GetStatusColor(device.Status);
                deviceList.Items.Add(item);
            }
        }
        /// <summary>
        /// Connected, Connecting and Error each get a tint; Disconnected and any other status fall
        /// to the default window background.
        /// </summary>
        private Color GetStatusColor(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.Connected:
                    return Color.LightGreen;
                case DeviceStatus.Connecting:
                    return Color.LightYellow;
                case DeviceStatus.Error:
                    return Color.LightCoral;
                default:
                    return SystemColors.Window;
            }
        }

        private string GetStatusText(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.Connected:
                    return "Подключено";
                case DeviceStatus.Connecting:
                    return "Подключение...";
                case DeviceStatus.Error:
                    return "Ошибка";
                default:
                    return "Отключено";
            }
        }

        /// <summary>
        /// Status events can be raised off the UI thread. Invoke re-enters this method
        /// synchronously on the form's thread before touching the ListView. After the refresh, a
        /// Disconnected or Error status is dispatched by the lower-cased device type, so only
        /// totalstation/ts and gnss/gps trigger hardware disconnect routines.
        /// </summary>
        private void OnAnyDeviceStatusChanged(object sender, DeviceStatusChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => OnAnyDeviceStatusChanged(sender, e)));
                return;
            }

            UpdateDeviceList();
            Console.WriteLine($"📊 {e.DeviceId}: {e.PreviousStatus} -> {e.CurrentStatus}");

            if (e.CurrentStatus == DeviceStatus.Disconnected || e.CurrentStatus == DeviceStatus.Error)
            {
                try
                {
                    var device = _deviceManager.GetDevice(e.DeviceId);
                    string deviceType = "неизвестный";

                    // If the device is no longer known to the manager, no type-specific handling
                    // runs and nothing further is logged.
                    if (device != null)
                    {
                        deviceType = device.DeviceType;
                        Console.WriteLine($"🗑️ Устройство {e.DeviceId} ({deviceType}) удалено из пересылки");

                        switch (deviceType.ToLower())
                        {
                            case "totalstation":
                            case "ts":
                                Console.WriteLine($"⚡️ Тахеометр отключен: {e.DeviceId}");
                                ts_disconnect(); // Вызываем метод отключения оборудования
                                break;

                            case "gnss":
                            case "gps":
                                Console.WriteLine($"🛰️ GNSS приемник отключен: {e.DeviceId}");
                                gnss_disconnect(); // Метод отключения GNSS
                                break;

                            case "rtk":
                                Console.WriteLine($"📡 RTK модем отключен: {e.DeviceId}");
                                break;

                            case "ins":
                            case "imu":
                                Console.WriteLine($"🧭 INS/IMU отключен: {e.DeviceId}");
                                break;

                            default:
                                Console.WriteLine($"❓ Устройство неизвестного типа отключено: {e.DeviceId}");
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"❌ Ошибка удаления устройства из пересылки: {ex.Message}");
                }
            }
        }
        private void OnAnyDeviceDataReceived(object sender, DeviceDataReceivedEventArgs e)
        {
        }
        /// <summary>
        /// Creates the device with fixed {"COM3", 115200} parameters whatever connection type was
        /// picked, then lets DeviceConnectionForm edit the settings. It connects by id only on OK.
        /// The device object itself is not rebuilt from the edited settings here, and the list is
        /// refreshed whether or not the dialog was confirmed.
        /// </summary>
        private async void BtnAddDevice_Click(object sender, EventArgs e)
        {
            using (var dialog = new AddDeviceDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Создаем устройство с временными параметрами
                    var tempParams = new object[] { "COM3", 115200 }; // Временные параметры
                    var device = await _deviceManager.CreateDeviceAsync(
                        dialog.SelectedConnectionType,
                        dialog.SelectedDeviceType,
                        tempParams);

                    if (device != null)
                    {
                        // Открываем форму для настройки реальных параметров
                        var settingsForm = new DeviceConnectionForm(device, _deviceSettings);
                        if (settingsForm.ShowDialog() == DialogResult.OK)
                        {
                            // Подключаем устройство с реальными параметрами
                            await _deviceManager.ConnectDeviceAsync(device.DeviceId);
                        }

                        UpdateDeviceList();
                    }
                }
            }
        }
        private void BtnRefresh_Click(object sender, EventArgs e)
        {
            UpdateDeviceList();
        }
        private async void BtnAutoConnect_Click(object sender, EventArgs e)
        {
            await AutoConnectDevicesAsync();
        }
        /// <summary>
        /// Delete removes the selected device from the manager first, then drops its settings entry
        /// and saves the list. When no settings entry matches, nothing is saved, but the device is
        /// still unregistered.
        /// </summary>
        private void DeviceList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && deviceList.SelectedItems.Count > 0)
            {
                var deviceId = deviceList.SelectedItems[0].Tag as string;
                _deviceManager.UnregisterDevice(deviceId);

                // Удаляем из настроек
                var setting = _deviceSettings.FirstOrDefault(s => s.DeviceId == deviceId);
                if (setting != null)
                {
                    _deviceSettings.Remove(setting);
                    DeviceSettings.SaveSettings(_deviceSettings);
                }

                UpdateDeviceList();
            }
        }
        #endregion


















        #region ModernUI Control
        #region Обработка датчиков
       
        /// <summary>
        /// Adds a device in two stages. First it creates one with placeholder parameters from
        /// GetTempParameters for the chosen connection and device type. Then, after the settings
        /// dialog, it rebuilds the device from what was saved. The saved entry's ConnectionType is
        /// forced to the selected type before the dialog opens, so the dialog and the later rebuild
        /// both see it.
        /// </summary>
        private async void button8_Click(object sender, EventArgs e)
        {
            using (var dialog = new AddDeviceDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var selectedConnectionType = dialog.SelectedConnectionType;
                    var selectedDeviceType = dialog.SelectedDeviceType;

                    // Создаем устройство с правильными временными параметрами
                    var tempParams = GetTempParameters(selectedConnectionType, selectedDeviceType);
                    var device = await _deviceManager.CreateDeviceAsync(
                        selectedConnectionType,
                        selectedDeviceType,
                        tempParams);

                    if (device != null)
                    {
                        // ВАЖНО: Устанавливаем правильный ConnectionType в настройках
                        var deviceSettings = _deviceSettings.FirstOrDefault(s => s.DeviceId == device.DeviceId);
                        // No settings entry may exist yet for a freshly created device; in that
                        // case the type is left to whatever DeviceConnectionForm writes.
                        if (deviceSettings != null)
                        {
                            deviceSettings.ConnectionType = selectedConnectionType;
                            Console.WriteLine($"Установлен тип подключения: {selectedConnectionType} для устройства {device.DeviceId}");
                        }

                        // Открываем форму для настройки реальных параметров
                        var settingsForm = new DeviceConnectionForm(device, _deviceSettings);
                        if (settingsForm.ShowDialog() == DialogResult.OK)
                        {
                            // Save closes with OK but leaves the device built from the placeholder
                            // parameters: it is rebuilt under its id from the saved settings.
                            _deviceManager.UnregisterDevice(device.DeviceId);
                            // First requires a settings entry with this DeviceId and throws if
                            // there is none. The boolean result of CreateDeviceFromSettings is not
                            // checked, so ConnectDeviceAsync runs even if the rebuild failed.
                            await CreateDeviceFromSettings(_deviceSettings.First(s => s.DeviceId == device.DeviceId));
                            // Подключаем устройство с реальными параметрами
                            await _deviceManager.ConnectDeviceAsync(device.DeviceId);
                        }

                        // Runs whether the dialog was confirmed or cancelled, so a cancelled add
                        // still shows the placeholder device in the list.
                        UpdateDeviceList();
                    }
                }
            }
        }
        #endregion
        #endregion  
    }
}
