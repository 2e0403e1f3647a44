using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    /// <summary>
    /// NTRIP подключение для получения RTK корректирующих данных
    /// </summary>
    public class NtripConnection : TcpIpConnection
    {
        private readonly string _mountPoint;
        private readonly string _username;
        private readonly string _password;
        /// <summary>
        /// Fires every 10 seconds from the first moment after connect; disposed and nulled in
        /// DisconnectAsync.
        /// </summary>
        private System.Threading.Timer _ggaTimer;
        private string _lastGgaMessage;
        /// <summary>
        /// Guards against a tick starting a send while the previous one is still awaiting; it is a
        /// plain flag, not a lock.
        /// </summary>
        private bool _isSendingGga = false;

        public NtripConnection(string host, int port, string mountPoint, string username, string password)
            : base(host, port, 5000)
        {
            ConnectionType = ConnectionType.NTRIP;
            _mountPoint = mountPoint;
            _username = username;
            _password = password;
            ConnectionId = $"NTRIP_{host}:{port}/{mountPoint}";
        }

        public override async Task<bool> ConnectAsync()
        {
            // The caster request is sent only after the TCP link is up; if it fails no request or
            // timer is started.
            var result = await base.ConnectAsync();
            if (result)
            {
                // Отправляем NTRIP заголовок
                var request = $"GET /{_mountPoint} HTTP/1.0\r\n" +
                             $"User-Agent: NTRIP TelteVio\r\n" +
                             $"Authorization: Basic {Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_username}:{_password}"))}\r\n\r\n";

                // The send count is not checked, so a failed request still starts the GGA timer
                // and returns true.
                await SendAsync(request);

                // Запускаем периодическую отправку GGA
                StartGgaTimer();
            }
            return result;
        }

        /// <summary>
        /// Ignores null, empty and non-GGA text, so the last good position stays in use until a
        /// newer one arrives.
        /// </summary>
        public void UpdateGgaMessage(string ggaMessage)
        {
            if (!string.IsNullOrEmpty(ggaMessage) && ggaMessage.Contains("GGA"))
            {
                _lastGgaMessage = ggaMessage;
            }
        }

        /// <summary>
        /// async void because the timer callback cannot await; exceptions must be caught inside or
        /// they end the process.
        /// </summary>
        private async void SendGgaToNtrip()
        {
            // Nothing is sent until a GGA has arrived through UpdateGgaMessage.
            if (IsConnected && !string.IsNullOrEmpty(_lastGgaMessage) && !_isSendingGga)
            {
                try
                {
                    _isSendingGga = true;
                    await SendAsync(_lastGgaMessage);
                    Console.WriteLine($"Отправлен GGA в NTRIP: {_lastGgaMessage.Trim()}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка отправки GGA: {ex.Message}");
                }
                finally
                {
                    _isSendingGga = false;
                }
            }
        }

        private void StartGgaTimer()
        {
            // A due time of zero makes the first tick fire right away, often before any GGA is
            // stored.
            _ggaTimer = new System.Threading.Timer((state) =>
            {
                SendGgaToNtrip();
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(10));
        }

        protected override void OnDataReceived(byte[] data)
        {
            try
            {
                // Пересылаем RTCM данные напрямую
                base.OnDataReceived(data);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка в NtripConnection.OnDataReceived: {ex.Message}");
            }
        }

        /// <summary>
        /// Looks only at a frame starting at byte 0; a chunk holding several frames, or one split
        /// across reads, is not reassembled.
        /// </summary>
        private byte[] FilterRtcmData(byte[] data)
        {
            try
            {
                if (data.Length < 3)
                    return null;

                // Проверяем, что это RTCM сообщение (начинается с преамбулы 0xD3)
                if (data[0] == 0xD3)
                {
                    // Извлекаем длину сообщения (10 бит) из второго и третьего байтов
                    int length = ((data[1] & 0x03) << 8) | data[2];
                    int totalLength = length + 3; // длина сообщения + 3 байта заголовка

                    // Проверяем, что у нас есть достаточно данных
                    if (data.Length < totalLength)
                        return null;

                    // Извлекаем тип сообщения (12 бит) из четвертого и пятого байтов
                    int messageType = (data[3] << 4) | ((data[4] & 0xF0) >> 4);

                    // Проверяем, поддерживается ли этот тип сообщения
                    if (IsRtcmMessageSupported(messageType))
                    {
                        Console.WriteLine($"✓ RTCM {messageType}, длина={totalLength} байт");

                        // Возвращаем только RTCM сообщение без дополнительных данных
                        var rtcmData = new byte[totalLength];
                        Array.Copy(data, 0, rtcmData, 0, totalLength);

                        return rtcmData;
                    }
                }
                else if (data.Length > 0 && data[0] == 0x66) // 'f' для GGA данных
                {
                    // Это GGA данные, которые не должны быть пересланы на GNSS
                    return null;
                }

                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка проверки RTCM: {ex.Message}");
                return null;
            }
        }

        private bool IsRtcmMessageSupported(int messageType)
        {
            // Список поддерживаемых типов сообщений
            int[] supportedMessages = {
                1005, // Station ARP
                1006, // Station ARP + antenna height
                1074, // GPS MSM4
                1077, // GPS MSM7
                1084, // GLONASS MSM4
                1087, // GLONASS MSM7
                1094, // Galileo MSM4
                1097, // Galileo MSM7
                1124, // BeiDou MSM4
                1127, // BeiDou MSM7
                1230, // GLONASS code-phase biases
                4072, // Reference station PVT (u-blox proprietary)
                4073  // Proprietary
            };

            return Array.Exists(supportedMessages, msg => msg == messageType);
        }

        /// <summary>
        /// The timer is stopped before the base closes the socket so no tick sends on a closing
        /// link.
        /// </summary>
        public override async Task<bool> DisconnectAsync()
        {
            if (_ggaTimer != null)
            {
                _ggaTimer.Dispose();
                _ggaTimer = null;
            }
            return await base.DisconnectAsync();
        }

        /// <summary>
        /// Принудительная пересылка RTK данных на все подключенные GNSS устройства
        /// </summary>
        private void ForwardToAllGnssDevices(byte[] data)
        {
            try
            {
                // Получаем менеджер устройств
                var deviceManager = DeviceManager.Instance;
                var connectedGnssDevices = deviceManager.GetDevicesByType("GNSS").Where(d => d.IsConnected).ToList();

                if (connectedGnssDevices.Any())
                {
                    Console.WriteLine($"NTRIP: пересылаем {data.Length} байт в {connectedGnssDevices.Count} GNSS устройств");

                    foreach (var gnssDevice in connectedGnssDevices)
                    {
                        if (gnssDevice is BaseDevice baseDevice)
                        {
                            baseDevice.ReceiveNtripData(data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка пересылки NTRIP данных: {ex.Message}");
            }
        }
    }
}
