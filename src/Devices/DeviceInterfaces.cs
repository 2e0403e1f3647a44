/*
 * Defines the device model shared by the device classes: the connection kinds, a four-state
 * status, the IDevice contract with async connect, disconnect and command calls plus data and
 * status events, and the payloads those events carry. DeviceSettings saves a list of per-device
 * settings as indented camelCase JSON in a TelteVio folder under the user's application data
 * folder. It reads the list back and returns an empty list when the file is missing or cannot be
 * read. BluetoothDeviceInfo describes a discovered device and compares by name and address.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    public enum ConnectionType
    {
        Serial,
        Bluetooth,
        BluetoothClassic,
        TcpIp,
        WebSocket,
        NTRIP
    }

    public enum DeviceStatus
    {
        Disconnected,
        Connecting,
        Connected,
        Error
    }

    public interface IDevice
    {
        string DeviceId { get; }
        string DeviceType { get; }
        DeviceStatus Status { get; }
        bool IsConnected { get; }
        ConnectionType ConnectionType { get; }

        Task<bool> ConnectAsync();
        Task<bool> DisconnectAsync();
        Task<bool> SendCommandAsync(string command, object parameters = null);

        event EventHandler<DeviceDataReceivedEventArgs> DataReceived;
        event EventHandler<DeviceStatusChangedEventArgs> StatusChanged;
    }

    public class DeviceSettings
    {
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public ConnectionType ConnectionType { get; set; }
        /// <summary>
        /// The constructor sets this to an empty dictionary. Because no type names are written
        /// (TypeNameHandling.None), values reload in Json.NET's default forms; for example, an int
        /// saved as 5 comes back as a long.
        /// </summary>
        public Dictionary<string, object> ConnectionParameters { get; set; }
        public bool AutoConnect { get; set; }
        /// <summary>
        /// Holds DateTime.MinValue until it is set.
        /// </summary>
        public DateTime LastConnected { get; set; }

        public DeviceSettings()
        {
            ConnectionParameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Overwrites the file with the whole list. Any I/O or serialization error is shown in a
        /// message box and not rethrown, so callers cannot tell whether the save worked.
        /// </summary>
        public static void SaveSettings(List<DeviceSettings> settings)
        {
            try
            {
                var settingsPath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "TelteVio"
                );

                // CreateDirectory returns without error if the folder already exists, so the first
                // save creates it and later saves reuse it.
                System.IO.Directory.CreateDirectory(settingsPath);

                var filePath = System.IO.Path.Combine(settingsPath, "device_settings.json");
                // Names are written in camelCase and reference loops are skipped instead of
                // throwing. The loader uses default settings, and Json.NET still matches the
                // camelCase names because it matches property names without regard to case by
                // default.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(settings, new Newtonsoft.Json.JsonSerializerSettings
                {
                    Formatting = Newtonsoft.Json.Formatting.Indented,
                    ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                    },
                    TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
                    ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
                });

                System.IO.File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Ошибка: {ex.Message}");
            }
        }

        public static List<DeviceSettings> LoadSettings()
        {
            try
            {
                var filePath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "TelteVio",
                    "device_settings.json"
                );

                // A missing file is not treated as an error; control falls through to the empty
                // list at the end.
                if (System.IO.File.Exists(filePath))
                {
                    var json = System.IO.File.ReadAllText(filePath);
                    // A file holding just null deserializes to null, and the ?? turns that into an
                    // empty list. For example, saving a null list writes "null", and loading that
                    // file gives an empty list.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<DeviceSettings>>(json)
                           ?? new List<DeviceSettings>();
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON or read errors are shown to the user, and then the method returns
                // an empty list, the same result as when no file exists.
                System.Windows.Forms.MessageBox.Show($"Ошибка загрузки: {ex.Message}");
            }

            return new List<DeviceSettings>();
        }
    }

    public class DeviceDataReceivedEventArgs : EventArgs
    {
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string Data { get; set; }
        public byte[] RawData { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class DeviceStatusChangedEventArgs : EventArgs
    {
        public string DeviceId { get; set; }
        public DeviceStatus PreviousStatus { get; set; }
        public DeviceStatus CurrentStatus { get; set; }
        public string Message { get; set; }
    }

    public class BluetoothDeviceInfo
    {
        public string Name { get; set; }
        public string OriginalName { get; set; }
        public string Address { get; set; }
        public string DeviceType { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public bool IsPaired { get; set; }
        public bool IsConnected { get; set; }
        public string ComPort { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Equality uses only Name and Address, so two entries for one device that differ in
        /// pairing, connection state or COM port compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BluetoothDeviceInfo other)
                return Name == other.Name && Address == other.Address;
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same Name and Address pair that Equals compares, so equal entries land in
            // the same bucket; null strings in the tuple still hash.
            return (Name, Address).GetHashCode();
        }
    }
}
