/*
 * Reassembles a total station's text stream into CRLF-terminated lines and hands each line to
 * TS_protocol for parsing. Valid measurements are logged on the main form, and the parsed data
 * goes to the form's survey when one exists. Initialize must run before commands are formatted or
 * lines are parsed. Each ProcessIncomingData call parses at most one line, leaving further
 * complete lines in the buffer for later calls. TempDevice is an IDevice placeholder that reports
 * itself disconnected and refuses every operation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TelteVio;
using TelteVio.Devices;

    /// <summary>
    /// Each constructed instance replaces the one in CurrentInstance, so that property always
    /// refers to the most recent processor.
    /// </summary>
    public class TS_DataProcessor
    {
        private readonly MainForm mainForm;
        /// <summary>
        /// Stays null until Initialize is called; the formatting and parsing paths check it and
        /// throw InvalidOperationException without it.
        /// </summary>
        private TS_protocol tsProtocol;
        private string currentProtocolType;
        
        // Статический экземпляр для доступа
        public static TS_DataProcessor CurrentInstance { get; private set; }
        
        // Буфер для накопления данных
        private readonly StringBuilder dataBuffer = new StringBuilder();
        /// <summary>
        /// Every read or change of dataBuffer in this class happens under this lock.
        /// </summary>
        private readonly object bufferLock = new object();

        public TS_DataProcessor(UniversalTotalStation parent)
        {
            mainForm = MainForm.CurrentInstance;
            if (mainForm == null)
            {
                throw new InvalidOperationException("MainForm не инициализирован");
            }
            
            CurrentInstance = this;
        }

        public void Initialize(string protocolType)
        {
            currentProtocolType = protocolType;
            tsProtocol = new TS_protocol(protocolType, null, mainForm);
            Console.WriteLine($"✅ TS_DataProcessor инициализирован с протоколом: {protocolType}");
        }

        /// <summary>
        /// Форматирует команду для отправки на устройство
        /// </summary>
        public string FormatCommandForSending(string command, double[] parameters = null)
        {
            try
            {
                if (tsProtocol == null)
                {
                    throw new InvalidOperationException("TS_DataProcessor не инициализирован");
                }
                
                // Делегируем форматирование TS_protocol
                string formattedCommand = tsProtocol.FormatCommand(command, parameters);
                Console.WriteLine($"🔧 TS_protocol вернул команду: {FormatForLog(formattedCommand)}");
                
                return formattedCommand;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка форматирования команды {command}: {ex.Message}");
                // The exception is logged and then rethrown, so the caller still sees the failure.
                throw;
            }
        }

        /// <summary>
        /// Обрабатывает входящие данные, накапливает их в буфер и разбирает полные строки
        /// </summary>
        public TSData ProcessIncomingData(string rawData)
        {
            try
            {
                Console.WriteLine($"📥 Сырые данные от тахеометра: {FormatForLog(rawData)}");

                lock (bufferLock)
                {
                    // Добавляем данные в буфер
                    dataBuffer.Append(rawData);
                    
                    string currentBuffer = dataBuffer.ToString();
                    
                    // Ищем конец строки (\r\n)
                    int lineEndIndex = currentBuffer.IndexOf("\r\n", StringComparison.Ordinal);
                    
                    // Only the first CRLF is handled. With "A\r\nB\r\n" in the buffer, A is parsed
                    // and returned, and "B\r\n" waits for the next call, which handles it even if
                    // that call brings no new data.
                    if (lineEndIndex >= 0)
                    {
                        // Извлекаем полную строку
                        string completeLine = currentBuffer.Substring(0, lineEndIndex);
                        
                        // Удаляем обработанную строку из буфера
                        dataBuffer.Remove(0, lineEndIndex + 2); // +2 для \r\n
                        
                        // Parsing, UI logging and the survey hand-off all run while bufferLock is
                        // held, and the UI step waits on Invoke inside the lock.
                        return ProcessCompleteLine(completeLine);
                    }
                    else
                    {
                        Console.WriteLine($"⏳ Данные добавлены в буфер. Текущий буфер: {FormatForLog(currentBuffer)}");
                        return new TSData(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка обработки данных: {ex.Message}");
                // Очищаем буфер при ошибке
                lock (bufferLock)
                {
                    // An unexpected error discards everything buffered, including a partial line.
                    dataBuffer.Clear();
                }
                return new TSData(false);
            }
        }

        /// <summary>
        /// Обрабатывает полную строку данных
        /// </summary>
        private TSData ProcessCompleteLine(string completeLine)
        {
            try
            {
                Console.WriteLine($"🔍 Обработка полной строки: {FormatForLog(completeLine)}");

                // This exception is caught just below, so an uninitialized processor drops the
                // line and returns an invalid TSData instead of throwing.
                if (tsProtocol == null)
                    throw new InvalidOperationException("TS_DataProcessor не инициализирован");

                var tsData = tsProtocol.ParseResponse(completeLine);
                
                // Обновляем интерфейс
                UpdateUIWithTSData(tsData);
                
                // Передаем данные в Survey для обработки
                ProcessWithSurvey(tsData);
                
                return tsData;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка обработки полной строки '{completeLine}': {ex.Message}");
                return new TSData(false);
            }
        }

        /// <summary>
        /// Очищает буфер данных
        /// </summary>
        public void ClearBuffer()
        {
            lock (bufferLock)
            {
                dataBuffer.Clear();
                Console.WriteLine("🧹 Буфер данных очищен");
            }
        }

        /// <summary>
        /// Передает данные ТС в Survey для обработки
        /// </summary>
        private async void ProcessWithSurvey(TSData tsData)
        {
            // As an async void method, this returns to ProcessCompleteLine at the first await, so
            // survey processing may finish after the line's result has been returned. Its
            // exceptions are only logged here.
            try
            {
                if (mainForm?.survey != null)
                {
                    await mainForm.survey.ProcessTSAsync(tsData);
                }
                else
                {
                    Console.WriteLine("⚠️ Survey не доступен");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка передачи в Survey: {ex.Message}");
            }
        }

        /// <summary>
        /// Форматирует текст для логирования (заменяет управляющие символы)
        /// </summary>
        private string FormatForLog(string text)
        {
            // Shows CR, LF and the 0x03 control character as escape text, so a whole buffer fits
            // on one log line.
            return text.Replace("\r", "\\r")
                      .Replace("\n", "\\n")
                      .Replace("\x03", "\\x03");
        }

        /// <summary>
        /// Обновляет пользовательский интерфейс на основе данных ТС
        /// </summary>
        private void UpdateUIWithTSData(TSData data)
        {
            // Off the UI thread, the method calls itself again through Invoke and waits. Only
            // measurements with HasValidMeasurement are logged, with the angles converted from
            // radians to degrees.
            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke((Action)(() => UpdateUIWithTSData(data)));
            }
            else
            {
                if (data.HasValidMeasurement)
                {
                    mainForm.LogEvent($"📏 Измерение: D={data.Distance:F3}m, " +
                                   $"HZ={GeoCalc.RadiansToDegrees(data.HorizontalAngle):F4}°, " +
                                   $"V={GeoCalc.RadiansToDegrees(data.VerticalAngle):F4}°");
                }
            }
        }
    }

/// <summary>
/// Класс устройства
/// </summary>
public class TempDevice : IDevice
{
    public string DeviceId { get; set; }
    public string DeviceType { get; set; }
    /// <summary>
    /// Status, IsConnected and ConnectionType are fixed values, and every operation completes at
    /// once with false. The two events are declared, but this class never raises them.
    /// </summary>
    public DeviceStatus Status => DeviceStatus.Disconnected;
    public bool IsConnected => false;
    public ConnectionType ConnectionType => ConnectionType.Serial;
    
    public event EventHandler<DeviceDataReceivedEventArgs> DataReceived;
    public event EventHandler<DeviceStatusChangedEventArgs> StatusChanged;
    
    public Task<bool> ConnectAsync() => Task.FromResult(false);
    public Task<bool> DisconnectAsync() => Task.FromResult(false);
    public Task<bool> SendCommandAsync(string command, object parameters = null) => Task.FromResult(false);
}
