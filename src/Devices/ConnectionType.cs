/*
 * Enumerates device link kinds, with fixed values 0 through 5.
 */
namespace TelteVio.Devices
{
    public enum ConnectionType
    {
        Serial = 0,
        Bluetooth = 1,
        BluetoothClassic = 2,
        TcpIp = 3,
        WebSocket = 4,
        NTRIP = 5
    }
}
