/*
 * Placeholder IDevice that always reports Disconnected over Serial. Its connect, disconnect and
 * send calls all complete at once with false, and it never raises its events.
 */
using System;
using System.Threading.Tasks;
using TelteVio.Devices;

namespace TelteVio.Devices
{
    // Временный класс-заглушка
    public class TempDevice : IDevice
    {
        /// <summary>
        /// Only the identifiers can be set; everything else is fixed.
        /// </summary>
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public DeviceStatus Status => DeviceStatus.Disconnected;
        public bool IsConnected => false;
        public ConnectionType ConnectionType => ConnectionType.Serial;
        
        public event EventHandler<DeviceDataReceivedEventArgs> DataReceived;
        public event EventHandler<DeviceStatusChangedEventArgs> StatusChanged;
        
        public Task<bool> ConnectAsync() => Task.FromResult(false);
        public Task<bool> DisconnectAsync() => Task.FromResult(false);
        public Task<bool> SendCommandAsync(string command, object parameters = null) => Task.FromResult(false);
    }
}
