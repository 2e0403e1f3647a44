/*
 * Keeps one process-wide registry of devices keyed by DeviceId, plus named groups that hold
 * references to the same device objects, and the connections created for them. CreateDeviceAsync
 * builds a connection through ConnectionFactory, wraps it in a device class chosen by a type
 * keyword, and passes it to RegisterDevice, which subscribes to the device's events and re-raises
 * them as manager-wide events. The lookup, connect, disconnect and command methods then address
 * devices by id, by group or all at once. The dictionaries are plain Dictionary instances; only
 * the Instance getter takes a lock.
 */
using TelteVio.Devices;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
namespace TelteVio.Devices
{
    public class DeviceManager
    {
        /// <summary>
        /// Created lazily by Instance. The constructor is private, so every caller shares this one
        /// object, including each UniversalRTK that subscribes to DeviceConnected.
        /// </summary>
        private static DeviceManager _instance;
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Primary index with one entry per DeviceId; RegisterDevice never replaces an existing
        /// entry.
        /// </summary>
        private readonly Dictionary<string, IDevice> _devices;
        /// <summary>
        /// Maps a group name to its member list. A device may sit in several groups, so removing it
        /// from _devices must also remove it from every list here, as UnregisterDevice does.
        /// </summary>
        private readonly Dictionary<string, List<IDevice>> _deviceGroups;
        /// <summary>
        /// Holds connections created by CreateDeviceAsync, keyed by ConnectionId; only
        /// ClearAllDevices disposes them.
        /// </summary>
        private readonly Dictionary<string, DeviceConnection> _connections;

        /// <summary>
        /// Raised from the StatusChanged handler attached in RegisterDevice whenever a registered
        /// device reports Connected, with the manager as sender and the device as argument.
        /// </summary>
        public event EventHandler<IDevice> DeviceConnected;
        public static DeviceManager Instance
        {
            get
            {
                // The lock is taken on every read, not just the first, so two threads racing on
                // first use still get the same instance.
                lock (_lockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new DeviceManager();
                    }
                    return _instance;
                }
            }
        }


        /// <summary>
        /// These two events relay every registered device's DataReceived and StatusChanged; the
        /// sender is the originating device, not the manager.
        /// </summary>
        public event EventHandler<DeviceDataReceivedEventArgs> AnyDeviceDataReceived;
        public event EventHandler<DeviceStatusChangedEventArgs> AnyDeviceStatusChanged;
        /// <summary>
        /// Carries a text message for failures that methods catch and turn into a null or partial
        /// result, as in CreateDeviceAsync and DiscoverBluetoothClassicDevices.
        /// </summary>
        public event EventHandler<string> DeviceManagerError;

        private DeviceManager()
        {
            _devices = new Dictionary<string, IDevice>();
            _deviceGroups = new Dictionary<string, List<IDevice>>();
            _connections = new Dictionary<string, DeviceConnection>();
        }

        /// <summary>
        /// Works once per DeviceId. A second device with an id already present is not stored, not
        /// added to the group and not subscribed, and the earlier instance is returned, so callers
        /// should use the return value. A new device joins the named group, which is created on
        /// first use.
        /// </summary>
        public IDevice RegisterDevice(IDevice device, string group = "default")
        {
            if (_devices.ContainsKey(device.DeviceId))
                return _devices[device.DeviceId];

            _devices[device.DeviceId] = device;

            if (!_deviceGroups.ContainsKey(group))
                _deviceGroups[group] = new List<IDevice>();

            _deviceGroups[group].Add(device);

            // The event arguments pass through unchanged, with the device as sender.
            device.DataReceived += (s, e) => AnyDeviceDataReceived?.Invoke(s, e);
            // Besides relaying, a transition into Connected becomes DeviceConnected; UniversalRTK
            // uses this to learn about newly connected GNSS devices.
            device.StatusChanged += (s, e) =>
            {
                AnyDeviceStatusChanged?.Invoke(s, e);
                if (e.CurrentStatus == DeviceStatus.Connected)
                {
                    DeviceConnected?.Invoke(this, device);
                }
            };

            return device;
        }

        /// <summary>
        /// This overload passes a null id, which leaves the DeviceId that the device constructor
        /// generates.
        /// </summary>
        public async Task<IDevice> CreateDeviceAsync(ConnectionType connectionType, string deviceType, params object[] connectionParams)
        {
            return await CreateDeviceAsync(null, connectionType, deviceType, connectionParams);
        }

        /// <summary>
        /// The body contains no await, so it runs synchronously inside the try. Any exception,
        /// including an unknown type keyword or a null deviceType, is reported through
        /// DeviceManagerError and returns null instead of throwing.
        /// </summary>
        public async Task<IDevice> CreateDeviceAsync(string deviceId, ConnectionType connectionType, string deviceType, params object[] connectionParams)
        {
            try
            {
                Console.WriteLine($"Создание устройства: Type={deviceType}, Connection={connectionType}, ID={deviceId ?? "auto"}");
                Console.WriteLine($"Параметры подключения: {string.Join(", ", connectionParams)}");

                // Создаем подключение
                var connection = ConnectionFactory.CreateConnection(connectionType, connectionParams);
                var connectionId = connection.ConnectionId;
                // The connection is stored before the device type is checked, so an unsupported
                // keyword still leaves it in _connections until ClearAllDevices.
                _connections[connectionId] = connection;

                // Создаем устройство
                IDevice device;
                // Keywords are matched after ToLower, and each pair builds the same class. Only
                // the total station receives connectionParams in addition to the connection.
                // Example: "GPS" becomes "gps" and builds a UniversalGnss.
                switch (deviceType.ToLower())
                {
                    case "totalstation":
                    case "ts":
                        device = new UniversalTotalStation(connection, connectionParams);
                        break;
                    case "gnss":
                    case "gps":
                        device = new UniversalGnss(connection);
                        break;
                    case "ins":
                    case "imu":
                        device = new UniversalIns(connection);
                        break;
                    case "rtk":
                        device = new UniversalRTK(connection);
                        break;
                    default:
                        throw new NotSupportedException($"Device type {deviceType} not supported");
                }

                // Устанавливаем пользовательский ID если указан
                if (!string.IsNullOrEmpty(deviceId) && device is BaseDevice baseDevice)
                {
                    // Используем рефлексию чтобы установить DeviceId (т.к. в базовом классе нет сеттера)
                    var deviceIdField = typeof(BaseDevice).GetProperty("DeviceId");
                    // If the DeviceId property has no set accessor, CanWrite is false and the
                    // requested id is ignored, so the device keeps its generated id.
                    if (deviceIdField != null && deviceIdField.CanWrite)
                    {
                        deviceIdField.SetValue(baseDevice, deviceId);
                    }
                }

                // The raw deviceType string becomes the group name, so "ts" and "TotalStation"
                // land in different groups even though they build the same class. If the id
                // already exists, the earlier device is returned.
                var registeredDevice = RegisterDevice(device, deviceType);
                Console.WriteLine($"Устройство создано: {registeredDevice.DeviceId}");
                return registeredDevice;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка создания устройства: {ex.Message}");
                OnDeviceManagerError($"Create device error: {ex.Message}");
                return null;
            }
        }

        public IDevice GetDevice(string deviceId)
        {
            // Returns null for an unknown id; a null id makes ContainsKey throw
            // ArgumentNullException.
            return _devices.ContainsKey(deviceId) ? _devices[deviceId] : null;
        }

        public List<IDevice> GetDevicesByType(string deviceType)
        {
            // DeviceType is compared without regard to case, so "rtk" finds devices that report
            // "RTK". The result is a new list.
            return _devices.Values
                .Where(d => d.DeviceType.Equals(deviceType, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        public List<IDevice> GetDevicesByGroup(string group)
        {
            // Returns a copy, so callers can iterate while groups change. An unknown group yields
            // an empty list, not null.
            return _deviceGroups.ContainsKey(group)
                ? new List<IDevice>(_deviceGroups[group])
                : new List<IDevice>();
        }

        public List<IDevice> GetAllDevices()
        {
            return new List<IDevice>(_devices.Values);
        }

        public async Task<bool> ConnectDeviceAsync(string deviceId)
        {
            var device = GetDevice(deviceId);
            // An unknown id short-circuits to false without calling the device, so false does not
            // tell a missing device from a failed connect.
            return device != null && await device.ConnectAsync();
        }

        public async Task<bool> DisconnectDeviceAsync(string deviceId)
        {
            var device = GetDevice(deviceId);
            return device != null && await device.DisconnectAsync();
        }

        public async Task ConnectAllDevicesAsync()
        {
            var tasks = new List<Task>();
            // All connects start together and are awaited as a set. Individual results are
            // discarded, and a faulted task makes the await rethrow once the rest have finished.
            foreach (var device in _devices.Values)
            {
                tasks.Add(device.ConnectAsync());
            }
            await Task.WhenAll(tasks);
        }

        public async Task DisconnectAllDevicesAsync()
        {
            var tasks = new List<Task>();
            foreach (var device in _devices.Values)
            {
                tasks.Add(device.DisconnectAsync());
            }
            await Task.WhenAll(tasks);
        }

        public async Task<bool> SendCommandToDeviceAsync(string deviceId, string command, object parameters = null)
        {
            var device = GetDevice(deviceId);
            return device != null && await device.SendCommandAsync(command, parameters);
        }

        /// <summary>
        /// Only devices whose IsConnected is true during the loop receive the command; per-device
        /// results are not collected.
        /// </summary>
        public async Task SendCommandToAllAsync(string command, object parameters = null)
        {
            var tasks = new List<Task>();
            foreach (var device in _devices.Values)
            {
                if (device.IsConnected)
                {
                    tasks.Add(device.SendCommandAsync(command, parameters));
                }
            }
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Lists the serial port names that start with "COM" or "/dev/" and makes no Bluetooth
        /// query itself. If GetPortNames throws, DeviceManagerError fires and the list comes back
        /// empty.
        /// </summary>
        public List<string> DiscoverBluetoothClassicDevices()
        {
            var devices = new List<string>();
            try
            {
                var ports = SerialPort.GetPortNames();
                foreach (var port in ports)
                {
                    if (port.StartsWith("COM") || port.StartsWith("/dev/"))
                    {
                        devices.Add(port);
                    }
                }
            }
            catch (Exception ex)
            {
                OnDeviceManagerError($"Bluetooth discovery error: {ex.Message}");
            }
            return devices;
        }

        public List<string> DiscoverSerialPorts()
        {
            // Unfiltered counterpart of DiscoverBluetoothClassicDevices.
            return new List<string>(SerialPort.GetPortNames());
        }

        /// <summary>
        /// Races the connect against Task.Delay(timeout). With the default 5000, a host that has
        /// not accepted within 5 s gives false. A connect that fails quickly finishes first but
        /// leaves Connected false, and exceptions are caught, so the result is only true or false.
        /// The client is disposed on every path, which closes a successful test connection at once.
        /// </summary>
        public async Task<bool> TestTcpConnection(string host, int port, int timeout = 5000)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var connectTask = client.ConnectAsync(host, port);
                    var timeoutTask = Task.Delay(timeout);
                    var completedTask = await Task.WhenAny(connectTask, timeoutTask);

                    if (completedTask == timeoutTask)
                        return false;

                    return client.Connected;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the group if needed and appends the listed devices. Unknown ids are skipped, and
        /// a device already in the group is not added twice, so repeated calls only ever add.
        /// </summary>
        public void CreateDeviceGroup(string groupName, params string[] deviceIds)
        {
            if (!_deviceGroups.ContainsKey(groupName))
                _deviceGroups[groupName] = new List<IDevice>();

            foreach (var deviceId in deviceIds)
            {
                var device = GetDevice(deviceId);
                if (device != null && !_deviceGroups[groupName].Contains(device))
                {
                    _deviceGroups[groupName].Add(device);
                }
            }
        }

        public async Task<bool> ConnectDeviceGroupAsync(string groupName)
        {
            // An unknown group returns false without touching any device.
            if (!_deviceGroups.ContainsKey(groupName))
                return false;

            var tasks = new List<Task<bool>>();
            foreach (var device in _deviceGroups[groupName])
            {
                tasks.Add(device.ConnectAsync());
            }

            var results = await Task.WhenAll(tasks);
            // All() over an empty result set is true, so a group with no members counts as
            // success.
            return results.All(r => r);
        }

        /// <summary>
        /// Removes the device from the index and from every group, then starts DisconnectAsync
        /// without awaiting it, so the call returns before the device has disconnected. Its
        /// connection stays in _connections.
        /// </summary>
        public void UnregisterDevice(string deviceId)
        {
            if (_devices.ContainsKey(deviceId))
            {
                var device = _devices[deviceId];
                _devices.Remove(deviceId);

                foreach (var group in _deviceGroups.Values)
                {
                    group.Remove(device);
                }

                device.DisconnectAsync();
            }
        }

        /// <summary>
        /// Disconnects are started on every device first and are not awaited. Then both registries
        /// are cleared, and only after that are the stored connections disposed and forgotten.
        /// </summary>
        public void ClearAllDevices()
        {
            foreach (var device in _devices.Values)
            {
                device.DisconnectAsync();
            }

            _devices.Clear();
            _deviceGroups.Clear();

            foreach (var connection in _connections.Values)
            {
                connection.Dispose();
            }

            _connections.Clear();
        }

        private void OnDeviceManagerError(string error)
        {
            DeviceManagerError?.Invoke(this, error);
        }

        /// <summary>
        /// Counts devices per DeviceType with exact, case-sensitive keys, unlike GetDevicesByType.
        /// Example: devices reporting "RTK", "RTK" and "GNSS" give {RTK: 2, GNSS: 1} and
        /// TotalDevices 3, with ConnectedDevices equal to the number reporting IsConnected.
        /// </summary>
        public DeviceManagerStatus GetStatus()
        {
            var deviceTypes = new Dictionary<string, int>();
            foreach (var device in _devices.Values)
            {
                string type = device.DeviceType;
                if (deviceTypes.ContainsKey(type))
                {
                    deviceTypes[type]++;
                }
                else
                {
                    deviceTypes[type] = 1;
                }
            }

            var status = new DeviceManagerStatus
            {
                TotalDevices = _devices.Count,
                ConnectedDevices = _devices.Values.Count(d => d.IsConnected),
                DeviceTypes = deviceTypes
            };

            return status;
        }
    }

    /// <summary>
    /// Snapshot returned by GetStatus. DeviceTypes is a new dictionary on each call, so changing it
    /// does not affect the manager.
    /// </summary>
    public class DeviceManagerStatus
    {
        public int TotalDevices { get; set; }
        public int ConnectedDevices { get; set; }
        public Dictionary<string, int> DeviceTypes { get; set; }
    }

}
