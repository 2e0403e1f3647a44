/*
 * Drives a GNSS receiver over a device connection: it frames and sends text commands, gathers
 * incoming text into a buffer, and hands each complete CR LF line to a shared NMEA parser. Sending
 * a text command marks a reply as pending. A received line containing "ok" clears that mark,
 * raises AntennaResponseReceived for the three antenna replies and notifies the bound RTK device.
 * GGA lines are forwarded to that RTK device, which is bound at construction from the connected
 * RTK devices or later from the first RTK device that connects. Initialization sends four queries
 * in a fixed order with pauses between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    public class UniversalGnss : BaseDevice
    {
        /// <summary>
        /// Static, so one parser instance is shared by every UniversalGnss and receives lines from
        /// all of them.
        /// </summary>
        private static readonly NmeaDataProcessor _nmeaProcessor = new NmeaDataProcessor();
        /// <summary>
        /// Created stopped in the constructor; StartBatteryMonitoring and StopBatteryMonitoring
        /// change its schedule, and isTimerRunning records which state it is in.
        /// </summary>
        private Timer? batteryTimer;
        /// <summary>
        /// Raised in ProcessDataBuffer when an acknowledged line matches setAntennaHeight,ok,
        /// ANTENNADELTAHEN or INS SLANTMEAS,response: OK; a line matching several of them raises it
        /// once per match.
        /// </summary>
        public event Action? AntennaResponseReceived; // Новое событие
        /// <summary>
        /// Receives GGA lines and the sent and acknowledged notifications; stays null until an RTK
        /// device is found, connects or is set.
        /// </summary>
        public UniversalRTK? RtkDevice { get; set; }

        /// <summary>
        /// Holds received text not yet split into complete lines; every access locks on the builder
        /// itself.
        /// </summary>
        private readonly StringBuilder _dataBuffer = new StringBuilder();
        /// <summary>
        /// Lets one ProcessDataBuffer pass run at a time, so overlapping receive events cannot read
        /// and remove the same lines twice.
        /// </summary>
        private readonly SemaphoreSlim _bufferSemaphore = new SemaphoreSlim(1, 1);
        private bool isTimerRunning = false;

        // Поля для отслеживания ответа
        private bool _isAwaitingAck = false;
        /// <summary>
        /// Set to the text before the first comma of the last sent text command and cleared on
        /// acknowledgement; the acknowledgement check in ProcessDataBuffer reads only
        /// _isAwaitingAck.
        /// </summary>
        private string? _expectedCommand = null;
        /// <summary>
        /// Guards the writes to _isAwaitingAck and _expectedCommand.
        /// </summary>
        private readonly object _ackLock = new object();

        /// <summary>
        /// The third extra parameter, when at least three are passed, selects the protocol stored
        /// in GNSS_ver_data; a null there or fewer parameters leaves "NMEA".
        /// </summary>
        public UniversalGnss(DeviceConnection connection, params object[] additionalParams)
        {
            // The id is "GNSS_" plus the first eight characters of a new GUID, for example
            // GNSS_3f2a9c10.
            DeviceId = $"GNSS_{Guid.NewGuid().ToString().Substring(0, 8)}";
            DeviceType = "GNSS";

            string protocol = "NMEA";
            if (additionalParams is { Length: > 2 })
            {
                protocol = additionalParams[2]?.ToString() ?? "NMEA";
            }

            GNSS_ver_data.protocol = protocol;
            // With due time and period both Infinite the timer does not fire until
            // StartBatteryMonitoring reschedules it.
            batteryTimer = new Timer(BatteryTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            InitializeConnection(connection);
            DataReceived += OnGnssDataReceived;

            // Binding happens now for RTK devices that are already connected, and through the
            // DeviceConnected subscription for ones that connect later.
            FindAndBindRtkDevice();
            DeviceManager.Instance.DeviceConnected += OnDeviceConnected;
        }

        protected override async Task InitializeDeviceAsync()
        {
            // SendCommandAsync returns once the bytes are sent and does not wait for a reply, so
            // these delays (2 s first, then 3 s between) are the only spacing between the four
            // queries.
            await Task.Delay(2000);
            await get_features();
            await Task.Delay(3000);
            await gps_ver();
            await Task.Delay(3000);
            await GPSver();
            await Task.Delay(3000);
            await get_antenna();
        }

        private void OnDeviceConnected(object? sender, IDevice device)
        {
            // Only the first RTK device to connect is bound while RtkDevice is null; binding is
            // two-way, since the RTK device also gets a reference back to this GNSS.
            if (device is UniversalRTK rtkDevice && RtkDevice == null)
            {
                RtkDevice = rtkDevice;
                rtkDevice.SetGnssDevice(this);
            }
        }

        private void FindAndBindRtkDevice()
        {
            var deviceManager = DeviceManager.Instance;
            var connectedRtkDevices = deviceManager.GetDevicesByType("RTK")
                                                   .Where(d => d.IsConnected && d is UniversalRTK)
                                                   .Cast<UniversalRTK>()
                                                   .ToList();

            // The loop breaks after its first item, so only the first connected UniversalRTK in
            // the list is bound; with none, RtkDevice keeps its current value.
            foreach (var rtkDevice in connectedRtkDevices)
            {
                RtkDevice = rtkDevice;
                rtkDevice.SetGnssDevice(this);
                break;
            }
        }

        /// <summary>
        /// Unlike the automatic binding, this sets only the GNSS side and does not call
        /// SetGnssDevice on the RTK device.
        /// </summary>
        public void SetRtkDevice(UniversalRTK rtkDevice)
        {
            RtkDevice = rtkDevice;
        }

        public override async Task<bool> SendCommandAsync(string command, object? parameters = null)
        {
            // With no connection or a closed one nothing is sent, the pending-reply state is
            // untouched and the result is false.
            if (Connection != null && Connection.IsConnected)
            {
                // Frame is three zero bytes, the ASCII command, then CR LF: "$GPSver*25" becomes
                // 00 00 00, its 10 characters and 0D 0A, 15 bytes in all. Encoding.ASCII turns
                // non-ASCII characters into '?'.
                byte[] nullPrefix = new byte[] { 0x00, 0x00, 0x00 };
                byte[] commandBody = Encoding.ASCII.GetBytes(command);
                byte[] crlf = new byte[] { 0x0D, 0x0A };
                byte[] fullCommand = new byte[nullPrefix.Length + commandBody.Length + crlf.Length];
                Array.Copy(nullPrefix, 0, fullCommand, 0, nullPrefix.Length);
                Array.Copy(commandBody, 0, fullCommand, nullPrefix.Length, commandBody.Length);
                Array.Copy(crlf, 0, fullCommand, nullPrefix.Length + commandBody.Length, crlf.Length);

                await Connection.SendAsync(fullCommand);

                Console.WriteLine($"✅ Команда отправлена: {command}");

                lock (_ackLock)
                {
                    _isAwaitingAck = true;
                    // For "$set_INS_AntennaHeight,2.000*56" the stored prefix is
                    // "$set_INS_AntennaHeight"; a command without a comma is stored whole.
                    _expectedCommand = command?.Split(',')[0]; // Простая эвристика: берём первую часть как ожидаемый префикс
                }

                // Paired with CommandWasAcknowledged in ProcessDataBuffer, so the RTK device sees
                // each send and each acknowledgement.
                RtkDevice?.CommandWasSent();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the bytes exactly as given: no zero prefix, no CR LF, no pending-reply mark and no
        /// RTK notification.
        /// </summary>
        public override async Task<bool> SendCommandAsync(byte[] command, object? parameters = null)
        {
            if (Connection != null && Connection.IsConnected)
            {
                await Connection.SendAsync(command);
                return true;
            }
            return false;
        }

        private void OnGnssDataReceived(object? sender, DeviceDataReceivedEventArgs e)
        {
            // Appends under the builder lock, then starts a pass; ProcessDataBuffer is async void,
            // so this handler returns without waiting for parsing.
            lock (_dataBuffer)
                _dataBuffer.Append(e.Data);
            ProcessDataBuffer();
        }

        /// <summary>
        /// Подставляет время из входной команды $GNGGA в фиксированную строку $GNGGA,
        /// оставляя остальную её часть неизменной, и пересчитывает чек-сумму.
        /// </summary>
        /// <param name="inputNmea">Входная строка в формате NMEA.</param>
        /// <returns>Строка NMEA с подставленным временем и пересчитанной чек-суммой.</returns>
        public static string FixNmeaCoordinatesAndChecksum(string inputNmea)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(inputNmea))
                return inputNmea;

            // 1. Фиксированная строка GNGGA
            string newGnRoverGgaSentence = "$GNGGA,083639.00,5533.52446,N,03716.73082,E,4,31,0.5,20.000,M,0.0000,M,4.0,5*5D";

            // 2. Получаем данные времени из входной строки
            string inputTimeData = "";
            // Only the time is taken from the input: a leading '$' and everything from the last
            // '*' are dropped, then field 1 after splitting on commas, so
            // "$GNGGA,101500.00,...*4A" gives "101500.00"; input with no comma leaves it empty.
            string inputBody = inputNmea.StartsWith("$") ? inputNmea.Substring(1) : inputNmea;
            int inputChecksumIndex = inputBody.LastIndexOf('*');
            if (inputChecksumIndex >= 0)
                inputBody = inputBody.Substring(0, inputChecksumIndex);
            string[] inputParts = inputBody.Split(',');
            if (inputParts.Length > 1)
                inputTimeData = inputParts[1];

            // 3. Создаем модифицированную строку GNGGA, заменяя только время
            string modifiedGgaBody = newGnRoverGgaSentence.StartsWith("$") ? newGnRoverGgaSentence.Substring(1) : newGnRoverGgaSentence;
            int checksumIndex1 = modifiedGgaBody.LastIndexOf('*');
            if (checksumIndex1 >= 0)
                modifiedGgaBody = modifiedGgaBody.Substring(0, checksumIndex1);

            string[] ggaParts = modifiedGgaBody.Split(',');
            if (ggaParts.Length > 1)
                ggaParts[1] = inputTimeData; // Заменяем только время, координаты остаются как есть

            string recalculatedSentence = string.Join(",", ggaParts);

            // 4. Пересчитываем чек-сумму NMEA
            byte checksumValue = 0;
            // The checksum is the XOR of every character between '$' and '*', written as two
            // upper-case hex digits.
            foreach (char c in recalculatedSentence)
            {
                checksumValue ^= (byte)c;
            }

            // 5. Возвращаем строку с новой чек-суммой
            bool hasSpacesAroundAsterisk = inputNmea.Contains(" * ");
            string result;
            if (hasSpacesAroundAsterisk)
            {
                result = $"${recalculatedSentence} * {checksumValue:X2}";
            }
            else
            {
                result = $"${recalculatedSentence}*{checksumValue:X2}";
            }

            // Возвращаем модифицированную строку GNGGA
            return result;
        }

        /// <summary>
        /// Called on every received chunk. Only complete lines ending in CR LF are handled; any
        /// trailing partial line stays in _dataBuffer until a later chunk completes it. Passes run
        /// one at a time, and a pass removes only what it has read. Any exception discards the
        /// whole buffer, including unread lines.
        /// </summary>
        private async void ProcessDataBuffer()
        {
            await _bufferSemaphore.WaitAsync();
            try
            {
                string buffer;
                lock (_dataBuffer)
                    buffer = _dataBuffer.ToString();
                int startIndex = 0;

                while (startIndex < buffer.Length)
                {
                    // For "A\r\nB\r\nC" the loop reads "A" and "B", stops at "C" with startIndex
                    // 6, and 6 characters are removed, leaving "C" for the next pass.
                    int endIndex = buffer.IndexOf("\r\n", startIndex);
                    if (endIndex == -1)
                    {
                        // Неполное сообщение, ждём следующую порцию
                        break;
                    }

                    string line = buffer.Substring(startIndex, endIndex - startIndex);

                    // Передаем данные в парсер
                    await _nmeaProcessor.ParseNmeaSentence(line);

                    // Any line containing "GGA" anywhere is forwarded whole, checksum included,
                    // without its CR LF.
                    if (line.Contains("GGA"))
                    {
                        RtkDevice?.SendGgaToConnection(line);
                    }

                    // Проверка ответа на команду
                    if (_isAwaitingAck && line.IndexOf("ok", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (line.Contains("setAntennaHeight,ok"))
                        {
                            AntennaResponseReceived?.Invoke();
                            Console.WriteLine($"получил setAntennaHeight,ok");
                        }
                        if ((line.IndexOf("ANTENNADELTAHEN", StringComparison.OrdinalIgnoreCase) >= 0))
                        {
                            AntennaResponseReceived?.Invoke();
                            Console.WriteLine($"получил ANTENNADELTAHEN");
                        }
                        if ((line.IndexOf("INS SLANTMEAS,response: OK", StringComparison.OrdinalIgnoreCase) >= 0))
                        {
                            AntennaResponseReceived?.Invoke();
                            Console.WriteLine($"получил INS SLANTMEAS");
                        }
                        lock (_ackLock)
                        {
                            _isAwaitingAck = false;
                            _expectedCommand = null;
                        }

                        RtkDevice?.CommandWasAcknowledged();
                    }

                    startIndex = endIndex + 2; // Пропускаем "\r\n"
                }

                // Удаляем обработанные данные
                lock (_dataBuffer)
                {
                    // When every line was complete, startIndex equals buffer.Length and the whole
                    // snapshot is removed; at most the snapshot's length is removed, so text that
                    // arrived during the pass survives.
                    if (startIndex < buffer.Length)
                        _dataBuffer.Remove(0, startIndex);
                    else
                        _dataBuffer.Remove(0, buffer.Length);
                }
            }
            catch (Exception)
            {
                lock (_dataBuffer)
                    _dataBuffer.Clear(); // Очищаем буфер при ошибке
            }
            finally
            {
                _bufferSemaphore.Release();
            }
        }

        private bool IsValidNmeaSentence(string sentence)
        {
            // True for text that starts with '$' and has a '*' after its first character; the
            // checksum value is not checked.
            return !string.IsNullOrEmpty(sentence) &&
                   sentence.StartsWith("$") &&
                   sentence.IndexOf('*') > 0;
        }

        // === МЕТОДЫ УПРАВЛЕНИЯ ЛАЗЕРНЫМ ДАЛЬНОМЕРОМ ===
        public async Task Laser_ON()
        {
            // Laser commands carry fixed checksums and use the text send path, so each one marks a
            // reply as pending.
            await SendCommandAsync("$laser,1*74");
        }

        public async Task Laser_OFF()
        {
            await SendCommandAsync("$laser,2*77");
        }

        public async Task Laser_Mesure()
        {
            await SendCommandAsync("$laser,5*70");
        }
        // === МЕТОДЫ УПРАВЛЕНИЯ ЛАЗЕРНЫМ ДАЛЬНОМЕРОМ ===

        // === МЕТОДЫ USB-ДАТЧИКА ===
        public async Task get_antenna()
        {
            await SendCommandAsync("$get_antenna*56");
        }
        // === МЕТОДЫ USB-ДАТЧИКА ===


        // === GNSS ===
        public async Task versiona()
        {
            // Unlike the '$' commands, VERSIONA and the '#GET' queries are sent without a checksum
            // field.
            await SendCommandAsync($"VERSIONA");
        }

        public async Task gps_ver()
        {
            await SendCommandAsync("$gps,ver*29");
        }
        public async Task GPSver()
        {
            await SendCommandAsync("$GPSver*25");
        }

        public async Task get_features()
        {
            await SendCommandAsync("$get_features*2E");
        }
        public async Task get_source()
        {
            await SendCommandAsync("#GET,POWER.SOURCE");
        }
        public async Task get_bat()
        {
            await SendCommandAsync("#GET,POWER.BATTERYLEVEL");
        }
        public async Task get_BASE_INFO()
        {
            await SendCommandAsync("#GET,STATE,BASE_INFO");
        }
        // === GNSS ===

        /// <summary>
        /// Отправляет команду установки антенной высоты, например "$set_INS_AntennaHeight,2.000*56".
        /// </summary>
        /// <param name="height">Высота в метрах</param>
        public async Task SetAntennaHeight(double height)
        {
            var commandBase = "$set_INS_AntennaHeight";
            // F3 gives three decimals with a dot whatever the culture, e.g. 2 becomes "2.000".
            var commandWithoutChecksum = FormattableString.Invariant($"{commandBase},{height:F3}");

            // NMEA checksum: the characters between '$' and '*'.
            string checksum = CalculateChecksum(commandWithoutChecksum.Substring(1));
            // Appends '*' and the two hex digits; SendCommandAsync then adds the zero prefix and
            // CR LF.
            await SendCommandAsync(commandWithoutChecksum  + "*" + checksum);
        }

        /// <summary>
        /// Отправляет команду установки антенной высоты, например "CONFIG ANTENNADELTAHEN 2.000".
        /// </summary>
        /// <param name="height">Высота в метрах</param>
        public async Task SetAntennaHeight_unicore(double height)
        {
            var commandBase = "CONFIG ANTENNADELTAHEN ";
            // No checksum is added; the invariant three-decimal format turns 1.5 into "CONFIG
            // ANTENNADELTAHEN 1.500", and ProcessDataBuffer recognizes the reply by
            // ANTENNADELTAHEN.
            var commandWithoutChecksum = FormattableString.Invariant($"{commandBase}{height:F3}");

            await SendCommandAsync(commandWithoutChecksum);
        }

        public async Task SLANTMEAS_unicore()
        {
            // Its reply is recognized in ProcessDataBuffer by "INS SLANTMEAS,response: OK".
            await SendCommandAsync($"CONFIG INS SLANTMEAS");
        }

        // Метод для расчёта чек-суммы
        private string CalculateChecksum(string command)
        {
            // XOR of each character cast to a byte; for "AB", 0x41 ^ 0x42 = 0x03, returned as
            // "03".
            byte checksum = 0;
            foreach (char c in command)
            {
                checksum ^= (byte)c; // Генерация NMEA чек-суммы по всем символам строки
            }
            return checksum.ToString("X2"); // Hex
        }

        public void StartBatteryMonitoring()
        {
            // Calling it again while running does nothing; starting fires the callback at once and
            // then every 30 seconds.
            if (!isTimerRunning)
            {
                batteryTimer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(30));
                isTimerRunning = true;
            }
        }

        public void StopBatteryMonitoring()
        {
            if (isTimerRunning)
            {
                // -1 is Timeout.Infinite, which stops further callbacks while keeping the timer
                // for a later start.
                batteryTimer.Change(-1, -1);
                isTimerRunning = false;
            }
        }

        private async void BatteryTimerCallback(object? state)
        {
            try
            {
                if (IsConnected)
                {
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
