/*
 * Models an RTK correction source that relays what it receives to connected GNSS devices. Each
 * received chunk is queued under a lock and passed to the base handler. A 100 ms timer drains the
 * queue and forwards each chunk through ReceiveNtripData to every connected device of type GNSS,
 * wrapping chunks that start with 0xD3 in a header and a CR LF footer. CommandWasSent and
 * CommandWasAcknowledged set and clear a waiting flag that causes 0xD3 chunks to be dropped, and
 * the timer clears the flag after 3 seconds without an acknowledgement. On construction the
 * instance subscribes to DeviceManager's DeviceConnected event and links itself to any
 * UniversalGnss that connects.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelteVio.Devices
{
    public class UniversalRTK : BaseDevice
    {
        /// <summary>
        /// Fires every 100 ms from construction on a thread-pool thread, so ProcessDataQueue can
        /// run at the same time as OnConnectionDataReceived.
        /// </summary>
        private Timer _dataProcessingTimer;
        private DateTime _lastCommandTime;
        /// <summary>
        /// Guards _dataQueue, which the receive handler fills and the timer callback drains.
        /// </summary>
        private readonly object _dataLock = new object();
        /// <summary>
        /// Each timer tick drains every chunk queued here since the previous tick.
        /// </summary>
        private Queue<byte[]> _dataQueue = new Queue<byte[]>();
        /// <summary>
        /// Set by CommandWasSent and cleared by acknowledgement or by the timeout check in
        /// ProcessDataQueue. While it is true, chunks starting with 0xD3 are dropped instead of
        /// forwarded.
        /// </summary>
        private bool _waitingForAck = false;
        /// <summary>
        /// Number of milliseconds without an acknowledgement before 0xD3 chunks are forwarded
        /// again.
        /// </summary>
        private readonly int _ackTimeoutMs = 3000;
        /// <summary>
        /// Holds the GNSS device most recently linked by the connect handler or SetGnssDevice.
        /// Forwarding does not use it; it sends to every connected GNSS device instead.
        /// </summary>
        private UniversalGnss _attachedGnss = null;

        public UniversalRTK(DeviceConnection connection)
        {
            DeviceId = "RTK_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "RTK";

            InitializeConnection(connection);

            // Таймер обработки данных RTK (каждые 100 мс)
            _dataProcessingTimer = new Timer(ProcessDataQueue, null, 100, 100);

            // Each new instance adds one more handler to DeviceManager.Instance.DeviceConnected.
            DeviceManager.Instance.DeviceConnected += OnDeviceConnected;
        }

        /// <summary>
        /// Makes a two-way link: it records the GNSS device here and hands this instance to it
        /// through SetRtkDevice. Connected devices of other types are ignored.
        /// </summary>
        private void OnDeviceConnected(object sender, IDevice device)
        {
            if (device is UniversalGnss universalGnss)
            {
                _attachedGnss = universalGnss;
                universalGnss.SetRtkDevice(this);
            }
        }


        /// <summary>
        /// Does the same linking as OnDeviceConnected but skips a GNSS device that is already
        /// attached.
        /// </summary>
        private void OnDeviceAdded(object sender, BaseDevice device)
        {
            // Прямая связка при добавлении нового ГНСС
            if (device is UniversalGnss universalGnss && universalGnss != _attachedGnss)
            {
                _attachedGnss = universalGnss;
                universalGnss.SetRtkDevice(this);
            }
        }

        /// <summary>
        /// Records the link on this side only; unlike the event handlers, it does not call
        /// SetRtkDevice on the GNSS device.
        /// </summary>
        public void SetGnssDevice(UniversalGnss gnss)
        {
            _attachedGnss = gnss;
        }

        /// <summary>
        /// Raises the waiting flag and stamps the time, which starts the acknowledgement window
        /// that blocks forwarding of 0xD3 chunks.
        /// </summary>
        public void CommandWasSent()
        {
            _waitingForAck = true;
            _lastCommandTime = DateTime.Now;
        }

        public void CommandWasAcknowledged()
        {
            _waitingForAck = false;
        }

        /// <summary>
        /// The chunk is queued first, so the timer still gets it if a later step throws. Exceptions
        /// are swallowed silently, which ends handling of that chunk.
        /// </summary>
        protected override void OnConnectionDataReceived(object sender, byte[] data)
        {
            try
            {
                lock (_dataLock)
                {
                    _dataQueue.Enqueue(data);
                }

                // Проверяем RTCM пакеты
                ProcessRtkData(data);


                base.OnConnectionDataReceived(sender, data);
            }
            catch (Exception ex)
            {
            }
        }

        private void ProcessDataQueue(object state)
        {
            try
            {
                if (_waitingForAck)
                {
                    // Example: a command is sent at time t and never acknowledged. Ticks up to
                    // t+3000 ms keep the flag set. The first tick after that clears it, and any
                    // 0xD3 chunks drained in that same tick are forwarded.
                    if ((DateTime.Now - _lastCommandTime).TotalMilliseconds > _ackTimeoutMs)
                    {
                        _waitingForAck = false;
                    }
                }

                // Starts empty, so a tick with nothing queued forwards nothing. Copying under the
                // lock and forwarding outside it keeps the receive handler from waiting on device
                // sends.
                byte[][] chunks = new byte[0][];
                lock (_dataLock)
                {
                    if (_dataQueue.Count > 0)
                    {
                        // ToArray keeps arrival order, so chunks are forwarded first in, first
                        // out.
                        chunks = _dataQueue.ToArray();
                        _dataQueue.Clear();
                    }
                }

                foreach (var data in chunks)
                {
                    if (data != null)
                    {
                        ForwardToGnssDevices(data);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ForwardToGnssDevices(byte[] data)
        {
            try
            {
                var deviceManager = DeviceManager.Instance;
                // The GNSS list is fetched again for each chunk, so devices that connect or
                // disconnect between chunks are picked up.
                var gnssDevices = deviceManager.GetDevicesByType("GNSS")
                    .Where(d => d.IsConnected && d is BaseDevice)
                    .Cast<BaseDevice>()
                    .ToList();

                // Only the first byte is checked: 0xD3 at index 0 marks a chunk as RTCM for
                // wrapping and blocking. An empty chunk counts as non-RTCM and is sent as it is.
                bool isRtcmData = data.Length > 0 && data[0] == 0xD3;

                // СТРОГАЯ блокировка RTCM когда ждем ACK
                if (_waitingForAck && isRtcmData)
                {
                    return;
                }

                // Обработка RTCM
                byte[] dataToSend = isRtcmData ? WrapRtcmData(data) : data;

                foreach (var device in gnssDevices)
                {
                    try
                    {
                        // Every device receives the same array. A failure on one device is
                        // swallowed, so the remaining devices still get the data.
                        device.ReceiveNtripData(dataToSend);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds header + data + CR LF, choosing one of three 7-byte headers at random; for
        /// example, a 10-byte chunk becomes 7 + 10 + 2 = 19 bytes.
        /// </summary>
        private byte[] WrapRtcmData(byte[] data)
        {
            byte[][] rtcmHeaders = new byte[][]
            {
                new byte[] { 0x24, 0x24, 0x47, 0x49, 0x01, 0x02, 0x02 },
                new byte[] { 0x24, 0x24, 0x47, 0x49, 0xAB, 0x04, 0x02 },
                new byte[] { 0x24, 0x24, 0x47, 0x49, 0xFF, 0x00, 0x02 }
            };

            byte[] header = rtcmHeaders[new Random().Next(rtcmHeaders.Length)];
            byte[] footer = new byte[] { 0x0D, 0x0A };
            byte[] result = new byte[header.Length + data.Length + footer.Length];

            Array.Copy(header, 0, result, 0, header.Length);
            Array.Copy(data, 0, result, header.Length, data.Length);
            Array.Copy(footer, 0, result, header.Length + data.Length, footer.Length);

            return result;
        }

        private void ProcessRtkData(byte[] data)
        {
            if (data == null || data.Length == 0) return;

            // Проверяем RTCM сообщения
            if (data.Length >= 3 && data[0] == 0xD3)
            {
                // The 10-bit length is made from the low two bits of byte 1 followed by byte 2.
                // For example, D3 01 2C gives (1 << 8) + 44 = 300.
                int length = ((data[1] & 0x03) << 8) + data[2];
            }
        }

        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            if (!IsConnected || Connection == null) return false;

            try
            {
                string commandString = command;
                if (parameters != null)
                {
                    commandString += " " + parameters.ToString();
                }

                int bytesSent = await Connection.SendAsync(commandString + "\r\n");
                return bytesSent > 0;
            }
            catch (Exception ex)
            {
                OnStatusChanged(DeviceStatus.Error, $"RTK command error: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Unlike the string overload, this checks Connection.IsConnected rather than the device
        /// status, sends the bytes unchanged with no CR LF, and returns true whatever byte count
        /// comes back; exceptions reach the caller.
        /// </summary>
        public override async Task<bool> SendCommandAsync(byte[] command, object parameters = null)
        {
            if (Connection != null && Connection.IsConnected)
            {
                await Connection.SendAsync(command);
                return true;
            }
            return false;
        }
    }
}
