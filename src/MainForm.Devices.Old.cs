/*
 * Manages the form's devices: it links NTRIP correction streams to GNSS receivers, turns stored
 * device settings into constructor parameters, and keeps the device list view in step with the
 * device manager. NTRIP data reaches receivers by one of three routes: registering pairs with
 * NtripDataForwarder using each NTRIP device's own connection, subscribing directly to that
 * connection's DataReceived event, or registering connections rebuilt from the saved settings.
 * GetConnectionParametersFromSettings produces positional arrays whose order depends on the
 * connection type, and CreateDeviceFromSettings passes them unchanged to
 * _deviceManager.CreateDeviceAsync. State is shared through _deviceManager, the _deviceSettings
 * list and the deviceList control, whose rows keep the DeviceId in Tag so the double-click and
 * Delete handlers can find the device again. Status changes from any device rebuild the list on
 * the UI thread and call the total-station or GNSS disconnect routine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DotSpatial.Projections;
using System.Net.Http.Headers;
using static TelteVio.DXF_export;
using MathNet.Numerics;
using static TelteVio.LocalCoordinatesDialog;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using TelteVio.Devices;
using MaxRev.Gdal.Core.ImplementationDetails;
using MaxRev.Gdal.Core;
using System.Management;
using System.Text.Json;
using System.Speech.Synthesis;


namespace TelteVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Registers every GNSS device with every NTRIP-connected device in NtripDataForwarder,
        /// whether or not either side is currently connected. For example, 2 GNSS devices and 3
        /// NTRIP devices lead to 6 RegisterConnection calls, each using the NTRIP device's live
        /// connection object.
        /// </summary>
        public void ForceRegisterNtripToGnss()
        {
            try
            {
                Console.WriteLine("=== ПРИНУДИТЕЛЬНАЯ РЕГИСТРАЦИЯ NTRIP->GNSS ===");

                // GNSS devices are matched by their type string, while NTRIP devices are matched
                // by how they connect, so an NTRIP device can be of any type.
                var gnssDevices = _deviceManager.GetDevicesByType("GNSS");
                var ntripDevices = _deviceManager.GetAllDevices()
                    .Where(d => d.ConnectionType == ConnectionType.NTRIP)
                    .ToList();

                Console.WriteLine($"GNSS устройств: {gnssDevices.Count()}");
                Console.WriteLine($"NTRIP устройств: {ntripDevices.Count()}");

                foreach (var gnssDevice in gnssDevices)
                {
                    foreach (var ntripDevice in ntripDevices)
                    {
                        // Both sides must be BaseDevice because GetConnection is only reached
                        // through that class; any other IDevice pair is skipped without a log
                        // line.
                        if (ntripDevice is BaseDevice ntripDev && gnssDevice is BaseDevice gnssDev)
                        {
                            // This per-pair try lets a failure in one pair be logged while the
                            // loops go on to the remaining pairs.
                            try
                            {
                                // The as-cast gives null when the device's connection is not an
                                // NtripConnection, which leads to the "not found" message instead
                                // of an exception.
                                var ntripConnection = ntripDev.GetConnection() as NtripConnection;
                                if (ntripConnection != null)
                                {
                                    NtripDataForwarder.RegisterConnection(gnssDevice, ntripConnection);
                                    Console.WriteLine($"✅ Зарегистрировано: {gnssDevice.DeviceId} <-> {ntripConnection.ConnectionId}");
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
                // This outer catch only covers failures while querying the device manager, because
                // errors inside the loops are handled per pair.
                Console.WriteLine($"Ошибка принудительной регистрации: {ex.Message}");
            }
        }
        /// <summary>
        /// Forwards NTRIP data by subscribing a handler to each NTRIP device's DataReceived event,
        /// which calls ReceiveNtripData on every GNSS device, without going through
        /// NtripDataForwarder.
        /// </summary>
        private void SetupDirectNtripForwarding()
        {
            try
            {
                // The handler closes over this gnssDevices value taken at setup time, so it sends
                // only to the GNSS devices that the manager returned when this method ran.
                var gnssDevices = _deviceManager.GetDevicesByType("GNSS");
                var ntripDevices = _deviceManager.GetAllDevices()
                    .Where(d => d.ConnectionType == ConnectionType.NTRIP)
                    .ToList();

                foreach (var ntripDevice in ntripDevices)
                {
                    // Only BaseDevice instances expose GetConnection, and devices whose connection
                    // is not an NtripConnection are passed over.
                    if (ntripDevice is BaseDevice baseDevice)
                    {
                        var ntripConnection = baseDevice.GetConnection() as NtripConnection;
                        if (ntripConnection != null)
                        {
                            // Подписываемся напрямую
                            ntripConnection.DataReceived += (sender, data) =>
                            {
                                // This try sits inside the handler so that an exception thrown by
                                // a receiver is logged here and does not reach the code that
                                // raised DataReceived.
                                try
                                {
                                    Console.WriteLine($"📡 ПРЯМАЯ ПЕРЕСЫЛКА: {data.Length} байт из NTRIP");

                                    // Проверяем RTCM заголовок
                                    if (data.Length > 0 && data[0] == 0xD3)
                                    {
                                        // RTCM 3 frames begin with the 0xD3 preamble byte. This
                                        // check only writes a log line, and the loop below
                                        // forwards every payload whatever its first byte is.
                                        Console.WriteLine("🎯 RTCM данные для пересылки");
                                    }

                                    // Отправляем ВСЕМ GNSS устройствам
                                    foreach (var gnssDevice in gnssDevices)
                                    {
                                        // Every GNSS device gets the same byte array, and a device
                                        // that is not a BaseDevice is skipped.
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

                            // Each call attaches a further handler to the connection, and nothing
                            // in this code detaches one.
                            Console.WriteLine($"✅ Прямая пересылка настроена для {ntripConnection.ConnectionId}");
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
        /// Prints the GNSS and NTRIP devices with their IsConnected flags for diagnosis; it reads
        /// nothing from NtripDataForwarder and changes no state.
        /// </summary>
        private void CheckNtripForwarderRegistration()
        {
            try
            {
                // Проверяем, зарегистрированы ли устройства в NtripDataForwarder
                var gnssDevices = _deviceManager.GetDevicesByType("GNSS");
                var ntripDevices = _deviceManager.GetAllDevices()
                    .Where(d => d.ConnectionType == ConnectionType.NTRIP)
                    .ToList();

                Console.WriteLine("=== ПРОВЕРКА РЕГИСТРАЦИИ NTRIP->GNSS ===");

                // Выводим информацию о зарегистрированных устройствах
                foreach (var gnssDevice in gnssDevices)
                {
                    // The GNSS line comes from the type lookup and the NTRIP line below from the
                    // connection-type filter, which matches how the registration methods pick
                    // their devices.
                    Console.WriteLine($"GNSS: {gnssDevice.DeviceId}, подключен: {gnssDevice.IsConnected}");
                }

                foreach (var ntripDevice in ntripDevices)
                {
                    Console.WriteLine($"NTRIP: {ntripDevice.DeviceId}, подключен: {ntripDevice.IsConnected}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка проверки регистрации: {ex.Message}");
            }
        }

        /// <summary>
        /// Registers forwarding for every pair of connected GNSS and connected NTRIP devices, using
        /// NTRIP connections built from saved settings instead of the devices' own connections.
        /// </summary>
        private void AutoRegisterNtripToGnssForwarding()
        {
            try
            {
                // This method reads the DeviceManager singleton directly instead of the
                // _deviceManager field that the other methods in this file use.
                var deviceManager = TelteVio.Devices.DeviceManager.Instance;
                var allDevices = deviceManager.GetAllDevices();

                // Находим GNSS и NTRIP устройства
                var gnssDevices = allDevices.Where(d =>
                    d.DeviceType.Equals("GNSS", StringComparison.OrdinalIgnoreCase) &&
                    d.IsConnected).ToList();

                // Unlike ForceRegisterNtripToGnss, both lists keep only devices whose IsConnected
                // is true, and the GNSS type test ignores case.
                var ntripDevices = allDevices.Where(d =>
                    (d.ConnectionType == TelteVio.Devices.ConnectionType.NTRIP) &&
                    d.IsConnected).ToList();

                // If either list is empty, the method does nothing and writes no log; otherwise it
                // makes one registration per pair, so 1 GNSS and 2 NTRIP devices give 2 calls.
                if (gnssDevices.Any() && ntripDevices.Any())
                {
                    LogEvent($"Автоматическая регистрация пересылки: {gnssDevices.Count} GNSS <-> {ntripDevices.Count} NTRIP");

                    // Регистрируем пересылку для всех комбинаций
                    foreach (var gnssDevice in gnssDevices)
                    {
                        foreach (var ntripDevice in ntripDevices)
                        {
                            // A null result, because settings are missing or have no host or mount
                            // point, silently skips this pair.
                            var ntripConnection = GetNtripConnectionFromDevice(ntripDevice);
                            if (ntripConnection != null)
                            {
                                TelteVio.Devices.NtripDataForwarder.RegisterConnection(gnssDevice, ntripConnection);
                                LogEvent($"Зарегистрирована пересылка: {gnssDevice.DeviceId} <-> {ntripConnection.ConnectionId}");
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
        /// Builds a new NtripConnection from the saved settings whose DeviceId matches the device.
        /// It returns null when there is no such entry, when Host or MountPoint is empty, or when
        /// reading the parameters throws.
        /// </summary>
        private TelteVio.Devices.NtripConnection GetNtripConnectionFromDevice(TelteVio.Devices.IDevice ntripDevice)
        {
            try
            {
                // Settings are matched by exact DeviceId; if more than one entry matches, the
                // first one in list order is used.
                var settings = _deviceSettings.FirstOrDefault(s => s.DeviceId == ntripDevice.DeviceId);
                if (settings != null && settings.ConnectionParameters != null)
                {
                    // A missing key gives an empty string, but a key whose value is null gives
                    // null through ?.ToString(); the check below treats both the same.
                    var host = settings.ConnectionParameters.ContainsKey("Host") ? settings.ConnectionParameters["Host"]?.ToString() : "";
                    // Port falls back to 2101 when the key is absent or a JSON string does not
                    // parse. For example, a JsonElement string "2102" gives 2102 and "abc" gives
                    // 2101; a JSON true makes GetString throw, and the catch then returns null.
                    var port = !settings.ConnectionParameters.ContainsKey("Port") ? 2101 :
                        settings.ConnectionParameters["Port"] is System.Text.Json.JsonElement portElement ?
                            (portElement.ValueKind == JsonValueKind.Number ? portElement.GetInt32() :
                                (int.TryParse(portElement.GetString(), out int portResult) ? portResult : 2101)) :
                            Convert.ToInt32(settings.ConnectionParameters["Port"]);
                    var mountpoint = settings.ConnectionParameters.ContainsKey("MountPoint") ? settings.ConnectionParameters["MountPoint"]?.ToString() : "";
                    // Username and Password are optional here and may be empty or null when passed
                    // to the constructor.
                    var username = settings.ConnectionParameters.ContainsKey("Username") ? settings.ConnectionParameters["Username"]?.ToString() : "";
                    var password = settings.ConnectionParameters.ContainsKey("Password") ? settings.ConnectionParameters["Password"]?.ToString() : "";

                    // Host and mount point are the only values required; a connection is built
                    // even with no credentials.
                    if (!string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(mountpoint))
                    {
                        var ntripConnection = new TelteVio.Devices.NtripConnection(host, port, mountpoint, username, password);
                        return ntripConnection;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as Convert.ToInt32 failing on a port value that is not a
                // number, is only logged, and the method returns null.
                Console.WriteLine($"Ошибка создания NtripConnection: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Converts a device's saved ConnectionParameters into the positional array that the device
        /// constructor expects. The order depends on the connection type, and an empty array
        /// signals failure to CreateDeviceFromSettings.
        /// </summary>
        private object[] GetConnectionParametersFromSettings(TelteVio.Devices.DeviceSettings settings)
        {
            // Settings with no parameter dictionary yield an empty array at once, so callers treat
            // them as unusable.
            if (settings.ConnectionParameters == null)
                return new object[0];

            try
            {
                Console.WriteLine($"Получение параметров для {settings.ConnectionType}");
                // The Password value is written as *** so the parameter dump does not print it;
                // every other key and value is logged as stored.
                Console.WriteLine($"Параметры: {string.Join(", ", settings.ConnectionParameters.Select(kv => $"{kv.Key}={(kv.Key == "Password" ? "***" : kv.Value)}"))}");

                // Connection types without a case here, and cases whose required keys are missing,
                // reach the break and end with the empty array below.
                switch (settings.ConnectionType)
                {
                    case TelteVio.Devices.ConnectionType.BluetoothClassic:
                        // Bluetooth needs DeviceAddress; BaudRate and ProtocolType are optional
                        // and default to 115200 and a fixed protocol string.
                        if (settings.ConnectionParameters.ContainsKey("DeviceAddress"))
                        {
                            var address = settings.ConnectionParameters["DeviceAddress"]?.ToString();

                            // ИСПРАВЛЕНИЕ: правильное преобразование BaudRate
                            int baudRate = 115200; // значение по умолчанию
                            if (settings.ConnectionParameters.ContainsKey("BaudRate"))
                            {
                                var baudRateValue = settings.ConnectionParameters["BaudRate"];
                                // If the stored BaudRate value is null, GetType throws here, the
                                // outer catch logs the error, and the method returns an empty
                                // array.
                                Console.WriteLine($"BaudRate тип: {baudRateValue.GetType()}, значение: {baudRateValue}");

                                // Values loaded through System.Text.Json arrive as JsonElement, so
                                // both numeric and string JSON forms are accepted; any other value
                                // kind keeps the 115200 default.
                                if (baudRateValue is System.Text.Json.JsonElement jsonElement)
                                {
                                    if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.Number)
                                    {
                                        baudRate = jsonElement.GetInt32();
                                    }
                                    else if (jsonElement.ValueKind == System.Text.Json.JsonValueKind.String)
                                    {
                                        // The TryParse result is ignored. An unparsable string
                                        // leaves baudRate at 0, because TryParse writes 0 to its
                                        // out argument on failure.
                                        int.TryParse(jsonElement.GetString(), out baudRate);
                                    }
                                }
                                else
                                {
                                    // Values that are not JsonElement, such as a boxed int or a
                                    // numeric string, go through Convert.ToInt32, which throws on
                                    // text that is not a number.
                                    baudRate = Convert.ToInt32(baudRateValue);
                                }
                            }

                            var protocolType = "Leica GeoCom";
                            if (settings.ConnectionParameters.ContainsKey("ProtocolType"))
                            {
                                // A stored null ProtocolType replaces the default with null.
                                protocolType = settings.ConnectionParameters["ProtocolType"]?.ToString();
                            }
                            Console.WriteLine($"Bluetooth параметры: Address={address}, BaudRate={baudRate}");
                            // Bluetooth array order: address, baud rate, protocol type.
                            return new object[] { address, baudRate, protocolType };
                        }
                        break;

                    case TelteVio.Devices.ConnectionType.Serial:
                        // Serial needs PortName; the baud rate defaults to 9600 when BaudRate is
                        // absent or is a JSON string that does not parse.
                        if (settings.ConnectionParameters.ContainsKey("PortName"))
                        {
                            var port = settings.ConnectionParameters["PortName"]?.ToString();

                            // ИСПРАВЛЕНИЕ: правильное преобразование BaudRate
                            int baudRate = 9600; // значение по умолчанию
                            if (settings.ConnectionParameters.ContainsKey("BaudRate"))
                            {
                                var baudRateValue = settings.ConnectionParameters["BaudRate"];
                                if (baudRateValue is System.Text.Json.JsonElement jsonElement)
                                {
                                    // Example: a JSON number 19200 gives 19200 and the string
                                    // "abc" gives 9600. A JSON null or bool makes GetString throw,
                                    // and the outer catch then returns an empty array.
                                    baudRate = jsonElement.ValueKind == JsonValueKind.Number ?
                                        jsonElement.GetInt32() :
                                        (int.TryParse(jsonElement.GetString(), out int result) ? result : 9600);
                                }
                                else
                                {
                                    baudRate = Convert.ToInt32(baudRateValue);
                                }
                            }

                            var protocolType = "Leica GeoCom";
                            if (settings.ConnectionParameters.ContainsKey("ProtocolType"))
                            {
                                protocolType = settings.ConnectionParameters["ProtocolType"]?.ToString();
                            }

                            // Serial array order: port name, baud rate, protocol type, the same
                            // shape as the Bluetooth array.
                            return new object[] { port, baudRate, protocolType };
                        }
                        break;

                    case TelteVio.Devices.ConnectionType.TcpIp:
                        // TCP/IP needs both Host and Port to be present, so the 5000 default below
                        // only applies when Port is present but is a JSON string that does not
                        // parse.
                        if (settings.ConnectionParameters.ContainsKey("Host") &&
                        settings.ConnectionParameters.ContainsKey("Port"))
                        {
                            var host = settings.ConnectionParameters["Host"]?.ToString();

                            // ИСПРАВЛЕНИЕ: правильное преобразование Port
                            int port = 5000; // значение по умолчанию
                            var portValue = settings.ConnectionParameters["Port"];
                            if (portValue is System.Text.Json.JsonElement jsonElement)
                            {
                                // Example: a JSON string "10001" gives 10001, and "x" gives 5000.
                                port = jsonElement.ValueKind == JsonValueKind.Number ?
                                    jsonElement.GetInt32() :
                                    (int.TryParse(jsonElement.GetString(), out int result) ? result : 5000);
                            }
                            else
                            {
                                port = Convert.ToInt32(portValue);
                            }
                            var protocolType = "Leica GeoCom";
                            if (settings.ConnectionParameters.ContainsKey("ProtocolType"))
                            {
                                protocolType = settings.ConnectionParameters["ProtocolType"]?.ToString();
                            }
                            // TCP/IP array order: host, port, protocol type.
                            return new object[] { host, port, protocolType };
                        }
                        break;

                    case TelteVio.Devices.ConnectionType.NTRIP:
                        // NTRIP needs all five keys, though their values may still be null or
                        // empty. If any key is missing, it is logged below and the method returns
                        // an empty array.
                        if (settings.ConnectionParameters.ContainsKey("Host") &&
                            settings.ConnectionParameters.ContainsKey("Port") &&
                            settings.ConnectionParameters.ContainsKey("MountPoint") &&
                            settings.ConnectionParameters.ContainsKey("Username") &&
                            settings.ConnectionParameters.ContainsKey("Password"))
                        {
                            var ntripHost = settings.ConnectionParameters["Host"]?.ToString();

                            // ИСПРАВЛЕНИЕ: правильное преобразование Port
                            int ntripPort = 2101; // значение по умолчанию
                            var portValue = settings.ConnectionParameters["Port"];
                            if (portValue is System.Text.Json.JsonElement jsonElement)
                            {
                                // As with TCP/IP, 2101 is only used when Port is a JSON string
                                // that does not parse, because the key itself must exist.
                                ntripPort = jsonElement.ValueKind == JsonValueKind.Number ?
                                    jsonElement.GetInt32() :
                                    (int.TryParse(jsonElement.GetString(), out int result) ? result : 2101);
                            }
                            else
                            {
                                ntripPort = Convert.ToInt32(portValue);
                            }

                            var mountPoint = settings.ConnectionParameters["MountPoint"]?.ToString();
                            var username = settings.ConnectionParameters["Username"]?.ToString();
                            var password = settings.ConnectionParameters["Password"]?.ToString();

                            Console.WriteLine($"NTRIP параметры: Host={ntripHost}, Port={ntripPort}, MountPoint={mountPoint}, Username={username}");

                            // NTRIP array order: host, port, mount point, username, password.
                            // CreateDeviceFromSettings relies on the password being at index 4
                            // when it masks the log line.
                            return new object[] { ntripHost, ntripPort, mountPoint, username, password };
                        }
                        else
                        {
                            // Missing keys are reported both on the console and in the event log,
                            // along with the device name.
                            Console.WriteLine("Не все обязательные параметры NTRIP найдены");
                            LogEvent($"Не все обязательные параметры NTRIP найдены для устройства {settings.DeviceName}");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any branch end up here and produce the same empty array as a
                // missing key.
                Console.WriteLine($"Ошибка получения параметров подключения: {ex.Message}");
                LogEvent($"Ошибка получения параметров подключения для {settings.DeviceName}: {ex.Message}");
            }

            return new object[0];
        }
        /// <summary>
        /// Replaces a settings entry whose DeviceId differs from the created device's ID with a
        /// copy that carries the new ID. It has no await, so it finishes before returning, and it
        /// only changes the in-memory list without saving it.
        /// </summary>
        private async Task UpdateSettingsWithRealDeviceId(TelteVio.Devices.DeviceSettings oldSettings, TelteVio.Devices.IDevice device)
        {
            try
            {
                // Если DeviceId изменился, обновляем настройки
                if (oldSettings.DeviceId != device.DeviceId)
                {
                    // The old entry is removed before the copy is built, so if building the copy
                    // throws, for example because ConnectionParameters is null, the list keeps
                    // neither entry.
                    LogEvent($"Обновление DeviceId в настройках: {oldSettings.DeviceId} -> {device.DeviceId}");

                    // Удаляем старые настройки
                    _deviceSettings.Remove(oldSettings);

                    // Создаем новые настройки с правильным DeviceId
                    var newSettings = new TelteVio.Devices.DeviceSettings
                    {
                        DeviceId = device.DeviceId,
                        DeviceType = oldSettings.DeviceType,
                        DeviceName = oldSettings.DeviceName,
                        ConnectionType = oldSettings.ConnectionType,
                        ConnectionParameters = new Dictionary<string, object>(oldSettings.ConnectionParameters),
                        AutoConnect = oldSettings.AutoConnect,
                        LastConnected = oldSettings.LastConnected
                    };

                    // The new entry goes to the end of _deviceSettings. Its parameter dictionary
                    // is a new dictionary holding the same value objects as the old one.
                    _deviceSettings.Add(newSettings);
                    LogEvent($"✓ Настройки обновлены с реальным DeviceId: {device.DeviceId}");
                }
                else
                {
                    // When the IDs already match, the list is left untouched.
                    LogEvent($"✓ DeviceId совпадает: {device.DeviceId}");
                }
            }
            catch (Exception ex)
            {
                LogEvent($"✗ Ошибка обновления DeviceId: {ex.Message}");
            }
        }

        /// <summary>
        /// A simpler parameter builder that returns two elements for serial, Bluetooth and TCP/IP,
        /// with no protocol type, and five for NTRIP. Bluetooth here is read from PortName, not
        /// DeviceAddress.
        /// </summary>
        private object[] GetParametersFromSettings(TelteVio.Devices.DeviceSettings settings)
        {
            try
            {
                switch (settings.ConnectionType)
                {
                    case TelteVio.Devices.ConnectionType.Serial:
                    case TelteVio.Devices.ConnectionType.BluetoothClassic:
                        // Both keys must exist; a BaudRate value that does not parse makes
                        // int.Parse throw, and the catch returns an empty array.
                        if (settings.ConnectionParameters.ContainsKey("PortName") &&
                            settings.ConnectionParameters.ContainsKey("BaudRate"))
                        {
                            // ToString on a JsonElement number returns its raw text, so int.Parse
                            // accepts numbers loaded from JSON as well as strings.
                            return new object[] {
                        settings.ConnectionParameters["PortName"].ToString(),
                        int.Parse(settings.ConnectionParameters["BaudRate"].ToString())
                    };
                        }
                        break;

                    case TelteVio.Devices.ConnectionType.TcpIp:
                        if (settings.ConnectionParameters.ContainsKey("Host") &&
                            settings.ConnectionParameters.ContainsKey("Port"))
                        {
                            return new object[] {
                        settings.ConnectionParameters["Host"].ToString(),
                        int.Parse(settings.ConnectionParameters["Port"].ToString())
                    };
                        }
                        break;

                    case TelteVio.Devices.ConnectionType.NTRIP:
                        // The NTRIP case checks no keys: a missing key throws
                        // KeyNotFoundException, and a null value throws on ToString. Either way
                        // the catch returns an empty array.
                        return new object[] {
                    settings.ConnectionParameters["Host"].ToString(),
                    int.Parse(settings.ConnectionParameters["Port"].ToString()),
                    settings.ConnectionParameters["MountPoint"].ToString(),
                    settings.ConnectionParameters["Username"].ToString(),
                    settings.ConnectionParameters["Password"].ToString()
                };
                }

                // Reached for connection types without a case and for cases whose keys are
                // missing.
                return new object[0];
            }
            catch (Exception ex)
            {
                LogEvent($"Ошибка получения параметров: {ex.Message}");
                return new object[0];
            }
        }
        /// <summary>
        /// Returns the value's ToString() when the key exists and the value is not null; otherwise
        /// it returns defaultValue, which is an empty string unless given.
        /// </summary>
        private string GetParameterValueSafe(Dictionary<string, object> parameters, string key, string defaultValue = "")
        {
            if (parameters.TryGetValue(key, out object value) && value != null)
                return value.ToString();
            return defaultValue;
        }
        /// <summary>
        /// Creates and registers a device from one saved settings entry, returning true only when
        /// the manager hands back a device. Parameters come from
        /// GetConnectionParametersFromSettings and are passed in the same order.
        /// </summary>
        private async Task<bool> CreateDeviceFromSettings(TelteVio.Devices.DeviceSettings setting)
        {
            try
            {
                Console.WriteLine($"Создание устройства из настроек: {setting.DeviceName}, ID: {setting.DeviceId}");

                // Получаем параметры подключения из настроек
                var connectionParams = GetConnectionParametersFromSettings(setting);

                // An empty array is how the parameter builder reports a missing key, a missing
                // dictionary or a conversion error, so no device is created.
                if (connectionParams.Length == 0)
                {
                    Console.WriteLine($"Не удалось получить параметры подключения для {setting.DeviceName}");
                    LogEvent($"Не удалось получить параметры подключения для {setting.DeviceName}");
                    return false;
                }

                // Only for NTRIP is index 4 (the password) written as ***; for other types every
                // element is printed.
                Console.WriteLine($"Параметры подключения: {string.Join(", ", connectionParams.Select((p, i) => setting.ConnectionType == TelteVio.Devices.ConnectionType.NTRIP && i == 4 ? "***" : p))}");

                // The saved DeviceId is passed in so the new device can keep the ID that the
                // settings entry is matched by.
                var device = await _deviceManager.CreateDeviceAsync(setting.DeviceId, setting.ConnectionType, setting.DeviceType, connectionParams);

                if (device != null)
                {
                    Console.WriteLine($"Устройство успешно создано: {setting.DeviceName} (ID: {device.DeviceId})");
                    LogEvent($"Устройство создано: {setting.DeviceName}");

                    // ПРОВЕРКА: Убедимся что ID в настройках совпадает
                    if (device.DeviceId != setting.DeviceId)
                    {
                        // A differing ID is only logged, and the method still returns true;
                        // UpdateSettingsWithRealDeviceId is the code that reconciles such a
                        // mismatch.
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
        /// <summary>
        /// Opens the connection settings form for the first selected row's device and rebuilds the
        /// list only when the form returns OK.
        /// </summary>
        private void DeviceList_DoubleClick(object sender, EventArgs e)
        {
            if (deviceList.SelectedItems.Count > 0)
            {
                // Tag holds the DeviceId set by UpdateDeviceList. If the device has since been
                // unregistered, GetDevice is asked for an ID it no longer has, and nothing opens
                // when the result is null.
                string deviceId = deviceList.SelectedItems[0].Tag as string;
                var device = _deviceManager.GetDevice(deviceId);

                if (device != null)
                {
                    var settingsForm = new TelteVio.Devices.DeviceConnectionForm(device, _deviceSettings);
                    if (settingsForm.ShowDialog() == DialogResult.OK)
                    {
                        UpdateDeviceList();
                    }
                }
            }
        }

        /// <summary>
        /// Метод UpdateDeviceList, позволяющий не ждать следующего того сообщения, чтобы обновлиться и добавляет связь с настройками
        /// </summary>
        private void UpdateDeviceList()
        {
            // The whole list is cleared and rebuilt on every call, so any selection is lost.
            deviceList.Items.Clear();
            foreach (var device in _deviceManager.GetAllDevices())
            {
                var settings = _deviceSettings.FirstOrDefault(s => s.DeviceId == device.DeviceId);
                // The first column shows the saved DeviceName and falls back to DeviceType when no
                // settings entry matches the device's ID.
                var item = new ListViewItem(settings?.DeviceName ?? device.DeviceType);
                item.SubItems.Add(device.DeviceType);
                item.SubItems.Add(GetStatusText(device.Status));
                item.SubItems.Add(device.ConnectionType.ToString());
                item.SubItems.Add(device.DeviceId);
                // The remaining columns are type, status text, connection type and ID, in that
                // order; Tag repeats the ID for the click and key handlers.
                item.Tag = device.DeviceId;
                item.BackColor = GetStatusColor(device.Status);
                deviceList.Items.Add(item);
            }
        }

        /// <summary>
        /// Gives a background colour for each status; Disconnected and any other value not listed
        /// use the normal window colour.
        /// </summary>
        private Color GetStatusColor(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.Connected: return Color.LightGreen;
                case DeviceStatus.Connecting: return Color.LightYellow;
                case DeviceStatus.Error: return Color.LightCoral;
                default: return SystemColors.Window;
            }
        }
        /// <summary>
        /// Disconnected and any unlisted status all display as "Отключено".
        /// </summary>
        private string GetStatusText(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.Connected: return "Подключено";
                case DeviceStatus.Connecting: return "Подключение...";
                case DeviceStatus.Error: return "Ошибка";
                default: return "Отключено";
            }
        }
        /// <summary>
        /// Handles a status change raised by any device: it refreshes the list and, on Disconnected
        /// or Error, runs the disconnect routine that matches the device type.
        /// </summary>
        private void OnAnyDeviceStatusChanged(object sender, DeviceStatusChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Events may arrive on a device or I/O thread; Invoke runs this handler again on
                // the UI thread and blocks the calling thread until it finishes, and the return
                // stops this call from touching the controls.
                this.Invoke(new Action(() => OnAnyDeviceStatusChanged(sender, e)));
                return;
            }

            // The list is refreshed for every transition, including Connecting and Connected.
            UpdateDeviceList();

            Console.WriteLine($"📊 {e.DeviceId}: {e.PreviousStatus} -> {e.CurrentStatus}");

            // Only transitions into Disconnected or Error trigger the per-type handling below.
            if (e.CurrentStatus == DeviceStatus.Disconnected || e.CurrentStatus == DeviceStatus.Error)
            {
                try
                {
                    var device = _deviceManager.GetDevice(e.DeviceId);
                    string deviceType = "неизвестный";

                    // If the manager no longer knows the device, nothing further happens and
                    // nothing is logged.
                    if (device != null)
                    {
                        deviceType = device.DeviceType;
                        Console.WriteLine($"🗑️ Устройство {e.DeviceId} ({deviceType}) удалено из пересылки");

                        // Обработка отключения в зависимости от типа устройства
                        switch (deviceType.ToLower())
                        {
                            // Device types are compared in lower case, so "TotalStation" and "TS"
                            // both reach ts_disconnect.
                            case "totalstation":
                            case "ts":
                                Console.WriteLine($"⚡️ Тахеометр отключен: {e.DeviceId}");
                                ts_disconnect();
                                break;

                            // "GNSS" and "GPS" of any case call gnss_disconnect; the rtk, ins/imu
                            // and default cases below only log.
                            case "gnss":
                            case "gps":
                                Console.WriteLine($"🛰️ GNSS приемник отключен: {e.DeviceId}");
                                gnss_disconnect();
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
        /// Adds a device chosen in AddDeviceDialog, lets the user edit its connection in
        /// DeviceConnectionForm, and connects it only if that form returns OK.
        /// </summary>
        private async void BtnAddDevice_Click(object sender, EventArgs e)
        {
            using (var dialog = new AddDeviceDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Используем временные параметры для конструктора
                    var tempParams = new object[] { "COM3", 115200 };

                    // The device is created with the fixed serial-style values in tempParams
                    // whatever connection type was chosen; the connection form is expected to
                    // replace them.
                    var device = await _deviceManager.CreateDeviceAsync(dialog.SelectedConnectionType, dialog.SelectedDeviceType, tempParams);

                    if (device != null)
                    {
                        var settingsForm = new TelteVio.Devices.DeviceConnectionForm(device, _deviceSettings);
                        if (settingsForm.ShowDialog() == DialogResult.OK)
                        {
                            // Connection is attempted only after OK, while the list below is
                            // refreshed on OK and on cancel alike.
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

        /// <summary>
        /// Being async void, this handler lets any exception thrown by AutoConnectDevicesAsync
        /// reach the WinForms synchronisation context rather than a caller.
        /// </summary>
        private async void BtnAutoConnect_Click(object sender, EventArgs e)
        {
            await AutoConnectDevicesAsync();
        }

        /// <summary>
        /// Delete removes only the first selected device: it unregisters it from the manager, drops
        /// its settings entry, and saves the settings list.
        /// </summary>
        private void DeviceList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && deviceList.SelectedItems.Count > 0)
            {
                string deviceId = deviceList.SelectedItems[0].Tag as string;
                // The device is unregistered even when no settings entry matches its ID.
                _deviceManager.UnregisterDevice(deviceId);

                var setting = _deviceSettings.FirstOrDefault(s => s.DeviceId == deviceId);
                if (setting != null)
                {
                    _deviceSettings.Remove(setting);
                    // Saving happens only when a settings entry was actually removed.
                    TelteVio.Devices.DeviceSettings.SaveSettings(_deviceSettings);
                }

                UpdateDeviceList();
            }
        }

        /// <summary>
        /// Same flow as BtnAddDevice_Click, but the temporary parameters depend on the chosen type,
        /// and the saved settings entry gets the chosen connection type before the form opens.
        /// </summary>
        private async void button8_Click(object sender, EventArgs e)
        {
            using (var dialog = new AddDeviceDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // СОХРАНЯЕМ ВЫБРАННЫЙ ТИП ПОДКЛЮЧЕНИЯ
                    TelteVio.Devices.ConnectionType selectedConnectionType = dialog.SelectedConnectionType;
                    string selectedDeviceType = dialog.SelectedDeviceType;

                    // Временные параметры (будут переопределены в DeviceConnectionForm)
                    object[] tempParams = GetTempParameters(selectedConnectionType, selectedDeviceType);

                    // The manager assigns the DeviceId, which is then used to find the settings
                    // entry that creation is expected to have added.
                    var device = await _deviceManager.CreateDeviceAsync(selectedConnectionType, selectedDeviceType, tempParams);
                    if (device != null)
                    {
                        // ОБНОВЛЯЕМ НАСТРОЙКИ ЯВНО
                        var deviceSettings = _deviceSettings.FirstOrDefault(s => s.DeviceId == device.DeviceId);
                        // Without a matching entry the connection type is not stored, and the form
                        // opens with whatever settings list exists.
                        if (deviceSettings != null)
                        {
                            // ЯВНО устанавливаем правильный тип подключения
                            deviceSettings.ConnectionType = selectedConnectionType;
                            Console.WriteLine($"Установлен тип подключения: {selectedConnectionType} для устройства {device.DeviceId}");
                        }

                        // The form receives the shared _deviceSettings list, so changes it makes
                        // to entries are seen by the rest of MainForm.
                        var settingsForm = new TelteVio.Devices.DeviceConnectionForm(device, _deviceSettings);
                        if (settingsForm.ShowDialog() == DialogResult.OK)
                        {
                            await _deviceManager.ConnectDeviceAsync(device.DeviceId);
                        }
                        UpdateDeviceList();
                    }
                }
            }
        }
    }
}
