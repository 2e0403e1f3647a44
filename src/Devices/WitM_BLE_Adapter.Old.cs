/*
 * Adapts a WitM_BLE object to the BaseDevice model as an INS device. Connecting runs the BLE
 * object's StartScan on a worker task and reports Connected once it returns. Disconnecting runs
 * StopScan and reports Disconnected. A failure in either is reported as an Error status with a
 * false result. Command sends return false unless the device is connected and has a BLE object.
 */
using System;
using System.Text;
using System.Threading.Tasks;


namespace TelteVio.Devices
{
    public class WitM_BLE_Adapter : BaseDevice
    {
        private WitM_BLE _bleDevice;
        private StringBuilder _dataBuffer;

        public WitM_BLE_Adapter(WitM_BLE bleDevice)
        {
            // The id is BLE_INS_ followed by 8 GUID characters, while DeviceType is INS, so
            // lookups by type group it with UniversalIns devices.
            DeviceId = "BLE_INS_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "INS";
            _bleDevice = bleDevice;
            _dataBuffer = new StringBuilder();

            InitializeBleEvents();
        }

        private void InitializeBleEvents()
        {
        }

        public override async Task<bool> ConnectAsync()
        {
            if (_bleDevice == null) return false;

            // Status moves to Connecting before the scan starts, so listeners see Connecting
            // followed by Connected or Error.
            OnStatusChanged(DeviceStatus.Connecting);

            try
            {
                // Task.Run keeps StartScan off the caller's thread. An exception from it surfaces
                // at the await and is handled by the catch.
                await Task.Run(() => _bleDevice.StartScan());
                OnStatusChanged(DeviceStatus.Connected);
                return true;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, $"BLE connection error: {ex.Message}");
                return false;
            }
        }

        public override async Task<bool> DisconnectAsync()
        {
            // With no BLE object, the method returns false and leaves the status unchanged.
            if (_bleDevice == null) return false;

            try
            {
                await Task.Run(() => _bleDevice.StopScan());
                OnStatusChanged(DeviceStatus.Disconnected);
                return true;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, $"BLE disconnect error: {ex.Message}");
                return false;
            }
        }

        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            if (!IsConnected || _bleDevice == null) return false;

            try
            {
                return await Task.FromResult(true);
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, $"BLE command error: {ex.Message}");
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
                OnStatusChanged(DeviceStatus.Error, $"BLE command error: {ex.Message}");
                return false;
            }
        }

        private void OnBleDataReceived(object sender, string data)
        {
            // Passes the BLE text straight to the base data event.
            OnDataReceived(data);
        }

        private void OnBleStatusChanged(object sender, bool connected)
        {
            // A true flag maps to Connected and false maps to Disconnected.
            OnStatusChanged(connected ? DeviceStatus.Connected : DeviceStatus.Disconnected);
        }

        public override void Dispose()
        {
            // Disposes the wrapped BLE object if there is one.
            _bleDevice?.Dispose();
        }
    }
}
