using System;
using System.Linq;
using System.Threading.Tasks;
using TelteVio.Devices;

namespace TelteVio
{
    /// <summary>
    /// Связь с ГНСС-приемником и NTRIP-кастером для главной формы. The links themselves belong to
    /// the Devices layer: the receiver is the first "GNSS" device of DeviceManager (UniversalGnss
    /// on its serial, Bluetooth or TCP connection) and the caster the first "RTK" device on an
    /// NTRIP connection (UniversalRTK). This class only reads their state and saved settings
    /// (device_settings.json) and connects or disconnects them through DeviceManager.
    /// </summary>
    public class Serial_GNSS : IDisposable
    {
        private readonly DeviceManager _deviceManager = DeviceManager.Instance;
        // The GNSS path (NmeaDataProcessor) reads MainForm.ProjString, which the caller sets too.
        private string _projString;

        private IDevice GnssDevice => _deviceManager.GetDevicesByType("GNSS").FirstOrDefault();

        private IDevice NtripDevice => _deviceManager.GetDevicesByType("RTK")
            .FirstOrDefault(d => d.ConnectionType == ConnectionType.NTRIP);

        public bool IsSerialPortConnected => GnssDevice?.IsConnected ?? false;

        public bool IsNtripConnected => NtripDevice?.IsConnected ?? false;

        /// <summary>
        /// Saved settings of the receiver, or null when there is no receiver or it was never saved.
        /// </summary>
        public DeviceSettings SerialPortSettings => FindSettings(GnssDevice);

        /// <summary>
        /// Saved settings of the NTRIP device, or null when there is none or it was never saved.
        /// </summary>
        public DeviceSettings NtripSettings => FindSettings(NtripDevice);

        /// <summary>
        /// Starts connecting the device these settings belong to and returns at once.
        /// </summary>
        public void ConnectSerialPort(DeviceSettings settings)
        {
            if (settings == null)
                return;

            _ = _deviceManager.ConnectDeviceAsync(settings.DeviceId);
        }

        public async Task ConnectNtrip(DeviceSettings settings)
        {
            if (settings == null)
                return;

            await _deviceManager.ConnectDeviceAsync(settings.DeviceId);
        }

        public void SetProjString(string projString)
        {
            _projString = projString;
        }

        /// <summary>
        /// Starts disconnecting the receiver and the NTRIP device and returns at once.
        /// </summary>
        public void Dispose()
        {
            foreach (var device in new[] { GnssDevice, NtripDevice })
            {
                if (device != null && device.IsConnected)
                {
                    _ = _deviceManager.DisconnectDeviceAsync(device.DeviceId);
                }
            }
        }

        private static DeviceSettings FindSettings(IDevice device)
        {
            if (device == null)
                return null;

            return DeviceSettings.LoadSettings().FirstOrDefault(s => s.DeviceId == device.DeviceId);
        }
    }
}
