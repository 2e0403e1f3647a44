/*
 * Defines the payloads of the device events that DeviceManager relays, and a descriptor for a
 * discovered Bluetooth device whose identity is its name and address pair.
 */
using System;
using System.Windows.Forms;

namespace TelteVio.Devices
{
    public class DeviceStatusChangedEventArgs : EventArgs
    {
        public string DeviceId { get; set; }
        public DeviceStatus PreviousStatus { get; set; }
        public DeviceStatus CurrentStatus { get; set; }
        public string Message { get; set; }
    }

    public class DeviceDataReceivedEventArgs : EventArgs
    {
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string Data { get; set; }
        public byte[] RawData { get; set; }
        public DateTime Timestamp { get; set; }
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

        /// <summary>
        /// Returns Name, so list controls show the name.
        /// </summary>
        public override string ToString() => Name;

        /// <summary>
        /// Equality uses only Name and Address, so two descriptors that differ in pairing,
        /// connection state or port still count as the same device. GetHashCode hashes the same
        /// pair, which keeps dictionaries and Distinct consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            var info = obj as BluetoothDeviceInfo;
            return info != null &&
                   Name == info.Name &&
                   Address == info.Address;
        }

        public override int GetHashCode()
        {
            return (Name, Address).GetHashCode();
        }
    }
}
