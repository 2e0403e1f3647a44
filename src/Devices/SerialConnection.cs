/*
 * Wraps a System.IO.Ports serial port as a DeviceConnection. ConnectAsync opens a port with the
 * stored settings and 5-second timeouts. It then takes input two ways: the port's DataReceived
 * event, and a polling loop that checks BytesToRead and otherwise waits 10 ms. Both paths read
 * under _readLock, and reading consumes the queued bytes, so any given byte reaches OnDataReceived
 * through only one of them. SendAsync writes through the port's BaseStream. DisconnectAsync and
 * Dispose cancel the shared token, unhook the event, and close and dispose the port.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    /// <summary>
    /// Serial порт подключение для получения RTK корректирующих данных
    /// </summary>
    public class SerialConnection : DeviceConnection
    {
        /// <summary>
        /// A new SerialPort is built on each ConnectAsync, and DisconnectAsync disposes it.
        /// </summary>
        private SerialPort _serialPort;
        /// <summary>
        /// Its token stops the polling loop; DisconnectAsync and Dispose cancel it.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Serializes Read calls between the DataReceived handler and the polling loop, which run
        /// on different threads.
        /// </summary>
        private readonly object _readLock = new object();
        private readonly string _portName;
        private readonly int _baudRate;
        private readonly Parity _parity;
        private readonly int _dataBits;
        private readonly StopBits _stopBits;

        public SerialConnection(string portName, int baudRate = 9600, Parity parity = Parity.None,
                               int dataBits = 8, StopBits stopBits = StopBits.One)
        {
            // For example, port "COM3" gives the id "SERIAL_COM3".
            ConnectionId = "SERIAL_" + portName;
            ConnectionType = ConnectionType.Serial;
            _portName = portName;
            _baudRate = baudRate;
            _parity = parity;
            _dataBits = dataBits;
            _stopBits = stopBits;
            Endpoint = portName;
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
        }

        public override async Task<bool> ConnectAsync()
        {
            // Opening the port blocks, so it runs on a thread-pool thread.
            return await Task.Run(() =>
            {
                try
                {
                    _serialPort = new SerialPort(_portName, _baudRate, _parity, _dataBits, _stopBits);
                    // Timeouts are in milliseconds. A blocking Read or Write that waits longer
                    // than 5 seconds throws TimeoutException.
                    _serialPort.ReadTimeout = 5000;
                    _serialPort.WriteTimeout = 5000;

                    // Подписываемся на события получения данных
                    _serialPort.DataReceived += SerialPort_DataReceived;

                    // Open throws if the port does not exist or is already in use; the catch
                    // reports the error and returns false.
                    _serialPort.Open();

                    // Запускаем асинхронное чтение
                    _ = StartReadingAsync(_cancellationTokenSource.Token);

                    // Connected is raised only after the port is open and polling has started.
                    OnConnectionStateChanged(true);
                    Console.WriteLine($"✅ Serial порт {_portName} открыт");
                    return true;
                }
                catch (Exception ex)
                {
                    OnErrorOccurred($"Serial connection error: {ex.Message}");
                    Console.WriteLine($"❌ Ошибка открытия Serial порта {_portName}: {ex.Message}");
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
                    // Cancelling first lets the polling loop exit. Errors caused by the port
                    // closing underneath it are then not reported.
                    _cancellationTokenSource.Cancel();

                    // The handler is removed only when the port is open, but the port is disposed
                    // in either case.
                    if (_serialPort != null && _serialPort.IsOpen)
                    {
                        _serialPort.DataReceived -= SerialPort_DataReceived;
                        _serialPort.Close();
                    }

                    _serialPort?.Dispose();

                    OnConnectionStateChanged(false);
                    Console.WriteLine($"✅ Serial порт {_portName} закрыт");
                    return true;
                }
                catch (Exception ex)
                {
                    OnErrorOccurred($"Serial disconnect error: {ex.Message}");
                    return false;
                }
            });
        }

        public override async Task<int> SendAsync(byte[] data)
        {
            // Returns 0 rather than throwing when the port is missing or closed.
            if (!IsConnected || _serialPort == null || !_serialPort.IsOpen)
                return 0;

            try
            {
                await _serialPort.BaseStream.WriteAsync(data, 0, data.Length);
                return data.Length;
            }
            catch (Exception ex)
            {
                OnErrorOccurred($"Serial send error: {ex.Message}");
                return 0;
            }
        }

        public override async Task<int> SendAsync(string data)
        {
            // The string is sent as UTF-8 bytes, so non-ASCII text produces more bytes than
            // characters.
            var bytes = System.Text.Encoding.UTF8.GetBytes(data);
            return await SendAsync(bytes);
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                lock (_readLock)
                {
                    // BytesToRead is read inside the lock, so the buffer is sized to bytes the
                    // polling loop has not already taken.
                    byte[] buffer = new byte[_serialPort.BytesToRead];
                    int bytesRead = _serialPort.Read(buffer, 0, buffer.Length);

                    if (bytesRead > 0)
                    {
                        var receivedData = new byte[bytesRead];
                        // Copies only the bytes actually read, in case Read returned fewer than
                        // requested.
                        Array.Copy(buffer, receivedData, bytesRead);

                        // Пересылаем данные напрямую
                        OnDataReceived(receivedData);

                        // Логируем RTK данные
                        if (receivedData.Length > 0 && receivedData[0] == 0xD3)
                        {
                            // Logs only chunks that begin with the 0xD3 preamble; a chunk that
                            // starts in the middle of a message is not logged.
                            Console.WriteLine($"📡 Serial: получены RTCM данные ({bytesRead} байт)");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are raised through OnErrorOccurred instead of being thrown out of the
                // port's event callback.
                OnErrorOccurred($"Serial data received error: {ex.Message}");
            }
        }

        private async Task StartReadingAsync(System.Threading.CancellationToken cancellationToken)
        {
            // The loop has its own 4096-byte buffer, separate from the arrays the event handler
            // allocates.
            byte[] buffer = new byte[4096];

            // The loop ends on cancellation, when the port is missing or closed, or on the first
            // exception.
            while (!cancellationToken.IsCancellationRequested && _serialPort != null && _serialPort.IsOpen)
            {
                try
                {
                    if (_serialPort.BytesToRead > 0)
                    {
                        lock (_readLock)
                        {
                            // BytesToRead is checked again inside the lock because the event
                            // handler may drain the queue between the outer check and taking the
                            // lock. Without this check, Read would wait up to ReadTimeout.
                            int bytesRead = _serialPort.BytesToRead > 0 ? _serialPort.Read(buffer, 0, buffer.Length) : 0;
                            if (bytesRead > 0)
                            {
                                var receivedData = new byte[bytesRead];
                                Array.Copy(buffer, receivedData, bytesRead);
                                OnDataReceived(receivedData);
                            }
                        }
                    }
                    else
                    {
                        // Nothing is queued, so the loop waits 10 ms. Cancelling the token ends
                        // the wait with OperationCanceledException, which breaks the loop.
                        await Task.Delay(10, cancellationToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Errors that occur after cancellation come from disconnecting and are not
                    // reported.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        OnErrorOccurred($"Serial read error: {ex.Message}");
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Cancels and disposes the token source first, then unhooks the event, and closes and
        /// disposes the port.
        /// </summary>
        public override void Dispose()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            if (_serialPort != null)
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.DataReceived -= SerialPort_DataReceived;
                    _serialPort.Close();
                }
                _serialPort.Dispose();
            }
        }
    }
}
