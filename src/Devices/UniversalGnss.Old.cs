/*
 * Talks to a GNSS receiver over a byte connection. Outgoing text commands are framed with three
 * zero bytes and CR LF, and each one marks the device as waiting for an acknowledgement. Incoming
 * text is accumulated, split at CR LF into NMEA-style sentences and fed to a processor shared by
 * all instances. While a command is pending, a sentence containing "ok" clears the pending state
 * and notifies the bound UniversalRTK; a "setAntennaHeight,ok" reply also raises
 * AntennaResponseReceived. The RTK link is made at construction from RTK devices that are already
 * connected, or later when the device manager reports a newly connected RTK.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Globalization;


namespace TelteVio.Devices
{
    public class UniversalGnss : BaseDevice
    {
        /// <summary>
        /// Accumulates received text between processing runs and also serves as the lock object for
        /// every append, snapshot, removal and clear of itself in this class.
        /// </summary>
        private readonly System.Text.StringBuilder _dataBuffer = new System.Text.StringBuilder();
        /// <summary>
        /// Initial and maximum count of one, so only one ProcessDataBuffer run parses at a time;
        /// later runs wait asynchronously and then pick up whatever text is still left in the
        /// buffer.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _bufferSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        public UniversalRTK RtkDevice { get; set; }



        // Обработчик ответа антенны
        public event Action AntennaResponseReceived;

        /// <summary>
        /// Pending-acknowledgement state: set after each successful string send and cleared when a
        /// later valid sentence contains "ok"; every write to these two fields is made under
        /// _ackLock.
        /// </summary>
        private bool _isAwaitingAck = false;
        private string _expectedCommand = null;
        private readonly object _ackLock = new object();
        /// <summary>
        /// DeviceId takes the first eight characters of a new GUID, e.g. "GNSS_3f2a9c1d". The RTK
        /// search covers devices that are already connected, and the DeviceConnected subscription
        /// covers those that connect after this object exists.
        /// </summary>
        public UniversalGnss(DeviceConnection connection)
        {
            DeviceId = "GNSS_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "GNSS";
            InitializeConnection(connection);

            // Подписываемся на данные GNSS
            DataReceived += OnGnssDataReceived;

            // Пытаемся найти связанное RTK устройство
            FindAndBindRtkDevice();

            // Подписываемся на события других устройств
            DeviceManager.Instance.DeviceConnected += OnDeviceConnected;
        }

        /// <summary>
        /// Sends four queries in a fixed order, with 2 s before the first and 3 s between the
        /// others, so get_antenna goes out about 11 s after start. A send that returns false is
        /// ignored and the sequence continues.
        /// </summary>
        protected override async Task InitializeDeviceAsync()
        {
            await Task.Delay(2000);
            await get_features();
            await Task.Delay(3000);
            await gps_ver();
            await Task.Delay(3000);
            await GPSver();
            await Task.Delay(3000);
            await get_antenna();
        }

        /// <summary>
        /// Binds only the first RTK reported while none is bound and links both ways by handing
        /// this instance to the RTK; a later RTK connection leaves an existing binding unchanged.
        /// </summary>
        private void OnDeviceConnected(object sender, IDevice device)
        {
            if (device is UniversalRTK rtk && RtkDevice == null)
            {
                RtkDevice = rtk;
                rtk.SetGnssDevice(this);
            }
        }

        /// <summary>
        /// Takes the first connected UniversalRTK among the "RTK" devices, in the order the manager
        /// returns them; the break ends the loop after one pass, and with no match RtkDevice is
        /// left as it was.
        /// </summary>
        private void FindAndBindRtkDevice()
        {
            var deviceManager = DeviceManager.Instance;
                var rtkDevices = deviceManager.GetDevicesByType("RTK")
                 .Where(d => d.IsConnected && d is UniversalRTK)
                 .Cast<UniversalRTK>()
                 .ToList();



            foreach (var rtkDevice in rtkDevices)
            {
                RtkDevice = rtkDevice;
                rtkDevice.SetGnssDevice(this);
                break;
            }
        }

        /// <summary>
        /// Sets only this side of the link: unlike the automatic binding, it does not call
        /// SetGnssDevice on the RTK, and it replaces any device already bound, including with null.
        /// </summary>
        public void SetRtkDevice(UniversalRTK rtkDevice)
        {
            RtkDevice = rtkDevice;
        }

        /// <summary>
        /// Frames the command as three zero bytes, the ASCII text and CR LF, so "$GPSver*25" (10
        /// characters) becomes 15 bytes; characters outside ASCII are encoded as '?'. When the
        /// connection is missing or down, nothing is sent, no acknowledgement is awaited and false
        /// is returned.
        /// </summary>
        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            if (Connection != null && Connection.IsConnected)
            {
                // 1. Создаем финальную последовательность байтов
                byte[] nullPrefix = new byte[3]; // Создает массив {0x00, 0x00, 0x00}
                byte[] commandBody = System.Text.Encoding.ASCII.GetBytes(command); // Кодируем тело команды
                byte[] crlf = new byte[] { 0x0D, 0x0A }; // CR + LF

                // 2. Объединяем их в один массив
                byte[] fullCommand = new byte[nullPrefix.Length + commandBody.Length + crlf.Length];
                Array.Copy(nullPrefix, 0, fullCommand, 0, nullPrefix.Length);
                Array.Copy(commandBody, 0, fullCommand, nullPrefix.Length, commandBody.Length);
                Array.Copy(crlf, 0, fullCommand, nullPrefix.Length + commandBody.Length, crlf.Length);

                // 3. Отправляем корректированный массив байтов напрямую в TCP-сокет
                await Connection.SendAsync(fullCommand);
                Console.WriteLine("✅ Команда отправлена: " + command);

                lock (_ackLock)
                {
                    _isAwaitingAck = true;
                    // A command without a comma, such as "$GPSver*25", is stored whole.
                    _expectedCommand = command?.Split(',')[0]; // например, "$laser"
                }

                // Отмечаем, что команда отправлена
                RtkDevice?.CommandWasSent();

                return true;
            }

            return false;
        }



        /// <summary>
        /// Sends the bytes exactly as given, without the zero prefix, the CR LF or the
        /// acknowledgement tracking that the string overload adds.
        /// </summary>
        public override async Task<bool> SendCommandAsync(byte[] command, object parameters = null)
        {

            if (Connection != null && Connection.IsConnected)
            {
                // 3. Отправляем корректированный массив байтов напрямую в TCP-сокет
                await Connection.SendAsync(command);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Each chunk is appended under the buffer lock. ProcessDataBuffer is then started without
        /// being awaited, so this handler returns before parsing finishes.
        /// </summary>
        private void OnGnssDataReceived(object sender, DeviceDataReceivedEventArgs e)
        {

            // Добавляем данные в буфер
            lock (_dataBuffer)
                _dataBuffer.Append(e.Data);

            // Обрабатываем буфер асинхронно, но без блокировки
             ProcessDataBuffer();
        }

        /// <summary>
        /// Works on a snapshot: complete CR LF terminated lines are handled in turn, and at the end
        /// only the consumed prefix is removed, so text appended during parsing waits for the next
        /// run. Example: the snapshot "$A*1\r\n$B" yields the sentence "$A*1", startIndex becomes
        /// 6, and "$B" stays until later data completes it. Any exception empties the whole buffer,
        /// and because the method is async void no caller sees the outcome.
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
                    // Ищем окончание NMEA предложения
                    int endIndex = buffer.IndexOf("\r\n", startIndex);
                    if (endIndex == -1)
                    {
                        // Нет полного предложения в буфере
                        break;
                    }

                    // Извлекаем и парсим предложение
                    string sentence = buffer.Substring(startIndex, endIndex - startIndex);

                    // Blank lines and text that fail the shape check are skipped but still
                    // consumed.
                    if (IsValidNmeaSentence(sentence))
                    {

                        // Parsing comes before the acknowledgement check, so "ok" replies also
                        // reach the shared processor.
                        await _nmeaProcessor.ParseNmeaSentence(sentence);
                        // === Проверка на ответ "ok" для отслеживания подтверждений ===
                        if (_isAwaitingAck && sentence.Contains("ok"))
                        {

                            // The antenna event fires only for this exact reply, while any other
                            // "ok" sentence received during the wait still counts as the
                            // acknowledgement.
                            if (sentence.Contains("setAntennaHeight,ok"))
                            {
                                // Вызываем событие, которое слушает UniversalRTK
                                AntennaResponseReceived?.Invoke();
                                Console.WriteLine("получил setAntennaHeight,ok");

                            }

                            lock (_ackLock)
                            {
                                _isAwaitingAck = false;
                                _expectedCommand = null;
                            }

                            // Уведомляем связанный RTK
                            RtkDevice?.CommandWasAcknowledged();
                        }
                    }


                    // Переходим к следующему предложению
                    startIndex = endIndex + 2; // +2 для пропуска \r\n
                }

                // Удаляем обработанную часть буфера
                lock (_dataBuffer)
                {
                    // startIndex never passes buffer.Length, because each step moves it just past
                    // a found CR LF, so both branches remove exactly the processed prefix of the
                    // snapshot.
                    if (startIndex < buffer.Length)
                        _dataBuffer.Remove(0, startIndex);
                    else
                        _dataBuffer.Remove(0, buffer.Length);
                }
            }
            catch (Exception)
            {
                // Очищаем буфер при ошибке
                lock (_dataBuffer)
                    _dataBuffer.Clear();
            }
            finally
            {
                // Released in finally, so a failed run does not block processing of later data.
                _bufferSemaphore.Release();
            }
        }

        /// <summary>
        /// Checks only the shape: non-empty, starting with '$', and containing '*' after the first
        /// character; the checksum digits are not examined.
        /// </summary>
        private bool IsValidNmeaSentence(string sentence)
        {
            return !string.IsNullOrEmpty(sentence) &&
                   sentence.StartsWith("$") &&
                   sentence.IndexOf('*') > 0;
        }


        /// <summary>
        /// The fixed command strings here already end with their checksum after '*' and are sent
        /// unchanged; only SetAntennaHeight computes one.
        /// </summary>
        public async Task Laser_ON()
        {
            await SendCommandAsync("$laser,1*74", null);
        }

        public async Task Laser_OFF()
        {
            await SendCommandAsync("$laser,2*77", null);
        }

        public async Task Laser_Mesure()
        {
            await SendCommandAsync("$laser,5*70", null);
        }

        /// <summary>
        /// Last query sent during initialization; its reply goes through the same sentence parsing
        /// as all other incoming data.
        /// </summary>
        public async Task get_antenna()
        {
            await SendCommandAsync("$get_antenna*56", null);
        }
        public async Task gps_ver()
        {
            await SendCommandAsync("$gps,ver*29", null);
        }

        public async Task GPSver()
        {
            await SendCommandAsync("$GPSver*25", null);
        }
        public async Task get_features()
        {
            await SendCommandAsync("$get_features*2E", null);
        }
        /// <summary>
        /// The checksum is computed over the already formatted text, so it covers exactly the
        /// characters that are sent before the '*'.
        /// </summary>
        public async Task SetAntennaHeight(double height)
        {
            // Формируем строку-основу: $set_INS_AntennaHeight,1.234
            string commandBase = "$set_INS_AntennaHeight";
            // Height is always written with three decimals, e.g. 1.5 becomes
            // "$set_INS_AntennaHeight,1.500". The format uses the invariant culture, so the
            // decimal separator is always a point.
            string commandWithoutChecksum = string.Format(CultureInfo.InvariantCulture, "{0},{1:F3}", commandBase, height);

            // Вычисляем XOR-сумму
            string checksum = CalculateChecksum(commandWithoutChecksum);

            // Формируем финальную команду и отправляем
            await SendCommandAsync($"{commandWithoutChecksum}*{checksum}", null);


        }

        /// <summary>
        /// XORs the low byte of every character except '$' and formats the result as two uppercase
        /// hex digits; e.g. "$AB" gives 0x41 ^ 0x42 = 0x03, returned as "03". A '$' is skipped
        /// wherever it appears, not just at the start.
        /// </summary>
        private string CalculateChecksum(string command)
        {
            byte sum = 0;
            // Проходим по всем байтам команды (кроме символа '$', если он есть)
            foreach (char c in command)
            {
                if (c == '$')
                    continue;
                sum ^= (byte)c;
            }
            // Выводим результат в верхнем регистре (например, "1A", "FF")
            return sum.ToString("X2");
        }
        /// <summary>
        /// Static, so every UniversalGnss instance feeds the same processor.
        /// </summary>
        private static readonly NmeaDataProcessor _nmeaProcessor = new NmeaDataProcessor();
    }
}
