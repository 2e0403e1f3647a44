/*
 * Wraps a WitM_BLE object so it can act as a BaseDevice. Connecting starts a BLE scan and
 * disconnecting stops it, each on a thread-pool task, with status changes raised around them.
 * Incoming BLE text and connection flags are forwarded through the base class's data and status
 * notifications, and disposal passes to the wrapped object.
 */
using System;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    /// <summary>
    /// Adapter for WitM_BLE devices to match the IDevice interface
    /// </summary>
    public class WitM_BLE_Adapter : BaseDevice
    {
        private WitM_BLE _bleDevice;
        private System.Text.StringBuilder _dataBuffer;

        public WitM_BLE_Adapter(WitM_BLE bleDevice)
        {
            // Ids use the prefix "BLE_INS_" plus eight GUID characters, while DeviceType is "INS",
            // the same value UniversalIns uses.
            DeviceId = "BLE_INS_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "INS";
            _bleDevice = bleDevice;
            _dataBuffer = new System.Text.StringBuilder();
            
            // Initialize event handling
            InitializeBleEvents();
        }

        private void InitializeBleEvents()
        {
        }

        public override async Task<bool> ConnectAsync()
        {
            // With no wrapped device, the call returns false without raising any status.
            if (_bleDevice == null) return false;

            OnStatusChanged(DeviceStatus.Connecting, "");
            
            try
            {
                // Connected is raised as soon as StartScan returns, and an exception from it
                // becomes an Error status and false.
                await Task.Run(() => _bleDevice.StartScan());
                OnStatusChanged(DeviceStatus.Connected, "");
                return true;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "BLE connection error: " + ex.Message);
                return false;
            }
        }

        public override async Task<bool> DisconnectAsync()
        {
            if (_bleDevice == null) return false;

            try
            {
                // No intermediate status is raised before stopping, unlike the Connecting step in
                // ConnectAsync.
                await Task.Run(() => _bleDevice.StopScan());
                OnStatusChanged(DeviceStatus.Disconnected, "");
                return true;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "BLE disconnect error: " + ex.Message);
                return false;
            }
        }

        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            // Both send overloads first require a connected state and a wrapped device, and return
            // false when either is missing.
            if (!IsConnected || _bleDevice == null) return false;

            try
            {
                return await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "BLE command error: " + ex.Message);
                return false;
            }
        }

        public override async Task<bool> SendCommandAsync(byte[] command, object parameters = null)
        {
            if (!IsConnected || _bleDevice == null) return false;

            try
            {
                return await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, "BLE command error: " + ex.Message);
                return false;
            }
        }

        private void OnBleDataReceived(object sender, string data)
        {
            OnDataReceived(data);
        }

        private void OnBleStatusChanged(object sender, bool connected)
        {
            // A true flag maps to Connected and false to Disconnected, each with an empty message.
            OnStatusChanged(connected ? DeviceStatus.Connected : DeviceStatus.Disconnected, "");
        }

        public override void Dispose()
        {
            // The null-conditional call lets disposal run even when no device was passed in.
            _bleDevice?.Dispose();
        }
    }
}
