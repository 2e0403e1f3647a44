// Stands in for InTheHand.Net (32feet.NET 3.x, Bluetooth on Windows). This machine has no Bluetooth
// radio: PrimaryRadio is null, discovery finds nothing and Connect throws SocketException.
using System;
using System.Globalization;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly ulong _address;

        private BluetoothAddress(ulong address)
        {
            _address = address;
        }

        /// <summary>Reads 12 hex digits, with or without ':' or '-' between the bytes.</summary>
        public static BluetoothAddress Parse(string bluetoothString)
        {
            if (bluetoothString == null)
                throw new ArgumentNullException(nameof(bluetoothString));
            string hex = bluetoothString.Replace(":", "").Replace("-", "");
            if (hex.Length != 12 || !ulong.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ulong value))
                throw new FormatException("bluetoothString is not a valid Bluetooth address.");
            return new BluetoothAddress(value);
        }

        public override string ToString()
        {
            return _address.ToString("X12", CultureInfo.InvariantCulture);
        }
    }

    public class BluetoothEndPoint
    {
        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
            Service = service;
        }

        public BluetoothAddress Address { get; }

        public Guid Service { get; }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public enum RadioMode
    {
        Connectable,
        Discoverable,
        PowerOff,
    }

    public sealed class BluetoothRadio
    {
        private BluetoothRadio()
        {
        }

        public static BluetoothRadio PrimaryRadio => null;

        public string Name { get; }

        public RadioMode Mode { get; set; }
    }

    public enum DeviceClass
    {
        Miscellaneous = 0,
    }

    public sealed class ClassOfDevice
    {
        public DeviceClass Device { get; }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public string DeviceName { get; }

        public BluetoothAddress DeviceAddress { get; }

        public bool Authenticated { get; }

        public bool Connected { get; }

        public ClassOfDevice ClassOfDevice { get; }
    }

    public class BluetoothClient : IDisposable
    {
        public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown)
        {
            // All four arguments are ignored; in the library they cap how many devices come back
            // and choose which kinds are returned.
            return new BluetoothDeviceInfo[0];
        }

        public void Connect(BluetoothEndPoint remoteEP)
        {
            throw new SocketException((int)SocketError.NetworkDown);
        }

        public NetworkStream GetStream()
        {
            throw new InvalidOperationException("The socket is not connected.");
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
