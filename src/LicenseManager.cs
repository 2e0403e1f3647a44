/*
 * Decides at startup whether the program may keep running by checking an encrypted license key and
 * a stored last-launch time against a current time, and also checks and stores new activation
 * keys. ValidateOnStartupAsync takes the time from a GNSS date and time, from a web time service
 * or from the local clock, then calls ValidateLicenseKey and then ValidateLastLaunch, stopping at
 * the first failure. All persistent state lives in registry values under two HKEY_CURRENT_USER
 * keys, read and written through the retrying registry helpers. Every failed check goes through
 * InvalidateLicense, which overwrites the stored key with a marker string and shows a message.
 * Activation calls ValidateActivationKeyWithNtpAsync and then SaveActivationDataWithNtpAsync, and
 * both need the web time service.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TelteVio
{
    /// <summary>
    /// Static class, so the checking flag and the registry layout are shared by every caller in the
    /// process.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// Full paths that include the hive name, the form Registry.SetValue and Registry.GetValue
        /// expect; this key holds the license key and one copy of the last launch time.
        /// </summary>
        private const string LicenseKeyPath = @"HKEY_CURRENT_USER\Software\TelteVio\License";
        /// <summary>
        /// Holds a second copy of the last launch time, which ValidateLastLaunch compares with the
        /// copy under LicenseKeyPath.
        /// </summary>
        private const string HiddenKeyPath = @"HKEY_CURRENT_USER\Software\TelteVio\Settings";
        private const string HiddenValueName = "LastUpdate";
        private const string LicenseKeyValueName = "LicenseKey";
        /// <summary>
        /// Name of the last-launch value under LicenseKeyPath; its partner is HiddenValueName under
        /// HiddenKeyPath.
        /// </summary>
        private const string LastLaunchValueName = "lk";
        /// <summary>
        /// Set only while ValidateOnStartupAsync runs, so a second call made while the first is
        /// still awaiting returns early.
        /// </summary>
        private static bool _isChecking = false;
        public static bool IsChecking => _isChecking;

        // Новый метод для проверки при старте - принудительная синхронизация времени
        public static async Task<bool> ValidateOnStartupAsync(string gnssDate, string gnssTime)
        {
            // A call that overlaps a check already in progress reports success at once and leaves
            // the result to the running check.
            if (_isChecking) return true;

            try
            {
                // Set inside the try so the finally block clears it on every path, including
                // exceptions and early returns.
                _isChecking = true;

                // May take up to about 34 seconds: three web attempts of up to 10 seconds each
                // plus two 2-second pauses, before it falls back to the local clock.
                DateTime currentDate = await GetCurrentTimeAsync(gnssDate, gnssTime);
                string currentDateStr = currentDate.ToString("yyyy-MM-dd HH:mm:ss");
                // Encrypted once here so ValidateLastLaunch can write the same ciphertext to both
                // last-launch values, which lets their later string comparison succeed.
                string encryptedDate = EncryptionHelper.Encrypt(currentDateStr);

                // Читаем и проверяем лицензию
                string encryptedLicenseKey = ReadRegistryValue(LicenseKeyPath, LicenseKeyValueName);
                // The license is checked before the last-launch dates, so a bad key stops startup
                // without touching the last-launch values.
                if (!string.IsNullOrEmpty(encryptedLicenseKey))
                {
                    if (!ValidateLicenseKey(encryptedLicenseKey, currentDate))
                    {
                        // ВАЖНО: Программа будет закрыта
                        return false;
                    }
                }
                else
                {
                    // No key at all shows this message but does not call InvalidateLicense, so
                    // nothing is written to the registry.
                    MessageBox.Show("Программа не активирована.");
                    return false;
                }

                // Проверка даты последнего запуска
                if (!ValidateLastLaunch(encryptedDate, currentDate))
                {
                    // ВАЖНО: Программа будет закрыта
                    return false;
                }

                return true;
            }
            finally
            {
                // Runs after any return above, so the next startup check is not skipped.
                _isChecking = false;
            }
        }

        // Улучшенный метод с гарантированной синхронизацией времени
        private static async Task<DateTime> GetCurrentTimeAsync(string gnssDate, string gnssTime)
        {
            // Сначала пытаемся разобрать GNSS время
            string gnss_D_T = gnssDate + " " + gnssTime;
            DateTime gnssDateTime;

            // The two strings are joined with a space to match the "ddMMyy HHmmss" format; a null
            // or malformed part makes the parse fail, and the code then tries the network.
            if (TryParseGnssTime(gnss_D_T, out gnssDateTime))
            {
                return gnssDateTime;
            }

            // Если GNSS время недоступно, пытаемся получить время из интернета
            // с несколькими попытками для надёжности
            for (int ntpAttempt = 0; ntpAttempt < 3; ntpAttempt++)
            {
                try
                {
                    // Any exception, whether HTTP error, timeout or bad JSON, counts as a failed
                    // attempt.
                    return await GetNetworkTimeAsync();
                }
                catch
                {
                    // The pause follows only the first and second failures, so the third failure
                    // goes straight to the local clock.
                    if (ntpAttempt < 2) await Task.Delay(2000); // 2 сек между попытками NTP
                }
            }

            // В крайнем случае используем локальное время
            return DateTime.UtcNow;
        }

        // Метод получения времени из интернета с таймаутом
        public static async Task<DateTime> GetNetworkTimeAsync()
        {
            // A new client per call, disposed at the end of the block.
            using (var client = new HttpClient())
            {
                // Applies to each request; when it runs out the task is cancelled and GetAsync
                // throws, which callers treat as a failure.
                client.Timeout = TimeSpan.FromSeconds(10); // 10 секунд таймаут

                string url = "https://timeapi.io/api/Time/current/zone?timeZone=UTC";
                // Asks a public time web service for the current UTC time.
                HttpResponseMessage response = await client.GetAsync(url);
                // A non-success status throws HttpRequestException instead of parsing an error
                // body.
                response.EnsureSuccessStatusCode();

                string json = await response.Content.ReadAsStringAsync();
                // Parsed as a dynamic JSON object; a missing or non-numeric field throws when it
                // is converted to int below.
                dynamic data = JsonConvert.DeserializeObject(json);

                int year = data.year;
                int month = data.month;
                int day = data.day;
                int hour = data.hour;
                int minute = data.minute;
                // The response field is named "seconds", unlike the other singular names.
                int second = data.seconds;

                // Marked as UTC; fractional seconds are dropped.
                return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
            }
        }

        public static bool TryParseGnssTime(string gnssTime, out DateTime result)
        {
            string format = "ddMMyy HHmmss";
            // Exact parse with the invariant culture, so "ddMMyy HHmmss" must match digit for
            // digit, with a single space between the date and time parts.
            return DateTime.TryParseExact(gnssTime, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
        }

        /// <summary>
        /// Returns true only when the decrypted key has four '|'-separated parts, matches this
        /// machine's id and currentDate lies in the range [start, expiry); any rejection also calls
        /// InvalidateLicense.
        /// </summary>
        private static bool ValidateLicenseKey(string encryptedLicenseKey, DateTime currentDate)
        {
            int retryCount = 0;

            while (retryCount < 3)
            {
                try
                {
                    string decryptedKey = EncryptionHelper.Decrypt(encryptedLicenseKey);

                    // Exactly three separators are needed; for example "A|B|C|D" passes and
                    // "A|B|C" is reported as a damaged file.
                    if (string.IsNullOrEmpty(decryptedKey) || decryptedKey.Count(c => c == '|') != 3)
                    {
                        throw new FormatException("Неверный формат ключа лицензии.");
                    }

                    string[] parts = decryptedKey.Split('|');
                    if (parts.Length != 4)
                    {
                        throw new FormatException("Неверный формат ключа лицензии.");
                    }

                    // The fourth part, the file hash, is not used in this check.
                    string hardwareId = parts[0];
                    // Uses DateTime.TryParse with the current culture, so the stored date text
                    // must be readable under the machine's regional settings.
                    if (!DateTime.TryParse(parts[1], out DateTime startDate) ||
                        !DateTime.TryParse(parts[2], out DateTime expiryDate))
                    {
                        throw new FormatException("Неверный формат дат в лицензии.");
                    }

                    // Must return the same string that was put into parts[0] when the key was
                    // issued, or every check fails here.
                    string currentHardwareId = SystemInfoHelper.GetSystemId();

                    // Проверка совпадения оборудования
                    if (hardwareId != currentHardwareId)
                    {
                        // ВАЖНО: Ключ невалидирован и программа будет закрыта
                        InvalidateLicense("p=askoef9385", "Оборудование не соответствует лицензии. Программа будет закрыта.");
                        return false;
                    }

                    // Проверка даты - изменение времени
                    if (currentDate < startDate)
                    {
                        // ВАЖНО: Ключ невалидирован из-за изменения времени
                        InvalidateLicense("p=askoef9385", "Обнаружено изменение даты на компьютере. Программа будет закрыта.");
                        // A start date later than the current time is treated as the clock having
                        // been set back.
                        return false;
                    }

                    // Проверка срока действия лицензии
                    if (currentDate >= expiryDate)
                    {
                        // ВАЖНО: Ключ невалидирован из-за истечения срока
                        InvalidateLicense("-cxg*je508934 ", "Срок действия лицензии истек.");
                        // The range is half-open: a currentDate exactly equal to expiryDate
                        // already counts as expired, and this case writes a different marker from
                        // the other failures.
                        return false;
                    }

                    return true;
                }
                catch (FormatException)
                {
                    // Caught before the general Exception handler, so a malformed key invalidates
                    // at once, with no retry.
                    InvalidateLicense("p=askoef9385", "Файл лицензии повреждён. Программа будет закрыта.");
                    return false;
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // Decryption errors are retried up to three times, 300 ms apart, and the value
                    // is re-read from the registry before each retry.
                    retryCount++;
                    if (retryCount < 3)
                    {
                        System.Threading.Thread.Sleep(300);
                        string retryValue = ReadRegistryValue(LicenseKeyPath, LicenseKeyValueName);
                        if (!string.IsNullOrEmpty(retryValue))
                        {
                            // A non-empty value read again from the registry replaces the key for
                            // the next attempt; an empty one keeps the old key.
                            encryptedLicenseKey = retryValue;
                        }
                        continue;
                    }
                }
                catch (Exception)
                {
                    retryCount++;
                    if (retryCount < 3)
                    {
                        System.Threading.Thread.Sleep(300);
                        string retryValue = ReadRegistryValue(LicenseKeyPath, LicenseKeyValueName);
                        if (!string.IsNullOrEmpty(retryValue))
                        {
                            encryptedLicenseKey = retryValue;
                        }
                        continue;
                    }
                }
                // Reached only after the third failed attempt, because each earlier failure
                // continues the loop.
                break;
            }

            // Reached only when every retry has failed.
            InvalidateLicense("p=askoef9385", "Не удалось проверить лицензию. Программа будет закрыта.");
            return false;
        }

        /// <summary>
        /// Compares the two stored last-launch copies and the current time; on success it updates
        /// the stored values, on failure it invalidates the license.
        /// </summary>
        private static bool ValidateLastLaunch(string encryptedCurrentDate, DateTime currentDate)
        {
            string encryptedLastLaunchRegistry = ReadRegistryValue(LicenseKeyPath, LastLaunchValueName);
            string encryptedLastLaunchHidden = ReadRegistryValue(HiddenKeyPath, HiddenValueName);

            // Empty values count as missing, so they follow the same branches as absent ones.
            bool hasLastLaunch = !string.IsNullOrEmpty(encryptedLastLaunchRegistry);
            bool hasHiddenLaunch = !string.IsNullOrEmpty(encryptedLastLaunchHidden);

            // Если нет датаы запуска, сохраняем текущую дату
            if (!hasLastLaunch && !hasHiddenLaunch)
            {
                // The first launch has nothing to compare against, so it is accepted and both
                // copies are seeded with the current time.
                SaveBothLastLaunch(encryptedCurrentDate);
                return true;
            }

            // Проверка даты запуска при вернувшемся системном времени
            if (hasLastLaunch && !hasHiddenLaunch)
            {
                if (!CheckLastLaunchDate(encryptedLastLaunchRegistry, currentDate))
                    return false;

                // Only the License copy exists: after the check, the Settings copy gets the old
                // value and the License copy gets the current time.
                SaveRegistryValue(HiddenKeyPath, HiddenValueName, encryptedLastLaunchRegistry);
                SaveRegistryValue(LicenseKeyPath, LastLaunchValueName, encryptedCurrentDate);
                return true;
            }

            if (!hasLastLaunch && hasHiddenLaunch)
            {
                if (!CheckLastLaunchDate(encryptedLastLaunchHidden, currentDate))
                    return false;

                // Only the Settings copy exists: the first write to the License value is
                // overwritten two lines later, so both copies end up holding the current time.
                SaveRegistryValue(LicenseKeyPath, LastLaunchValueName, encryptedLastLaunchHidden);
                SaveRegistryValue(HiddenKeyPath, HiddenValueName, encryptedCurrentDate);
                SaveRegistryValue(LicenseKeyPath, LastLaunchValueName, encryptedCurrentDate);
                return true;
            }

            // Compares ciphertext, not dates; it only works because every path that writes both
            // copies writes the same encrypted string.
            if (encryptedLastLaunchRegistry != encryptedLastLaunchHidden)
            {
                InvalidateLicense("p=askoef9385", "Обнаружена попытка взлома. Программа будет закрыта.");
                return false;
            }

            // The copies match, so one decrypt and date check covers both.
            if (!CheckLastLaunchDate(encryptedLastLaunchRegistry, currentDate))
                return false;

            SaveBothLastLaunch(encryptedCurrentDate);
            return true;
        }

        /// <summary>
        /// Allows the clock to move back by less than 5 minutes. For example, with the last launch
        /// at 12:00:00, a current time of 11:58:00 gives -120 s, which is only logged, while
        /// 11:54:00 gives -6 min, which invalidates the license.
        /// </summary>
        private static bool CheckLastLaunchDate(string encryptedLastDate, DateTime currentDate)
        {
            int retryCount = 0;

            while (retryCount < 3)
            {
                try
                {
                    string lastDateStr = EncryptionHelper.Decrypt(encryptedLastDate);
                    // Any forward gap, however large, is accepted, and backward gaps of up to 10
                    // seconds are accepted without a log entry.
                    if (DateTime.TryParse(lastDateStr, out DateTime lastDate))
                    {
                        // Разница во времени запуска
                        TimeSpan timeDifference = currentDate - lastDate;

                        // Проверка только если разница времени значительная (больше 10 секунд назад)
                        if (timeDifference.TotalSeconds < -10)
                        {
                            // Если ушли назад больше чем на 5 минут - это подозрительно
                            if (Math.Abs(timeDifference.TotalMinutes) >= 5)
                            {
                                // Five minutes or more backwards is treated as the clock having
                                // been set back.
                                InvalidateLicense("p=askoef9385", "Обнаружено изменение даты на компьютере. Программа будет закрыта.");
                                return false;
                            }
                            // Иначе разница мала - это нормально при перезапуске приложения через секунды
                            System.Diagnostics.Debug.WriteLine($"Предупреждение: время ушло назад на {Math.Abs(timeDifference.TotalSeconds):F1} сек.");
                        }

                        // ПРИНИМАЕМ запуск
                        return true;
                    }
                    else
                    {
                        // Decrypted text that is not a date fails at once, with no retry.
                        InvalidateLicense("p=askoef9385", "Ошибка проверки даты запуска. Программа будет закрыта.");
                        return false;
                    }
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // The same encrypted string is decrypted again on each retry; nothing is
                    // re-read from the registry here.
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        InvalidateLicense("p=askoef9385", "Ошибка проверки даты запуска. Программа будет закрыта.");
                        return false;
                    }

                    // Blocks the calling thread for 300 ms between attempts.
                    System.Threading.Thread.Sleep(300);
                    continue;
                }
                catch (Exception)
                {
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        InvalidateLicense("p=askoef9385", "Ошибка проверки даты запуска. Программа будет закрыта.");
                        return false;
                    }
                    System.Threading.Thread.Sleep(300);
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// A stricter variant: any currentDate that is not later than the stored date, including an
        /// equal one, counts as the clock having been set back; there is no tolerance window.
        /// </summary>
        private static bool CheckLastLaunchDate1(string encryptedLastDate, DateTime currentDate)
        {
            int retryCount = 0;

            while (retryCount < 3)
            {
                try
                {
                    string lastDateStr = EncryptionHelper.Decrypt(encryptedLastDate);
                    if (DateTime.TryParse(lastDateStr, out DateTime lastDate))
                    {
                        // Equality fails as well, so two launches within the same stored second
                        // would be rejected.
                        if (currentDate <= lastDate)
                        {
                            InvalidateLicense("p=askoef9385", "Обнаружено изменение даты на компьютере. Программа будет закрыта.");
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        InvalidateLicense("p=askoef9385", "Ошибка проверки даты запуска. Программа будет закрыта.");
                        return false;
                    }
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        InvalidateLicense("p=askoef9385", "Ошибка проверки даты запуска. Программа будет закрыта.");
                        return false;
                    }

                    System.Threading.Thread.Sleep(300);
                    continue;
                }
                catch (Exception)
                {
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        InvalidateLicense("p=askoef9385", "Ошибка проверки даты запуска. Программа будет закрыта.");
                        return false;
                    }
                    System.Threading.Thread.Sleep(300);
                    continue;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the same ciphertext to both copies, which keeps the string comparison in
        /// ValidateLastLaunch consistent.
        /// </summary>
        private static void SaveBothLastLaunch(string encryptedDate)
        {
            SaveRegistryValue(LicenseKeyPath, LastLaunchValueName, encryptedDate);
            SaveRegistryValue(HiddenKeyPath, HiddenValueName, encryptedDate);
        }

        /// <summary>
        /// Tries the write up to three times, 500 ms apart; after the third failure it returns
        /// quietly, so callers cannot tell that the write failed.
        /// </summary>
        public static void SaveRegistryValue(string path, string name, string value)
        {
            int retryCount = 0;
            while (retryCount < 3)
            {
                try
                {
                    // Registry.SetValue creates the key if it does not exist and stores the value
                    // as a string.
                    Registry.SetValue(path, name, value);
                    return;
                }
                catch
                {
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the key or value is absent, or after three failed attempts 500 ms
        /// apart.
        /// </summary>
        public static string ReadRegistryValue(string path, string name)
        {
            int retryCount = 0;
            while (retryCount < 3)
            {
                try
                {
                    // A stored value that is not a string makes the cast throw, which is handled
                    // like any other read failure.
                    return (string)Registry.GetValue(path, name, null);
                }
                catch
                {
                    retryCount++;
                    if (retryCount >= 3)
                    {
                        return null;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The marker written here is a non-empty value, so the next startup passes it to
        /// ValidateLicenseKey instead of reporting that the program is not activated.
        /// </summary>
        private static void InvalidateLicense(string invalidKey, string message)
        {
            SaveRegistryValue(LicenseKeyPath, LicenseKeyValueName, invalidKey);
            MessageBox.Show(message);
        }

        // Метод для активации 
        public static async Task<bool> ValidateActivationKeyWithNtpAsync(string activationKey)
        {
            // Needs the web time service with no fallback; if it fails, the catch below shows the
            // error and returns false.
            try
            {
                // 1. Получаем надёжное время из интернета
                DateTime trustedDate = await GetNetworkTimeAsync();

                // 2. Расшифровываем ключ
                string decryptedKey = EncryptionHelper.Decrypt(activationKey);
                // Unlike startup, it checks only the part count, not the separator count.
                string[] parts = decryptedKey.Split('|');

                if (parts.Length != 4)
                {
                    MessageBox.Show("Недействительный ключ активации.");
                    return false;
                }

                // ВАЖНО: В новом ключе должно быть 4 части:
                // parts[0] = HardwareID
                // parts[1] = StartDate
                // parts[2] = ExpiryDate  
                // parts[3] = FileHash

                string hardwareId = parts[0];
                // Unlike ValidateLicenseKey, it parses with DateTime.Parse, which throws on bad
                // text; that exception ends up in the catch below.
                string startDateStr = parts[1];
                string expiryDateStr = parts[2];
                string fileHash = parts[3];

                // 3. Получаем ВАШ стабильный HardwareID для текущего железа
                string currentHardware = SystemInfoHelper.GetSystemId();

                // ВАЖНО: Сравнение ТОЛЬКО по HardwareID!
                if (hardwareId != currentHardware)
                {
                    MessageBox.Show("Ключ активации не подходит для этого оборудования.");
                    return false;
                }

                // 4. Парсим даты и проверяем УЖЕ ПО СЕТЕВОМУ ВРЕМЕНИ
                DateTime startDate = DateTime.Parse(startDateStr);
                DateTime expiryDate = DateTime.Parse(expiryDateStr);

                // 5. Проверяем даты, ИСПОЛЬЗУЯ НАДЁЖНОЕ ВРЕМЯ
                if (trustedDate < startDate)
                {
                    MessageBox.Show("Дата начала лицензии ещё не наступила.");
                    return false;
                }
                // The same half-open range as at startup: a time exactly at the expiry date is
                // rejected.
                if (trustedDate >= expiryDate)
                {
                    MessageBox.Show("Срок действия лицензии истек.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Shows a message and returns false, without writing anything to the registry.
                MessageBox.Show($"Ошибка при проверке ключа активации: {ex.Message}");
                return false;
            }
        }

        // Сохранение данных активации
        public static async Task SaveActivationDataWithNtpAsync(string activationKey)
        {
            // Performs no hardware or date checks itself; those live in
            // ValidateActivationKeyWithNtpAsync.
            try
            {
                // 1. Получаем надёжное время
                DateTime trustedDate = await GetNetworkTimeAsync();

                // 2. Расшифровываем ключ
                string decryptedKey = EncryptionHelper.Decrypt(activationKey);
                // The key is decrypted and split again here; parts[0], the hardware id, is not
                // stored.
                string[] parts = decryptedKey.Split('|');

                if (parts.Length != 4)
                {
                    throw new ArgumentException("Неверный формат ключа активации.");
                }

                string startDateStr = parts[1];
                string expiryDateStr = parts[2];
                string fileHash = parts[3];

                // 3. Шифруем данные для сохранения
                string encryptedFileHash = EncryptionHelper.Encrypt(fileHash);
                // Same text format as the startup path, so CheckLastLaunchDate can parse the value
                // later.
                string trustedDateStr = trustedDate.ToString("yyyy-MM-dd HH:mm:ss");
                string encryptedTrustedDate = EncryptionHelper.Encrypt(trustedDateStr);

                // 4. Сохраняем в реестр
                SaveRegistryValue(LicenseKeyPath, LicenseKeyValueName, activationKey); // Сохраняем ИСХОДНЫЙ ключ
                // Start and expiry dates are stored as plain text, unlike the hash and the
                // activation time.
                SaveRegistryValue(LicenseKeyPath, "StartDate", startDateStr);
                SaveRegistryValue(LicenseKeyPath, "ExpiryDate", expiryDateStr);
                SaveRegistryValue(LicenseKeyPath, "FileHash", encryptedFileHash);
                SaveRegistryValue(LicenseKeyPath, "ActivationDate", encryptedTrustedDate);
                // Seeds both last-launch copies with the web time, so the next startup compares
                // against the activation moment.
                SaveBothLastLaunch(encryptedTrustedDate);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка при сохранении ключа активации: {ex.Message}");
                // Rethrown after the message, so the caller also sees the failure.
                throw;
            }
        }
    }
}
