/*
 * Opens a Bluetooth serial-port (SPP) link to one device address, writes bytes or UTF-8 text to
 * it, and reads incoming bytes in a background loop that reports each chunk through the base class
 * events. ConnectAsync connects, takes the client's stream and starts StartReadingAsync without
 * awaiting it, passing the current cancellation token. DisconnectAsync cancels that token and
 * closes the stream and client, so the loop stops. The next ConnectAsync then sees the cancelled
 * source and builds a new source and client. SendAsync and the read loop share _stream.
 */
using System;
using System.Threading.Tasks;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;
using InTheHand.Net;
using System.IO;

namespace TelteVio.Devices
{
    /// <summary>
    /// Bluetooth Classic SPP подключение
    /// </summary>
    public class BluetoothClassicConnection : DeviceConnection
    {
        /// <summary>
        /// Recreated by ConnectAsync when a previous DisconnectAsync has closed it.
        /// </summary>
        private BluetoothClient _bluetoothClient;
        private Stream _stream;
        private readonly string _deviceAddress;
        private readonly int _baudRate;
        /// <summary>
        /// Created in the constructor and cancelled by DisconnectAsync; ConnectAsync replaces a
        /// cancelled source so a reconnect starts a working read loop.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Reused by every ReadAsync in the loop, so each chunk is copied out before the next read
        /// overwrites it.
        /// </summary>
        private readonly byte[] _readBuffer;

        public BluetoothClassicConnection(string deviceAddress, int baudRate = 9600)
        {
            ConnectionId = "BT_" + deviceAddress;
            ConnectionType = ConnectionType.BluetoothClassic;
            _deviceAddress = deviceAddress;
            _baudRate = baudRate;
            Endpoint = deviceAddress;
            _bluetoothClient = new BluetoothClient();
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            _readBuffer = new byte[4096];
        }

        public override async Task<bool> ConnectAsync()
        {
            // Connect blocks until the link is made or fails, so the whole connect runs on a
            // thread-pool thread.
            return await Task.Run(() =>
            {
                try
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource.Dispose();
                        _cancellationTokenSource = new System.Threading.CancellationTokenSource();
                        _bluetoothClient = new BluetoothClient();
                    }

                    var address = BluetoothAddress.Parse(_deviceAddress);
                    // The endpoint names the serial-port service rather than a fixed channel.
                    var endpoint = new BluetoothEndPoint(address, BluetoothService.SerialPort);

                    _bluetoothClient.Connect(endpoint);
                    _stream = _bluetoothClient.GetStream();

                    // Запускаем асинхронное чтение
                    _ = StartReadingAsync(_cancellationTokenSource.Token);

                    OnConnectionStateChanged(true);
                    return true;
                }
                catch (Exception ex)
                {
                    // Failures are reported as an error event plus a false result, not as an
                    // exception to the caller.
                    OnErrorOccurred($"Bluetooth connection error: {ex.Message}");
                    return false;
                }
            });
        }

        public override async Task<bool> DisconnectAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Cancelling before closing the stream means the read loop treats the
                    // resulting read error as shutdown and stays silent.
                    _cancellationTokenSource.Cancel();

                    _stream?.Close();
                    _bluetoothClient?.Close();

                    OnConnectionStateChanged(false);
                    return true;
                }
                catch (Exception ex)
                {
                    OnErrorOccurred($"Bluetooth disconnect error: {ex.Message}");
                    return false;
                }
            });
        }

        public override async Task<int> SendAsync(byte[] data)
        {
            // Returns 0 when there is no link.
            if (!IsConnected || _stream == null)
                return 0;

            try
            {
                await _stream.WriteAsync(data, 0, data.Length);
                // A write either completes fully or throws, so the full length is returned on
                // success and 0 on failure.
                return data.Length;
            }
            catch (Exception ex)
            {
                OnErrorOccurred($"Bluetooth send error: {ex.Message}");
                return 0;
            }
        }

        public override async Task<int> SendAsync(string data)
        {
            // The result is a byte count, not a character count: "é" is sent as 2 bytes.
            var bytes = System.Text.Encoding.UTF8.GetBytes(data);
            return await SendAsync(bytes);
        }

        private async Task StartReadingAsync(System.Threading.CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested && _stream != null)
            {
                try
                {
                    // Passing the token lets cancellation end a pending read with
                    // OperationCanceledException instead of waiting for data.
                    int bytesRead = await _stream.ReadAsync(_readBuffer, 0, _readBuffer.Length, cancellationToken);
                    // A read of 0 bytes means the remote side closed the stream, so the link is
                    // reported as down and the loop ends.
                    if (bytesRead > 0)
                    {
                        var receivedData = new byte[bytesRead];
                        Array.Copy(_readBuffer, receivedData, bytesRead);
                        OnDataReceived(receivedData);
                    }
                    else
                    {
                        OnConnectionStateChanged(false);
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation comes from DisconnectAsync or Dispose, and DisconnectAsync
                    // reports the state change itself, so nothing is raised here.
                    break;
                }
                catch (Exception ex)
                {
                    // An error after cancellation comes from the stream being closed during
                    // shutdown, so it is not reported. Any other read error ends the link.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        OnErrorOccurred($"Bluetooth read error: {ex.Message}");
                        OnConnectionStateChanged(false);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The order is cancel, then close the stream and client, then dispose the token source, so
        /// the read loop sees cancellation before its stream fails.
        /// </summary>
        public override void Dispose()
        {
            _cancellationTokenSource?.Cancel();
            _stream?.Dispose();
            _bluetoothClient?.Dispose();
            _cancellationTokenSource?.Dispose();
        }
    }
}
