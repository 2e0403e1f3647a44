using System;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics;
using System.Globalization;


namespace TelteVio
{
    public class LaserMeasurementResult
    {
        public double Distance { get; set; }    // Расстояние в метрах
        public double Pitch { get; set; }       // Угол наклона по тангажу (градусы)
        public double Yaw { get; set; }         // Угол поворота в плоскости (градусы)     
        public double Roll { get; set; }        // Угол поворота по крену (градусы)
        public double OffsetX { get; set; }     // Смещение по X (см)
        public double OffsetY { get; set; }     // Смещение по Y (см)
        public double OffsetZ { get; set; }     // Смещение по Z (см)
        public double DistanceCorrection { get; set; } // Поправка дистанции (см)
        public int AdditionalData1 { get; set; } // Дополнительные данные 1
        public int AdditionalData2 { get; set; } // Дополнительные данные 2
        public int AdditionalData3 { get; set; } // Дополнительные данные 3

    }

    public class ParsedLaserMessage
    {
        public LaserStatus Status { get; set; }
        public string RawMessage { get; set; }
        public string Checksum { get; set; }
        public bool IsValid { get; set; }

        // ===== ДОБАВЛЯЕМ ДЛЯ ИЗМЕРЕНИЙ =====
        public LaserMeasurementResult MeasurementResult { get; set; }

        // Для информационных сообщений
        public string AdditionalInfo { get; set; }
    }



    /// <summary>
    /// Turns one "$laser,..." line into a ParsedLaserMessage. It never throws; any exception ends
    /// up as text in AdditionalInfo.
    /// </summary>
    public class LaserMessageParser
    {
        /// <summary>
        /// Основной метод парсинга
        /// </summary>
        public ParsedLaserMessage ParseMessage(string message)
        {
            // Defaults are Unknown status and not valid, so every early return below reports a
            // rejected message.
            var result = new ParsedLaserMessage
            {
                RawMessage = message,
                Status = LaserStatus.Unknown,
                IsValid = false
            };

            try
            {
                // Проверяем, что строка не пустая
                if (string.IsNullOrEmpty(message) || !message.StartsWith("$laser,"))
                    return result;

                // Разделяем сообщение и контрольную сумму
                string messageWithoutChecksum = message;
                // LastIndexOf is used so that only the text after the final '*' counts as the
                // checksum.
                int checksumIndex = message.LastIndexOf('*');

                // A '*' at index 0 or as the last character is not treated as a checksum. The
                // whole string is then parsed with IsValid false.
                if (checksumIndex > 0 && checksumIndex < message.Length - 1)
                {
                    result.Checksum = message.Substring(checksumIndex + 1);
                    messageWithoutChecksum = message.Substring(0, checksumIndex);

                    // Проверяем контрольную сумму
                    result.IsValid = ValidateChecksum(messageWithoutChecksum, result.Checksum);
                }

                // Разбираем сообщение на части
                string[] parts = messageWithoutChecksum.Split(',');

                // Минимальная длина сообщения - 2 части ($laser,код)
                if (parts.Length < 2)
                    return result;

                // Проверяем, что это сообщение от лазерного дальномера
                if (parts[0] != "$laser")
                    return result;

                // Получаем код команды
                if (!int.TryParse(parts[1], out int commandCode))
                    return result;

                // Status and measurement are filled in even when IsValid is false, so callers must
                // check IsValid themselves.
                switch (commandCode)
                {
                    case 1: // Лазерный луч включен
                        // Codes 1 and 2 need the literal "ok" in the third field; any other reply
                        // leaves the status Unknown.
                        if (parts.Length >= 3 && parts[2] == "ok")
                        {
                            result.Status = LaserStatus.LaserOn;
                        }
                        break;

                    case 2: // Лазерный луч выключен
                        if (parts.Length >= 3 && parts[2] == "ok")
                        {
                            result.Status = LaserStatus.LaserOff;
                        }
                        break;

                    case 5: // Результат измерения или информационное сообщение
                        // Exactly three parts with "ok" means measurement started. Four to twelve
                        // parts fall through to the format error below.
                        if (parts.Length == 3 && parts[2] == "ok")
                        {
                            // Информационное сообщение о начале измерения
                            result.Status = LaserStatus.MeasurementStarted;
                        }
                        else if (parts.Length >= 13)
                        {
                            // Результат измерения
                            result.Status = LaserStatus.MeasurementResult;
                            // With 13 or more parts, fields 2 to 12 are read and any extra fields
                            // are ignored.
                            result.MeasurementResult = ParseMeasurementResult(parts);
                        }
                        else
                        {
                            result.AdditionalInfo = $"Invalid measurement message format. Expected at least 13 parts, got {parts.Length}";
                        }
                        break;

                    default:
                        // Unrecognised codes keep the Unknown status and are reported only in
                        // AdditionalInfo.
                        result.AdditionalInfo = $"Unknown command code: {commandCode}";
                        break;
                }
            }
            catch (Exception ex)
            {
                result.AdditionalInfo = "Parse error: " + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Парсит результат измерения из массива частей сообщения
        /// </summary>
        private LaserMeasurementResult ParseMeasurementResult(string[] parts)
        {
            // Fields are read in order distance, pitch, roll, yaw, which differs from the property
            // order in LaserMeasurementResult.
            var result = new LaserMeasurementResult();

            try
            {
                // Part[2] - дистанция в метрах
                if (parts.Length > 2 && double.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double distance))
                {
                    // double.TryParse here uses the invariant culture, so a decimal point
                    // parses on every system locale. A field that fails to parse stays 0.
                    result.Distance = distance;
                }

                // Part[3] - pitch в градусах
                if (parts.Length > 3 && double.TryParse(parts[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double pitch))
                {
                    result.Pitch = pitch;
                }

                // Part[4] - roll в градусах
                if (parts.Length > 4 && double.TryParse(parts[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double roll))
                {
                    result.Roll = roll;
                }

                // Part[5] - yaw в градусах
                if (parts.Length > 5 && double.TryParse(parts[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double yaw))
                {
                    result.Yaw = yaw;
                }

                // Part[6] - offset X в см (опционально)
                if (parts.Length > 6 && double.TryParse(parts[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double offsetX))
                {
                    result.OffsetX = offsetX;
                }

                // Part[7] - offset Y в см (опционально)
                if (parts.Length > 7 && double.TryParse(parts[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double offsetY))
                {
                    result.OffsetY = offsetY;
                }

                // Part[8] - offset Z в см (опционально)
                if (parts.Length > 8 && double.TryParse(parts[8], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double offsetZ))
                {
                    result.OffsetZ = offsetZ;
                }

                // Part[9] - distance correction в см (опционально)
                if (parts.Length > 9 && double.TryParse(parts[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double distanceCorrection))
                {
                    result.DistanceCorrection = distanceCorrection;
                }

                // Part[10] - additional data 1 (опционально)
                if (parts.Length > 10 && int.TryParse(parts[10], out int additionalData1))
                {
                    result.AdditionalData1 = additionalData1;
                }

                // Part[11] - additional data 2 (опционально)
                if (parts.Length > 11 && int.TryParse(parts[11], out int additionalData2))
                {
                    result.AdditionalData2 = additionalData2;
                }

                // Part[12] - additional data 3 (опционально)
                if (parts.Length > 12 && int.TryParse(parts[12], out int additionalData3))
                {
                    result.AdditionalData3 = additionalData3;
                }                
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error parsing measurement result: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// Проверяет контрольную сумму (XOR от всех байтов)
        /// </summary>
        public bool ValidateChecksum(string messageWithoutChecksum, string providedChecksum)
        {
            // XOR checksum over every character after the first. Each char is cast to byte, so
            // characters above 255 lose their high bits.
            try
            {
                byte calculatedChecksum = 0;

                // XOR всех байт сообщения, начиная с второго (после $)
                for (int i = 1; i < messageWithoutChecksum.Length; i++)
                {
                    // The loop starts at 1 to skip the leading '$'. For "$ab" the checksum is 'a'
                    // ^ 'b' = 0x61 ^ 0x62 = 0x03.
                    calculatedChecksum ^= (byte)messageWithoutChecksum[i];
                }

                // Преобразуем контрольную сумму из hex-строки
                if (int.TryParse(providedChecksum,
                    System.Globalization.NumberStyles.HexNumber,
                    null,
                    out int providedChecksumValue))
                {
                    // The value is hex parsed into an int, so "03" and "3" both match 0x03. A
                    // value above 0xFF can never match the byte.
                    return calculatedChecksum == providedChecksumValue;
                }
            }
            catch
            {
                // Игнорируем ошибки преобразования
            }

            // An empty or non-hex checksum reaches this line and fails validation.
            return false;
        }
    }
}
