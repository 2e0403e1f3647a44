/*
 * Describes an identified device that connects, disconnects and takes commands asynchronously,
 * each returning a success bool. It raises events for incoming data and for status changes.
 */
using System;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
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
}
