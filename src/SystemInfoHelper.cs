using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace TelteVio
{
    /// <summary>
    /// Builds a hardware-based identifier for this machine. The result is only as stable as its
    /// inputs: a new motherboard, a reformatted C: volume or a different first active adapter
    /// changes it.
    /// </summary>
    public static class SystemInfoHelper
    {
        /// <summary>
        /// Получает уникальный идентификатор системы на основе аппаратных характеристик
        /// </summary>
        public static string GetSystemId()
        {
            // Собираем различные идентификаторы
            string[] identifiers = {
                GetMotherboardSerial(),
                GetSystemDriveSerial(),
                GetMacAddress()
            };

            // Фильтруем только заполненные идентификаторы
            var validIdentifiers = identifiers.Where(id => !string.IsNullOrWhiteSpace(id) && IsValidHardwareId(id)).ToArray();

            // Если не удалось получить ни одного аппаратного идентификатора,
            // используем GUID машины
            if (validIdentifiers.Length == 0)
            {
                // Taken only when all three hardware sources are empty or rejected; the "MG-"
                // prefix keeps this form distinct from the joined hardware form.
                return GetMachineGuid();
            }
            
            // Объединяем идентификаторы в строку и возвращаем
            return string.Join("-", validIdentifiers);
        }

        /// <summary>
        /// Получает серийный номер материнской платы
        /// </summary>
        private static string GetMotherboardSerial()
        {
            // Any WMI failure is swallowed so a missing serial falls through to the next source
            // instead of aborting the whole identifier.
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        string serial = obj["SerialNumber"]?.ToString()?.Trim();
                        // The first board with a non-blank serial wins; later instances are never
                        // read.
                        if (!string.IsNullOrEmpty(serial))
                            return serial;
                    }
                }
            }
            catch { }
            
            return string.Empty;
        }

        /// <summary>
        /// Получает серийный номер системного диска
        /// </summary>
        private static string GetSystemDriveSerial()
        {
            try
            {
                // Only drive C: is queried, so a system installed on another letter contributes
                // nothing here.
                using (var searcher = new ManagementObjectSearcher("SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DeviceID = 'C:'"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        string serial = obj["VolumeSerialNumber"]?.ToString()?.Trim();
                        if (!string.IsNullOrEmpty(serial))
                            return serial;
                    }
                }
            }
            catch { }
            
            return string.Empty;
        }

        /// <summary>
        /// Получает MAC-адрес первого активного сетевого адаптера
        /// </summary>
        private static string GetMacAddress()
        {
            // Interface enumeration or description access can throw; the empty result lets
            // GetSystemId simply drop this part.
            try
            {
                // Берем первый сетевой интерфейс в статусе "Up", имеющий физический адрес
                NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(nic => nic.OperationalStatus == OperationalStatus.Up && 
                                          (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || 
                                           nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) && 
                                          nic.GetPhysicalAddress().GetAddressBytes().Length > 0 &&
                                          !nic.Description.ToUpperInvariant().Contains("VIRTUAL") &&
                                          !nic.Description.ToUpperInvariant().Contains("LOOPBACK"));

                // Order of GetAllNetworkInterfaces decides which adapter is chosen, so with
                // several physical adapters the result depends on which is up first.
                if (adapter != null)
                {
                    // Bytes become dash-separated hex pairs, for example 00-1A-2B-3C-4D-5E.
                    return BitConverter.ToString(adapter.GetPhysicalAddress().GetAddressBytes());
                }
            }
            catch { }
            
            return string.Empty;
        }

        /// <summary>
        /// Получает GUID машины из реестра Windows или возвращает заглушку, если его нет
        /// </summary>
        private static string GetMachineGuid()
        {
            try
            {
                // Сначала пробуем получить существующий GUID машины
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    // A missing key or value yields null rather than an exception, and both fall
                    // through to the fixed fallback.
                    string guid = key?.GetValue("MachineGuid")?.ToString();
                    if (!string.IsNullOrEmpty(guid))
                        return $"MG-{guid}";
                }
            }
            catch { }
            
            // Если не удалось получить существующий GUID, возвращаем заглушку
            return "UNKNOWN";
        }

        /// <summary>
        /// Проверяет, является ли идентификатор корректным
        /// </summary>
        private static bool IsValidHardwareId(string id)
        {
            // Callers already filter blanks, but the check keeps the method correct on its own.
            if (string.IsNullOrWhiteSpace(id))
                return false;
            
            // Удаляем пробелы и проверяем на наличие нулей или только F
            string cleanId = id.ToUpperInvariant().Replace(" ", "");
            // Comparison is against the upper-cased, space-stripped form, so every entry here must
            // be written that way too.
            string[] invalidValues = { "TOBEFILLEDBYO.E.M.", "DEFAULTSTRING", "SYSTEMSERIALNUMBER", 
                                      "NOTSPECIFIED", "NONE", "00000000", "0000000000000000", "FFFFFFFFFFFFFFFF" };
            
            // All-zero and all-F strings of any length are rejected, not just the listed lengths.
            return !invalidValues.Contains(cleanId) && 
                   !cleanId.All(c => c == '0') && 
                   !cleanId.All(c => c == 'F');
        }
    }
}
