/*
 * Lists device connection states, with fixed values 0 through 3.
 */
namespace TelteVio.Devices
{
    public enum DeviceStatus
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Error = 3
    }
}
