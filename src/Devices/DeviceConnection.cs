/*
 * Defines a connection contract for devices and a TCP implementation of it. ConnectAsync opens a
 * socket and starts a background read loop that passes each received chunk to DataReceived
 * subscribers. SendAsync writes only while IsConnected is true. DisconnectAsync, a remote close or
 * a read error sets the state back to false through OnConnectionStateChanged, which is also what
 * keeps IsConnected current for both classes.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Text;

namespace TelteVio.Devices
{
    /// <summary>
    /// Subclasses report data, state changes and errors only through the protected On methods,
    /// since the events can be raised only from this class.
    /// </summary>
    public abstract class DeviceConnection : IDisposable
    {
        public string ConnectionId { get; protected set; }
        public ConnectionType ConnectionType { get; protected set; }
        public bool IsConnected { get; protected set; }
        public string Endpoint { get; protected set; }

        public event EventHandler<byte[]> DataReceived;
        public event EventHandler<bool> ConnectionStateChanged;
        public event EventHandler<string> ErrorOccurred;

        public abstract Task<bool> ConnectAsync();
        public abstract Task<bool> DisconnectAsync();
        public abstract Task<int> SendAsync(byte[] data);
        public abstract Task<int> SendAsync(string data);
        public abstract void Dispose();

        protected virtual void OnDataReceived(byte[] data)
        {
            DataReceived?.Invoke(this, data);
        }

        /// <summary>
        /// IsConnected is set before the event fires, so handlers that read it see the new value.
        /// </summary>
        protected virtual void OnConnectionStateChanged(bool connected)
        {
            IsConnected = connected;
            ConnectionStateChanged?.Invoke(this, connected);
        }

        protected virtual void OnErrorOccurred(string error)
        {
            ErrorOccurred?.Invoke(this, error);
        }
    }

    /// <summary>
    /// For example, host "plc1" and port 502 give ConnectionId "TCP_plc1:502" and Endpoint
    /// "plc1:502".
    /// </summary>
    public class TcpIpConnection : DeviceConnection
    {
        private TcpClient _tcpClient;
        private NetworkStream _networkStream;
        /// <summary>
        /// A source is used for one connection only. Once cancelled, it is replaced on the next
        /// ConnectAsync so the new read loop does not stop at once.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private readonly int _port;
        private readonly string _host;
        /// <summary>
        /// Milliseconds, applied to both the receive and the send timeout of each new client.
        /// </summary>
        private readonly int _receiveTimeout;

        public TcpIpConnection(string host, int port, int receiveTimeout = 5000)
        {
            ConnectionId = $"TCP_{host}:{port}";
            ConnectionType = ConnectionType.TcpIp;
            _host = host;
            _port = port;
            _receiveTimeout = receiveTimeout;
            Endpoint = $"{host}:{port}";


            _tcpClient = new TcpClient();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public override async Task<bool> ConnectAsync()
        {
            try
            {
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                }

                // A new client is made on every connect, so a client closed by an earlier
                // disconnect is not reused.
                _tcpClient = new TcpClient();
                _tcpClient.ReceiveTimeout = _receiveTimeout;
                _tcpClient.SendTimeout = _receiveTimeout;

                await _tcpClient.ConnectAsync(_host, _port);
                _networkStream = _tcpClient.GetStream();

                // Запускаем чтение данных
                StartReadingAsync(_cancellationTokenSource.Token);

                // The read loop is not awaited. It runs on, and may already raise DataReceived,
                // while this returns true.
                OnConnectionStateChanged(true);
                return true;
            }
            catch (Exception ex)
            {
                OnErrorOccurred($"TCP connection error: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Contains no await and finishes its work before returning. The state event is raised even
        /// if the socket was already closed by the remote side.
        /// </summary>
        public override async Task<bool> DisconnectAsync()
        {
            try
            {
                // Cancel first: the read does not watch the token, so it fails when the stream is
                // closed under it, and the reader takes that failure as the cancellation.
                _cancellationTokenSource.Cancel();
                _networkStream?.Close();
                _tcpClient?.Close();

                OnConnectionStateChanged(false);
                return true;
            }
            catch (Exception ex)
            {
                OnErrorOccurred($"TCP disconnect error: {ex.Message}");
                return false;
            }
        }

        public override async Task<int> SendAsync(byte[] data)
        {
            // Returns 0 both when there is no connection and when the write fails, so callers
            // cannot tell those apart from an empty array.
            if (!IsConnected || _networkStream == null) return 0;

            try
            {
                await _networkStream.WriteAsync(data, 0, data.Length);
                return data.Length;
            }
            catch (Exception ex)
            {
                OnErrorOccurred($"TCP send error: {ex.Message}");
                return 0;
            }
        }

        /// <summary>
        /// The count returned is in UTF-8 bytes, not characters: "é" encodes to 2 bytes and returns
        /// 2.
        /// </summary>
        public override async Task<int> SendAsync(string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            return await SendAsync(bytes);
        }



        /// <summary>
        /// This loop races each read against a 30-second timer. A timeout reports an error but
        /// keeps looping while the client still reports a connection. Any other exit ends with
        /// DisconnectAsync.
        /// </summary>
        private async Task StartReadingAsync1(CancellationToken cancellationToken)
        {
            byte[] buffer = new byte[4096];

            while (!cancellationToken.IsCancellationRequested && _networkStream != null)
            {
                try
                {
                    var readTask = _networkStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);

                    // Ожидаем данные с таймаутом
                    var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30), cancellationToken);
                    var completedTask = await Task.WhenAny(readTask, timeoutTask);

                    // The timer delay takes the same token, so cancellation during the wait ends
                    // it with OperationCanceledException and the loop exits through that catch.
                    if (completedTask == timeoutTask)
                    {
                        OnErrorOccurred("TCP read timeout - no data received for 30 seconds");
                        // НЕ закрываем соединение по таймауту, просто продолжаем
                        if (!_tcpClient.Connected)
                        {
                            // Только если реально отключились
                            break;
                        }
                        continue;
                    }

                    int bytesRead = await readTask;
                    if (bytesRead == 0)
                    {
                        // 0 байт = соединение закрыто удаленным хостом
                        OnErrorOccurred("TCP connection closed by remote host");
                        break;
                    }

                    // Each chunk is copied out because the 4096-byte buffer is overwritten by the
                    // next read. Handlers keep their own array of exactly bytesRead bytes.
                    byte[] receivedData = new byte[bytesRead];
                    Array.Copy(buffer, receivedData, bytesRead);

                    // Передаем данные для обработки
                    OnDataReceived(receivedData);
                }
                catch (OperationCanceledException)
                {
                    // Нормальное завершение
                    break;
                }
                catch (System.IO.IOException ex)
                {
                    OnErrorOccurred($"TCP connection lost: {ex.Message}");
                    break;
                }
                catch (SocketException ex)
                {
                    OnErrorOccurred($"Socket error: {ex.SocketErrorCode} - {ex.Message}");
                    break;
                }
                catch (Exception ex)
                {
                    OnErrorOccurred($"TCP read error: {ex.Message}");
                    break;
                }
            }

            await DisconnectAsync();
        }

        /// <summary>
        /// Reads until cancellation, a remote close or an error. Each read returns at most 4096
        /// bytes, so one device message may arrive split across several DataReceived calls, or
        /// several messages in one.
        /// </summary>
        private async Task StartReadingAsync(CancellationToken cancellationToken)
        {
            byte[] buffer = new byte[4096];

            while (!cancellationToken.IsCancellationRequested && _networkStream != null)
            {
                try
                {
                    // Handlers run on the continuation of this await, so the next read does not
                    // start until every DataReceived handler has returned.
                    int bytesRead = await _networkStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);

                    if (bytesRead > 0)
                    {
                        byte[] receivedData = new byte[bytesRead];
                        Array.Copy(buffer, receivedData, bytesRead);
                        OnDataReceived(receivedData);
                    }
                    else
                    {
                        // 0 байт = соединение закрыто удаленным хостом
                        OnErrorOccurred("TCP connection closed by remote host");
                        // The stream is left open here. Later sends are refused because
                        // IsConnected is now false, and a fresh ConnectAsync replaces the client.
                        OnConnectionStateChanged(false);
                        break;
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // An error after cancellation comes from DisconnectAsync closing the stream, so
                    // it is not reported. Any other read error, such as a reset link, ends the
                    // connection as a remote close does.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        OnErrorOccurred($"TCP read error: {ex.Message}");
                        OnConnectionStateChanged(false);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike DisconnectAsync, this raises no ConnectionStateChanged, so IsConnected keeps its
        /// last value.
        /// </summary>
        public override void Dispose()
        {
            // Cancel before disposing the stream so a pending read that fails on it ends as a
            // cancellation.
            _cancellationTokenSource?.Cancel();
            _networkStream?.Dispose();
            _tcpClient?.Dispose();
            // Disposed last, after the stream and client, because the read loop may still check
            // the token while the stream is being closed.
            _cancellationTokenSource?.Dispose();
        }
    }
}
