/*
 * Acts as an RTK correction source. Connection bytes are reassembled into complete RTCM 3 frames;
 * frames 1021 to 1027 are parsed at once, and every frame is queued for a 100 ms timer that
 * forwards it, wrapped in a short header and CRLF, to connected GNSS devices found through the
 * DeviceManager singleton. Parsed parameters update a WKT converter and a coordinate transformer,
 * then raise typed events, and a line is appended to a per-day log file. Any GNSS device reaching
 * Connected is linked back to this device. DeviceSettings saves and loads device settings as JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    public class UniversalRTK : BaseDevice
    {
        /// <summary>
        /// Built from the date at construction, so devices created on the same day append to the
        /// same file.
        /// </summary>
        private string _rtcmLogPath;
        private RtcmToWktConverter _wktConverter;
        private RtcmCoordTransformer _rtcmTransformer;
        private readonly object _logLock = new object();
        private Timer _dataProcessingTimer;
        /// <summary>
        /// Frames waiting for the timer. The connection's receive path and the timer callback both
        /// use it, so every access goes through _dataLock.
        /// </summary>
        private Queue<byte[]> _dataQueue = new Queue<byte[]>();
        private readonly object _dataLock = new object();
        /// <summary>
        /// While true, ForwardToGnssDevices drops RTCM frames instead of keeping them. The flag
        /// clears when CommandWasAcknowledged is called or when _ackTimeoutMs has passed since
        /// CommandWasSent.
        /// </summary>
        private bool _waitingForAck = false;
        private DateTime _lastCommandTime;
        private readonly int _ackTimeoutMs = 3000;
        /// <summary>
        /// Holds the bytes of a frame that is not complete yet; _rtcmBufferPos counts the valid
        /// bytes from index 0.
        /// </summary>
        private byte[] _rtcmBuffer = new byte[65536];
        private int _rtcmBufferPos = 0;
        /// <summary>
        /// ResetStatistics replaces this parser, so its counters cover parses since the last reset.
        /// </summary>
        private RtcmParser _rtcmParser = new RtcmParser();
        public RtcmToWktConverter WktConverter => _wktConverter;
        public RtcmCoordTransformer Transformer => _rtcmTransformer;
        /// <summary>
        /// Set by OnDeviceConnected or SetGnssDevice; a later GNSS device replaces an earlier one.
        /// </summary>
        private UniversalGnss _attachedGnss = null;

        public UniversalRTK(DeviceConnection connection)
        {
            // The generated id is "RTK_" plus the first 8 characters of a new GUID;
            // DeviceManager.CreateDeviceAsync may overwrite it by reflection.
            DeviceId = "RTK_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "RTK";

            InitializeConnection(connection);

            // The timer first fires after 100 ms and then every 100 ms on a thread-pool thread,
            // whether or not the connection is open.
            _dataProcessingTimer = new Timer(ProcessDataQueue, null, 100, 100);

            // Reading Instance creates the manager if it does not exist yet.
            DeviceManager.Instance.DeviceConnected += OnDeviceConnected;

            _wktConverter = new RtcmToWktConverter();
            _wktConverter.LogMessage += (s, msg) => Debug.WriteLine(msg);
            _wktConverter.CrsUpdated += (s, wkt) => Debug.WriteLine($"WKT2 ready, {wkt.Length} chars");

            _rtcmTransformer = new RtcmCoordTransformer();
            _rtcmTransformer.LogMessage += (s, msg) => Debug.WriteLine($"[RTCM Transformer] {msg}");
            _rtcmTransformer.TransformationUpdated += (s, msg) => Debug.WriteLine($"[RTCM Transformer] {msg}");

            string appDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "TelteVio");

            if (!Directory.Exists(appDataFolder))
                Directory.CreateDirectory(appDataFolder);

            // The yyyyMMdd stamp gives one log file per day.
            _rtcmLogPath = Path.Combine(appDataFolder,
                $"RTCM_Log_{DateTime.Now:yyyyMMdd}.txt");

            // Each new device appends its own header, so one day's file can hold several sessions.
            WriteLogHeader();
        }

        private void OnDeviceConnected(object sender, IDevice device)
        {
            // Reacts to any device reaching Connected but takes only GNSS devices, linking each
            // one both ways through SetRtkDevice.
            if (device is UniversalGnss gnss)
            {
                _attachedGnss = gnss;
                gnss.SetRtkDevice(this);
            }
        }

        private void OnDeviceAdded(object sender, BaseDevice device)
        {
            if (device is UniversalGnss gnss && gnss != _attachedGnss)
            {
                _attachedGnss = gnss;
                gnss.SetRtkDevice(this);
            }
        }

        /// <summary>
        /// Sets only this side of the link; unlike OnDeviceConnected, it does not call
        /// gnss.SetRtkDevice.
        /// </summary>
        public void SetGnssDevice(UniversalGnss gnss)
        {
            _attachedGnss = gnss;
        }
        /// <summary>
        /// Starts the acknowledgement wait that holds back RTCM forwarding. Call
        /// CommandWasAcknowledged when the reply arrives; otherwise the timer lifts the wait after
        /// 3000 ms.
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
        /// Reassembles frames across chunks: bytes are appended to _rtcmBuffer, complete frames are
        /// cut out and handled, and a trailing partial frame is moved to the buffer start for the
        /// next chunk. Exceptions are written to the debug output and dropped, so one bad chunk
        /// does not stop later ones.
        /// </summary>
        protected override void OnConnectionDataReceived(object sender, byte[] data)
        {
            try
            {
                // A leading '$' (0x24) marks NMEA text, which is not RTCM and is not buffered while
                // no frame is waiting; the rest of a waiting frame is appended below.
                if (data.Length > 0 && data[0] == 0x24 && _rtcmBufferPos == 0)
                {
                    return;
                }

                // 0xD3 is the RTCM 3 preamble; the rest of a frame kept from the last chunk is
                // appended whatever its first byte.
                if (data[0] == 0xD3 || _rtcmBufferPos > 0)
                {
                    // A chunk that neither starts with 0xD3 nor continues a pending frame is
                    // dropped whole. When space runs out, the capacity is doubled, for example
                    // from 64 KiB to 128 KiB.
                    if (_rtcmBufferPos + data.Length > _rtcmBuffer.Length)
                        Array.Resize(ref _rtcmBuffer, _rtcmBuffer.Length * 2);

                    Array.Copy(data, 0, _rtcmBuffer, _rtcmBufferPos, data.Length);
                    _rtcmBufferPos += data.Length;

                    int pos = 0;
                    // The bound pos < _rtcmBufferPos - 2 makes sure bytes pos+1 and pos+2 exist
                    // before the length is read. Bytes other than 0xD3 are skipped one at a time
                    // to resynchronise.
                    while (pos < _rtcmBufferPos - 2)
                    {
                        // The header is the preamble, 6 reserved bits and a 10-bit payload length.
                        // A frame whose header or body is not complete yet stops the scan below.
                        if (_rtcmBuffer[pos] == 0xD3)
                        {
                            int msgLen = ((_rtcmBuffer[pos + 1] & 0x03) << 8) | _rtcmBuffer[pos + 2];
                            // Frame size is 3 header bytes + payload + 3 CRC bytes. Example: D3 00
                            // 13 gives msgLen 19 and totalLen 25, so the frame is cut only once 25
                            // bytes are buffered from pos.
                            int totalLen = msgLen + 6;

                            if (pos + totalLen <= _rtcmBufferPos)
                            {
                                byte[] message = new byte[totalLen];
                                Array.Copy(_rtcmBuffer, pos, message, 0, totalLen);

                                // Queued under the same lock the timer uses; the parsing below
                                // happens immediately on this thread.
                                lock (_dataLock)
                                {
                                    _dataQueue.Enqueue(message);
                                }

                                ProcessRtkData(message);
                                // The base class receives each whole frame instead of the raw
                                // chunk.
                                base.OnConnectionDataReceived(sender, message);

                                pos += totalLen;
                                continue;
                            }
                            // An incomplete frame stops the scan and stays in the buffer from pos
                            // onward.
                            break;
                        }
                        pos++;
                    }

                    if (pos > 0)
                    {
                        // Consumed bytes are removed by moving the rest to index 0. Example: with
                        // 40 bytes buffered and one 25-byte frame cut, 15 bytes remain at the
                        // start and _rtcmBufferPos becomes 15.
                        Array.Copy(_rtcmBuffer, pos, _rtcmBuffer, 0, _rtcmBufferPos - pos);
                        _rtcmBufferPos -= pos;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"❌ Ошибка обработки RTK данных: {ex.Message}");
            }
        }

        /// <summary>
        /// Each tick drains every frame queued since the previous tick, so the queue does not
        /// grow behind a fast source.
        /// </summary>
        private void ProcessDataQueue(object state)
        {
            try
            {
                // A wait older than _ackTimeoutMs is cleared here, so a lost acknowledgement holds
                // back forwarding for at most about 3 s plus one tick.
                if (_waitingForAck)
                {
                    if ((DateTime.Now - _lastCommandTime).TotalMilliseconds > _ackTimeoutMs)
                    {
                        _waitingForAck = false;
                    }
                }

                byte[][] chunks = new byte[0][];
                lock (_dataLock)
                {
                    if (_dataQueue.Count > 0)
                    {
                        // Takes a snapshot and clears the queue under the lock, then forwards
                        // outside it, so slow sends do not block the receive path.
                        chunks = _dataQueue.ToArray();
                        _dataQueue.Clear();
                    }
                }

                foreach (var dataToProcess in chunks)
                {
                    ForwardToGnssDevices(dataToProcess);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends one frame to every GNSS device that is connected at this moment, querying
        /// DeviceManager again on each call. An exception from one device is swallowed, so the
        /// others still receive the frame.
        /// </summary>
        private void ForwardToGnssDevices(byte[] data)
        {
            try
            {
                var deviceManager = DeviceManager.Instance;

                // GetDevicesByType matches the type without regard to case. Only BaseDevice
                // instances are kept, because ReceiveNtripData is called through that type.
                var gnssDevices = deviceManager.GetDevicesByType("GNSS")
                    .Where(d => d.IsConnected && d is BaseDevice)
                    .Cast<BaseDevice>()
                    .ToList();

                bool isRtcm = data.Length > 0 && data[0] == 0xD3;

                // During an acknowledgement wait an RTCM frame is discarded, not re-queued.
                if (_waitingForAck && isRtcm)
                {
                    return;
                }

                // Only RTCM frames are wrapped; other data passes on unchanged.
                byte[] dataToSend = isRtcm ? WrapRtcmData(data) : data;

                foreach (var device in gnssDevices)
                {
                    try
                    {
                        device.ReceiveNtripData(dataToSend);

                        if (isRtcm)
                            Console.WriteLine($"📡 RTCM отправлен в {device.DeviceId}");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds 7 header bytes + frame + CR LF, with the header picked at random from three fixed
        /// prefixes on each call. Example: a 25-byte frame becomes 34 bytes.
        /// </summary>
        private byte[] WrapRtcmData(byte[] data)
        {
            byte[][] headers = new byte[][]
                { new byte[] { 0x24, 0x24, 0x47, 0x49, 0x01, 0x02, 0x02 }, new byte[] { 0x24, 0x24, 0x47, 0x49, 0xAB, 0x04, 0x02 }, new byte[] { 0x24, 0x24, 0x47, 0x49, 0xFF, 0x00, 0x02 } };

            byte[] selectedHeader = headers[new Random().Next(headers.Length)];
            byte[] terminator = new byte[] { 0x0D, 0x0A };

            byte[] result = new byte[selectedHeader.Length + data.Length + terminator.Length];
            Array.Copy(selectedHeader, 0, result, 0, selectedHeader.Length);
            Array.Copy(data, 0, result, selectedHeader.Length, data.Length);
            Array.Copy(terminator, 0, result, selectedHeader.Length + data.Length, terminator.Length);

            return result;
        }

        /// <summary>
        /// Takes field 1 of the input, the first field after the sentence identifier once a leading
        /// $ and any *checksum are removed. It puts that field into field 1 of the built-in GGA
        /// sentence, then recomputes the checksum over the joined fields. Null or empty input is
        /// returned unchanged; input without a comma leaves the field empty.
        /// </summary>
        public static string FixNmeaCoordinatesAndChecksum(string inputNmea)
        {
            if (string.IsNullOrEmpty(inputNmea))
                return inputNmea;

            // Достаём второе поле входной строки
            string qualityValue = "";
            string trimmed = inputNmea.StartsWith("$") ? inputNmea.Substring(1) : inputNmea;
            int asteriskPos = trimmed.LastIndexOf('*');
            if (asteriskPos >= 0)
                trimmed = trimmed.Substring(0, asteriskPos);
            string[] fieldsIn = trimmed.Split(',');
            if (fieldsIn.Length > 1)
                qualityValue = fieldsIn[1];

            // Берём нашу GGA
            string ggaSentence = "$GNGGA,083639.00,5533.52446,N,03716.73082,E,4,31,0.5,0,M,20.0000,M,4.0,5*5D";
            char beginChar = ggaSentence[0];
            string withoutBegin = ggaSentence.StartsWith("$") ? ggaSentence.Substring(1) : ggaSentence;
            asteriskPos = withoutBegin.LastIndexOf('*');
            if (asteriskPos >= 0)
                withoutBegin = withoutBegin.Substring(0, asteriskPos);

            string[] fields = withoutBegin.Split(',');

            if (fields.Length > 1)
                fields[1] = qualityValue;

            string newMessageWithoutAsterisk = string.Join(",", fields);

            // NMEA checksum: the XOR of every character between $ and *, printed as two uppercase
            // hex digits. Example: the XOR of "AB" is 0x41 ^ 0x42 = 0x03, printed 03.
            byte checksum = 0;
            foreach (char c in newMessageWithoutAsterisk)
                checksum ^= (byte)c;

            // Mirrors the input's formatting: if the input had " * " before the checksum, so does
            // the output.
            bool spaces = inputNmea.Contains(" * ");

            string result = spaces
                ? $"{beginChar}{newMessageWithoutAsterisk} * {checksum:X2}"
                : $"{beginChar}{newMessageWithoutAsterisk}*{checksum:X2}";

            return result;
        }
        /// <summary>
        /// Sends a GGA sentence back over this device's connection, adding CR LF if it is missing.
        /// The send runs as a fire-and-forget task, so the method returns before the data goes out
        /// and failures only reach the console. Nothing is sent while the connection is absent or
        /// closed.
        /// </summary>
        public void SendGgaToConnection(string ggaSentence)
        {
            try
            {
                if (Connection != null && Connection.IsConnected)
                {
                    string cleanSentence = ggaSentence.EndsWith("\r\n") ? ggaSentence : ggaSentence + "\r\n";
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(cleanSentence);

                    Task.Run(async () =>
                    {
                        try
                        {
                            await Connection.SendAsync(data);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"❌ RTK: Ошибка отправки GGA: {ex.Message}");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ RTK: Ошибка в SendGgaToConnection: {ex.Message}");
            }
        }

        /// <summary>
        /// Appends a space and parameters.ToString() when parameters are given, and ends the text
        /// with CR LF. Example: command "LOG" with parameters 5 sends "LOG 5\r\n". Success means at
        /// least one byte was sent; an exception sets the Error status and returns false.
        /// </summary>
        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            if (!IsConnected || Connection == null)
                return false;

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
        /// Sends the bytes as they are and ignores parameters. This overload checks the
        /// connection's IsConnected, not the device's, and returns true once the send completes.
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

        #region Events

        /// <summary>
        /// ProcessRtkData raises each event only after the converter and the transformer have
        /// received the parameters.
        /// </summary>
        public event EventHandler<HelmertParameters> HelmertParametersReceived;
        public event EventHandler<MolodenskiBadekasParameters> MolodenskiParametersReceived;
        public event EventHandler<EllipsoidalGridResiduals> EllipsoidalGridResidualsReceived;
        public event EventHandler<PlaneGridResiduals> PlaneGridResidualsReceived;
        public event EventHandler<ProjectionParameters> ProjectionParametersReceived;

        protected virtual void OnHelmertParametersReceived(HelmertParameters parameters)
        {
            HelmertParametersReceived?.Invoke(this, parameters);
        }

        protected virtual void OnMolodenskiParametersReceived(MolodenskiBadekasParameters parameters)
        {
            MolodenskiParametersReceived?.Invoke(this, parameters);
        }

        protected virtual void OnEllipsoidalGridResidualsReceived(EllipsoidalGridResiduals residuals)
        {
            EllipsoidalGridResidualsReceived?.Invoke(this, residuals);
        }

        protected virtual void OnPlaneGridResidualsReceived(PlaneGridResiduals residuals)
        {
            PlaneGridResidualsReceived?.Invoke(this, residuals);
        }

        protected virtual void OnProjectionParametersReceived(ProjectionParameters parameters)
        {
            ProjectionParametersReceived?.Invoke(this, parameters);
        }
        #endregion

        /// <summary>
        /// Log writes take _logLock and send I/O errors to the debug output, so logging never
        /// interrupts parsing.
        /// </summary>
        private void WriteLogHeader()
        {
            lock (_logLock)
            {
                try
                {
                    string header = "═══════════════════════════════════════════════════════════" + Environment.NewLine +
                                   $"  RTCM LOG - Device: {DeviceId}" + Environment.NewLine +
                                   $"  Started: {DateTime.Now:yyyy-MM-dd HH:mm:ss}" + Environment.NewLine +
                                   "═══════════════════════════════════════════════════════════" + Environment.NewLine + Environment.NewLine;

                    File.AppendAllText(_rtcmLogPath, header);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"❌ Ошибка записи заголовка лога: {ex.Message}");
                }
            }
        }

        private void WriteToLog(string message)
        {
            lock (_logLock)
            {
                try
                {
                    File.AppendAllText(_rtcmLogPath, message);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"❌ Ошибка записи в лог: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Обрабатывает входящие RTCM сообщения
        /// </summary>
        private void ProcessRtkData(byte[] data)
        {
            // Receives only complete frames. Anything not starting with 0xD3, or numbered outside
            // 1021 to 1027, is ignored before logging, so the log records only datum and
            // projection messages.
            if (data == null || data.Length == 0 || data[0] != 0xD3)
                return;

            int messageNumber = _rtcmParser.ExtractMessageNumber(data);

            if (messageNumber < 1021 || messageNumber > 1027)
                return;

            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // Example log line: the timestamp followed by "| RTCM Message 1025 | 40 bytes".
            WriteToLog($"{timestamp} | RTCM Message {messageNumber} | {data.Length} bytes{Environment.NewLine}");

            object parsedParams = _rtcmParser.ParseMessage(data);

            // A failed parse writes PARSE FAILED and a blank line; the parser reports the cause
            // only to the debug output.
            if (parsedParams == null)
            {
                Debug.WriteLine($"❌ RTCM: Не удалось распарсить сообщение {messageNumber}");
                WriteToLog("  ❌ PARSE FAILED" + Environment.NewLine + Environment.NewLine);
                return;
            }

            if (messageNumber == 1021)
            {
                string fullHex = BitConverter.ToString(data).Replace("-", " ");
                Debug.WriteLine("FULL 1021 HEX: " + fullHex);
            }

            // Dispatches on the runtime type; ProjectionParameters covers 1025, 1026 and 1027.
            // Each case updates the converter, then the transformer, then raises the event, so
            // handlers run after both hold the new parameters.
            switch (parsedParams)
            {
                case HelmertParameters helmertParams:
                    _wktConverter.UpdateHelmert(helmertParams);
                    _rtcmTransformer.UpdateHelmertParameters(helmertParams);
                    OnHelmertParametersReceived(helmertParams);
                    break;

                case MolodenskiBadekasParameters molodenskiParams:
                    _wktConverter.UpdateMolodenskiBadekas(molodenskiParams);
                    _rtcmTransformer.UpdateMolodenskiBadekasParameters(molodenskiParams);
                    OnMolodenskiParametersReceived(molodenskiParams);
                    break;

                case EllipsoidalGridResiduals ellipsoidalGridResiduals:
                    _wktConverter.UpdateEllipsoidalGrid(ellipsoidalGridResiduals);
                    _rtcmTransformer.UpdateEllipsoidalGridResiduals(ellipsoidalGridResiduals);
                    OnEllipsoidalGridResidualsReceived(ellipsoidalGridResiduals);
                    break;

                case PlaneGridResiduals planeGridResiduals:
                    _wktConverter.UpdatePlaneGrid(planeGridResiduals);
                    _rtcmTransformer.UpdatePlaneGridResiduals(planeGridResiduals);
                    OnPlaneGridResidualsReceived(planeGridResiduals);
                    break;

                case ProjectionParameters projectionParams:
                    _wktConverter.UpdateProjection(projectionParams);
                    _rtcmTransformer.UpdateProjectionParameters(projectionParams);
                    OnProjectionParametersReceived(projectionParams);
                    break;
            }

            // The blank line separates log entries.
            WriteToLog(Environment.NewLine);
        }

        // Expose WKT and PROJ providers
        public string GetWkt2() => _wktConverter.CurrentWkt2;
        /// <summary>
        /// Pass-throughs to the converter's current state; what they return before enough
        /// parameters have arrived depends on the converter.
        /// </summary>
        public string GetProj() => _wktConverter.CurrentProj;
        public bool IsCrsReady => _wktConverter.IsReady;

        private void LogHelmertParameters(HelmertParameters p, string timestamp)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("  Type: Helmert / Abridged Molodenski Transformation (1021)");
            sb.AppendLine($"  System ID: {p.SystemId}");
            sb.AppendLine($"  Source: {p.SourceName} → Target: {p.TargetName}");
            sb.AppendLine($"  Translations (m):");
            sb.AppendLine($"    ΔX = {p.DeltaX:F4}");
            sb.AppendLine($"    ΔY = {p.DeltaY:F4}");
            sb.AppendLine($"    ΔZ = {p.DeltaZ:F4}");
            sb.AppendLine($"  Rotations (arcsec):");
            sb.AppendLine($"    RX = {p.RotationX:F6}");
            sb.AppendLine($"    RY = {p.RotationY:F6}");
            sb.AppendLine($"    RZ = {p.RotationZ:F6}");
            sb.AppendLine($"  Scale Correction: {p.ScaleCorrection:F2} ppm");
            sb.AppendLine($"  Source Ellipsoid: a={p.SourceSemiMajorAxis:F3}m, b={p.SourceSemiMinorAxis:F3}m");
            sb.AppendLine($"  Target Ellipsoid: a={p.TargetSemiMajorAxis:F3}m, b={p.TargetSemiMinorAxis:F3}m");
            sb.AppendLine($"  Computation Indicator: {p.ComputationIndicator}");
            sb.AppendLine($"  Height Indicator: {p.HeightIndicator}");
            sb.AppendLine($"  Quality: H={p.HorizontalQuality}, V={p.VerticalQuality}");

            WriteToLog(sb.ToString());
        }

        private void LogMolodenskiParameters(MolodenskiBadekasParameters p, string timestamp)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("  Type: Molodenski-Badekas Transformation (1022)");
            sb.AppendLine($"  System ID: {p.SystemId}");
            sb.AppendLine($"  Source: {p.SourceName} → Target: {p.TargetName}");
            sb.AppendLine($"  Rotation Origin Point (m):");
            sb.AppendLine($"    X0 = {p.RotationPointX:F3}");
            sb.AppendLine($"    Y0 = {p.RotationPointY:F3}");
            sb.AppendLine($"    Z0 = {p.RotationPointZ:F3}");
            sb.AppendLine($"  Translations (m):");
            sb.AppendLine($"    ΔX = {p.DeltaX:F4}");
            sb.AppendLine($"    ΔY = {p.DeltaY:F4}");
            sb.AppendLine($"    ΔZ = {p.DeltaZ:F4}");
            sb.AppendLine($"  Rotations (arcsec):");
            sb.AppendLine($"    RX = {p.RotationX:F6}");
            sb.AppendLine($"    RY = {p.RotationY:F6}");
            sb.AppendLine($"    RZ = {p.RotationZ:F6}");
            sb.AppendLine($"  Scale Correction: {p.ScaleCorrection:F2} ppm");

            WriteToLog(sb.ToString());
        }

        /// <summary>
        /// Origin values are multiplied back by 1e11, so the log shows them in raw units. At most
        /// 10 points are listed, so a 16-point grid ends with "... and 6 more points".
        /// </summary>
        private void LogEllipsoidalGridResiduals(EllipsoidalGridResiduals grid, string timestamp)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("  Type: Ellipsoidal Grid Residuals (1023)");
            sb.AppendLine($"  System ID: {grid.SystemId}");
            sb.AppendLine($"  Has Horizontal: {grid.HasHorizontalShifts}, Has Vertical: {grid.HasVerticalShifts}");
            sb.AppendLine($"  Origin: φ={grid.OriginLatitude * 1e11:F1}e-11°, λ={grid.OriginLongitude * 1e11:F1}e-11°");
            sb.AppendLine($"  Grid Points: {grid.Points.Count}");

            int maxPointsToShow = Math.Min(grid.Points.Count, 10);
            for (int i = 0; i < maxPointsToShow; i++)
            {
                var point = grid.Points[i];
                sb.AppendLine($"    [{i}] Δφ={point.LatitudeResidual:F4}″ Δλ={point.LongitudeResidual:F4}″ ΔH={point.HeightResidual:F4}m");
            }

            if (grid.Points.Count > maxPointsToShow)
                sb.AppendLine($"    ... and {grid.Points.Count - maxPointsToShow} more points");

            WriteToLog(sb.ToString());
        }

        private void LogPlaneGridResiduals(PlaneGridResiduals grid, string timestamp)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("  Type: Plane Grid Residuals (1024)");
            sb.AppendLine($"  System ID: {grid.SystemId}");
            sb.AppendLine($"  Has Horizontal: {grid.HasHorizontalShifts}, Has Vertical: {grid.HasVerticalShifts}");
            sb.AppendLine($"  Origin: N={grid.OriginNorthing:F3}m, E={grid.OriginEasting:F3}m");
            sb.AppendLine($"  Grid Points: {grid.Points.Count}");

            int maxPointsToShow = Math.Min(grid.Points.Count, 10);
            for (int i = 0; i < maxPointsToShow; i++)
            {
                var point = grid.Points[i];
                sb.AppendLine($"    [{i}] ΔN={point.NorthingResidual:F4}m ΔE={point.EastingResidual:F4}m ΔH={point.HeightResidual:F4}m");
            }

            if (grid.Points.Count > maxPointsToShow)
                sb.AppendLine($"    ... and {grid.Points.Count - maxPointsToShow} more points");

            WriteToLog(sb.ToString());
        }

        /// <summary>
        /// ProjectionParameters holds 1025, 1026 and 1027 alike, so the extra block depends on
        /// which fields are non-zero. If both standard parallels are non-zero, the LCC2SP lines are
        /// written; otherwise a non-zero azimuth or grid angle gives the Oblique Mercator lines;
        /// otherwise no extra block appears.
        /// </summary>
        private void LogProjectionParameters(ProjectionParameters p, string timestamp)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"  Type: Projection Type {p.ProjectionType}");
            sb.AppendLine($"  System ID: {p.SystemId}");
            sb.AppendLine($"  Origin: φ0={p.OriginLatitude:F9}°, λ0={p.OriginLongitude:F9}°");
            sb.AppendLine($"  False Easting: {p.FalseEasting:F3}m");
            sb.AppendLine($"  False Northing: {p.FalseNorthing:F3}m");

            if (p.StandardParallel1 != 0 && p.StandardParallel2 != 0)
            {
                sb.AppendLine($"  Type: LCC2SP (1026)");
                sb.AppendLine($"  Standard Parallels: φ1={p.StandardParallel1:F9}°, φ2={p.StandardParallel2:F9}°");
            }
            else if (p.AzimuthInitialLine != 0 || p.RectifiedGridAngle != 0)
            {
                sb.AppendLine($"  Type: Oblique Mercator (1027)");
                sb.AppendLine($"  Azimuth: {p.AzimuthInitialLine:F9}°");
                sb.AppendLine($"  Rectified Grid Angle: {p.RectifiedGridAngle:F9}°");
                sb.AppendLine($"  Scale Factor: {p.ScaleFactor:F9}");
            }

            WriteToLog(sb.ToString());
        }

        /// <summary>
        /// Получить путь к файлу с логами
        /// </summary>
        public string GetLogFilePath()
        {
            return _rtcmLogPath;
        }

        /// <summary>
        /// Получить статистику парсинга сообщений
        /// </summary>
        public string GetParsingStatistics()
        {
            // Lists the parser's counters, one line per message number, in the dictionary's
            // enumeration order.
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"RTCM Parser Statistics:");
            sb.AppendLine($"  Total messages parsed: {_rtcmParser.MessagesParsed}");
            sb.AppendLine($"  Messages by type:");

            foreach (var kvp in _rtcmParser.MessageStats)
            {
                sb.AppendLine($"    {kvp.Key}: {kvp.Value}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Очистить статистику парсинга и пересоздать парсер
        /// </summary>
        public void ResetStatistics()
        {
            // Clearing touches only the old parser; the new instance starts with MessagesParsed 0
            // and empty stats.
            _rtcmParser.MessageStats.Clear();
            // Пересоздаем парсер для сброса счетчиков
            _rtcmParser = new RtcmParser();
        }
    }

    // Device Settings
    public class DeviceSettings
    {
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public ConnectionType ConnectionType { get; set; }
        /// <summary>
        /// The constructor sets it, so it is not null after construction. Values are plain objects,
        /// so after a JSON round trip numbers come back as long or double and nested objects as
        /// JSON objects, not their original types.
        /// </summary>
        public Dictionary<string, object> ConnectionParameters { get; set; }
        public bool AutoConnect { get; set; }
        public DateTime LastConnected { get; set; }

        public DeviceSettings()
        {
            ConnectionParameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Replaces %AppData%\TelteVio\device_settings.json with the whole list, using camelCase
        /// property names. Errors show a message box instead of throwing.
        /// </summary>
        public static void SaveSettings(List<DeviceSettings> settings)
        {
            try
            {
                string appDataFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteVio");
                Directory.CreateDirectory(appDataFolder);
                string filePath = Path.Combine(appDataFolder, "device_settings.json");

                // Produces indented camelCase output without type names; reference loops are
                // skipped instead of throwing.
                var serializerSettings = new JsonSerializerSettings
                {
                    Formatting = Formatting.Indented,
                    ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                    },
                    TypeNameHandling = TypeNameHandling.None,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(settings, serializerSettings);
                // WriteAllText replaces the whole file, so the list passed in becomes the complete
                // stored set.
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Ошибка: {ex.Message}");
            }
        }

        public static List<DeviceSettings> LoadSettings()
        {
            try
            {
                string appDataFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "TelteVio");

                string filePath = Path.Combine(appDataFolder, "device_settings.json");

                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);

                    // Deserialised with default settings. Newtonsoft matches property names
                    // without regard to case, so the camelCase file maps back onto these
                    // properties. A file containing null gives an empty list.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<DeviceSettings>>(json)
                           ?? new List<DeviceSettings>();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Ошибка загрузки: {ex.Message}");
            }
            // A missing file or a load error also gives an empty list, so callers never receive
            // null.
            return new List<DeviceSettings>();
        }
    }
}
