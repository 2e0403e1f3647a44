/*
 * Reassembles a total station's text stream into CRLF-terminated lines and parses each line
 * through a TS_protocol bound to the owning UniversalTotalStation. Valid measurements are logged
 * on the main form, and every parsed line goes to the form's survey when one exists. Initialize
 * must be called before commands are formatted or data is processed. Each ProcessIncomingData call
 * drains every complete line, keeping only a trailing partial line in the buffer.
 */
using System;
using System.Text;
using TelteVio.Devices;
using System.Windows;
using System.Collections.Generic;
namespace TelteVio
{
    public class TS_DataProcessor
    {
        private readonly MainForm mainForm;
        /// <summary>
        /// Handed to TS_protocol as its device in Initialize.
        /// </summary>
        private readonly Devices.UniversalTotalStation parent;
        private TS_protocol tsProtocol;
        private string currentProtocolType;

        // 🔥 БУФЕР ДЛЯ НАКОПЛЕНИЯ ВХОДЯЩИХ ДАННЫХ
        private readonly StringBuilder dataBuffer = new StringBuilder();
        private readonly object bufferLock = new object();

        public TS_DataProcessor(Devices.UniversalTotalStation parent)
        {
            this.parent = parent;
            mainForm = MainForm.CurrentInstance;
            if (mainForm == null)
            {
                throw new InvalidOperationException("MainForm не инициализирован");
            }
        }

        // 🔥 ИНИЦИАЛИЗАЦИЯ ТОЛЬКО ЛОГИКИ ПРОТОКОЛА
        public void Initialize(string protocolType)
        {
            currentProtocolType = protocolType;
            // Each call replaces the protocol object, and currentProtocolType records the last
            // type given.
            tsProtocol = new TS_protocol(protocolType, null, mainForm) { device = parent };
            Console.WriteLine($"✅ TS_DataProcessor инициализирован с протоколом: {protocolType}");
        }

        // 🔥 ФОРМИРОВАНИЕ КОМАНДЫ ДЛЯ ОТПРАВКИ (НЕ ПАРСИНГ!)
        public string FormatCommandForSending(string command, double[] parameters = null)
        {
            try
            {
                // Without Initialize this throws, and the catch below logs the exception and
                // rethrows it.
                if (tsProtocol == null)
                {
                    throw new InvalidOperationException("TS_DataProcessor не инициализирован");
                }

                string formattedCommand = tsProtocol.FormatCommand(command, parameters);
                Console.WriteLine($"🔧 TS_protocol вернул команду: {FormatForLog(formattedCommand)}");
                return formattedCommand;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка форматирования команды {command}: {ex.Message}");
                throw;
            }
        }

        // 🔥 ОБРАБОТКА ВХОДЯЩИХ ДАННЫХ С НАКОПЛЕНИЕМ В БУФЕРЕ
        public TSData ProcessIncomingData(string rawData)
        {
            try
            {
                Console.WriteLine($"📥 Сырые данные от тахеометра: {FormatForLog(rawData)}");

                lock (bufferLock)
                {
                    // 🔥 ДОБАВЛЯЕМ ДАННЫЕ В БУФЕР
                    dataBuffer.Append(rawData);
                    // Every complete line in the buffer is handled; a trailing partial line
                    // stays buffered until more data arrives. The first valid measurement, or
                    // else the last line's result, is returned.
                    string bufferContent = dataBuffer.ToString();
                    // Stays null until a line is parsed, which lets the check after the loop tell
                    // a call with no complete line apart from one that parsed something.
                    TSData result = null;

                    // 🔥 ИЩЕМ ПОЛНЫЕ СООБЩЕНИЯ (заканчиваются \r\n)
                    int endMarkerIndex;
                    // Worked example: the buffer "M1\r\nM2\r\nPA" parses M1 and then M2 and keeps
                    // "PA". If M1 has no valid measurement and M2 has one, M2's data is returned.
                    while ((endMarkerIndex = bufferContent.IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                    {
                        // 🔥 НАШЛИ ПОЛНОЕ СООБЩЕНИЕ
                        string completeLine = bufferContent.Substring(0, endMarkerIndex);

                        // 🔥 УДАЛЯЕМ ОБРАБОТАННУЮ ЧАСТЬ ИЗ БУФЕРА
                        dataBuffer.Remove(0, endMarkerIndex + 2); // +2 для \r\n
                        // The string copy is refreshed after each removal, so the next IndexOf
                        // searches from the new start of the buffer.
                        bufferContent = dataBuffer.ToString();

                        // 🔥 ОБРАБАТЫВАЕМ ПОЛНОЕ СООБЩЕНИЕ
                        TSData lineData = ProcessCompleteLine(completeLine);
                        // Every line is still passed to the UI and the survey inside
                        // ProcessCompleteLine; this choice only affects the return value.
                        if (result == null || !result.HasValidMeasurement) result = lineData;
                    }

                    // Reaching the log below means this call found no CRLF at all.
                    if (result != null) return result;

                    // 🔥 ЕЩЕ НЕТ ПОЛНОГО СООБЩЕНИЯ - ЖДЕМ БОЛЬШЕ ДАННЫХ
                    Console.WriteLine($"⏳ Данные добавлены в буфер. Текущий буфер: {FormatForLog(bufferContent)}");
                    return new TSData(false); // 🔥 НЕ ВАЛИДНЫЕ ДАННЫЕ - ЖДЕМ ПОЛНОГО СООБЩЕНИЯ
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка обработки данных: {ex.Message}");
                // В случае ошибки очищаем буфер
                lock (bufferLock)
                {
                    // An error discards everything buffered, including a partial line, so the next
                    // data starts a fresh line.
                    dataBuffer.Clear();
                }
                return new TSData(false);
            }
        }

        // 🔥 ОБРАБОТКА ПОЛНОЙ СТРОКИ
        private TSData ProcessCompleteLine(string completeLine)
        {
            try
            {
                Console.WriteLine($"🔍 Обработка полной строки: {FormatForLog(completeLine)}");

                // Caught below, so an uninitialized processor drops the line and returns an
                // invalid TSData.
                if (tsProtocol == null)
                    throw new InvalidOperationException("TS_DataProcessor не инициализирован");

                TSData result = tsProtocol.ParseResponse(completeLine);

                // 🔥 ОБНОВЛЯЕМ UI С ПОЛУЧЕННЫМИ ДАННЫМИ
                UpdateUIWithTSData(result);

                // 🔥 НЕМЕДЛЕННО ОБРАБАТЫВАЕМ В SURVEY
                ProcessWithSurvey(result);
                
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка обработки полной строки '{completeLine}': {ex.Message}");
                return new TSData(false);
            }
        }

        // 🔥 ОЧИСТКА БУФЕРА
        public void ClearBuffer()
        {
            lock (bufferLock)
            {
                dataBuffer.Clear();
                Console.WriteLine("🧹 Буфер данных очищен");
            }
        }

         // 🔥 ОБРАБОТКА ЧЕРЕЗ SURVEY
        private async void ProcessWithSurvey(TSData tsData)
        {
            // Being async void, this returns at the first await, so ProcessCompleteLine and its
            // caller go on while the survey is still working. Failures are only logged.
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

        // 🔥 ВСПОМОГАТЕЛЬНЫЕ МЕТОДЫ
        private string FormatForLog(string text)
        {
            // Shows CR, LF and the 0x03 control character as escape text, so buffer contents print
            // on one log line.
            return text.Replace("\r", "\\r")
                      .Replace("\n", "\\n")
                      .Replace("\x03", "\\x03");
        }

        // 🔥 ПОДКЛЮЧЕНИЕ К UI
        private void UpdateUIWithTSData(TSData data)
        {
            // Invoke waits for the UI thread while the caller still holds bufferLock. On the UI
            // thread, only valid measurements are logged, with the angles converted from radians
            // to degrees.
            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke(new Action(() => UpdateUIWithTSData(data)));
            }
            else
            {
                // 🔥 ТОЛЬКО ФИКСИРУЕМ ИНФОРМАЦИЮ
                if (data.HasValidMeasurement)
                {
                    mainForm.LogEvent($"📏 Измерение: D={data.Distance:F3}m, HZ={GeoCalc.RadiansToDegrees(data.HorizontalAngle):F4}°, V={GeoCalc.RadiansToDegrees(data.VerticalAngle):F4}°");
                }
            }
        }
    }
}
