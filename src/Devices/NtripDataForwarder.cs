using System;
using System.Collections.Generic;
using System.Linq;

namespace TelteVio.Devices
{
    /// <summary>
    /// Статический класс для пересылки RTK корректирующих данных от NTRIP к GNSS устройствам
    /// </summary>
    public static class NtripDataForwarder
    {
        /// <summary>
        /// Each GNSS maps to one caster and each caster to one GNSS; the first registration wins
        /// and later pairs for the same id are ignored.
        /// </summary>
        private static readonly Dictionary<string, NtripConnection> _gnssToNtripMap = new Dictionary<string, NtripConnection>();
        private static readonly Dictionary<string, IDevice> _ntripToGnssMap = new Dictionary<string, IDevice>();

        /// <summary>
        /// Регистрация пересылки данных между NTRIP и GNSS
        /// </summary>
        public static void RegisterConnection(IDevice gnssDevice, NtripConnection ntripConnection)
        {
            var gnssId = gnssDevice.DeviceId;
            var ntripId = ntripConnection.ConnectionId;

            // Регистрируем пересылку от GNSS к NTRIP (для отправки GGA)
            if (!_gnssToNtripMap.ContainsKey(gnssId))
            {
                _gnssToNtripMap[gnssId] = ntripConnection;
                // gnssId is captured here; UnregisterDevice drops the map entry but does not
                // detach this handler, which then finds no entry and does nothing.
                gnssDevice.DataReceived += (s, e) => OnGnssDataReceived(gnssId, e.Data);
            }

            // Регистрируем пересылку от NTRIP к GNSS (для получения RTCM)
            if (!_ntripToGnssMap.ContainsKey(ntripId))
            {
                _ntripToGnssMap[ntripId] = gnssDevice;
                // Like the GNSS handler above, it stays attached after UnregisterDevice and then
                // finds no entry.
                ntripConnection.DataReceived += (s, data) => OnNtripDataReceived(ntripId, data);
            }

            Console.WriteLine($"Зарегистрирована пересылка: GNSS {gnssId} <-> NTRIP {ntripId}");
        }

        /// <summary>
        /// Удаление регистрации устройства
        /// </summary>
        public static void UnregisterDevice(string deviceId)
        {
            try
            {
                // Удаляем из маппинга GNSS -> NTRIP
                if (_gnssToNtripMap.ContainsKey(deviceId))
                {
                    _gnssToNtripMap.Remove(deviceId);
                    Console.WriteLine($"🗑️ Удален GNSS маппинг: {deviceId}");
                }

                // Удаляем из маппинга NTRIP -> GNSS
                var keysToRemove = new List<string>();
                foreach (var kvp in _ntripToGnssMap)
                {
                    if (kvp.Value.DeviceId == deviceId)
                    {
                        keysToRemove.Add(kvp.Key);
                    }
                }

                foreach (var key in keysToRemove)
                {
                    _ntripToGnssMap.Remove(key);
                    Console.WriteLine($"🗑️ Удален NTRIP маппинг: {key} -> {deviceId}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка удаления устройства {deviceId}: {ex.Message}");
            }
        }

        /// <summary>
        /// Отладочный метод для проверки регистрации
        /// </summary>
        public static void PrintRegistrationStatus()
        {
            try
            {
                Console.WriteLine("=== СТАТУС РЕГИСТРАЦИИ NTRIP->GNSS ===");
                Console.WriteLine($"GNSS -> NTRIP mappings: {_gnssToNtripMap.Count}");
                Console.WriteLine($"NTRIP -> GNSS mappings: {_ntripToGnssMap.Count}");

                foreach (var kvp in _gnssToNtripMap)
                {
                    Console.WriteLine($"  GNSS {kvp.Key} -> NTRIP {kvp.Value.ConnectionId}");
                }

                foreach (var kvp in _ntripToGnssMap)
                {
                    Console.WriteLine($"  NTRIP {kvp.Key} -> GNSS {kvp.Value.DeviceId}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка вывода статуса регистрации: {ex.Message}");
            }
        }

        /// <summary>
        /// Обработка данных от GNSS устройства
        /// </summary>
        private static void OnGnssDataReceived(string gnssId, string data)
        {
            try
            {
                // Извлекаем GGA сообщение из данных GNSS для отправки в NTRIP
                var ggaMessage = ExtractGgaMessage(data);
                if (!string.IsNullOrEmpty(ggaMessage) && _gnssToNtripMap.ContainsKey(gnssId))
                {
                    var ntripConnection = _gnssToNtripMap[gnssId];
                    ntripConnection.UpdateGgaMessage(ggaMessage);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка обработки GNSS данных: {ex.Message}");
            }
        }

        /// <summary>
        /// Обработка RTCM данных от NTRIP
        /// </summary>
        private static void OnNtripDataReceived(string ntripId, byte[] data)
        {
            try
            {
                if (data == null || data.Length == 0)
                {
                    return;
                }

                if (_ntripToGnssMap.ContainsKey(ntripId))
                {
                    var gnssDevice = _ntripToGnssMap[ntripId];

                    // Пересылаем RTCM данные на GNSS устройство
                    if (gnssDevice is BaseDevice baseDevice)
                    {
                        baseDevice.ReceiveNtripData(data);
                    }
                    else
                    {
                        Console.WriteLine("❌ GNSS устройство не поддерживает BaseDevice");
                    }
                }
                else
                {
                    Console.WriteLine($"❌ Нет зарегистрированного GNSS для NTRIP {ntripId}");
                    Console.WriteLine($"Доступные регистрации: {string.Join(", ", _ntripToGnssMap.Keys)}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка пересылки NTRIP->GNSS: {ex.Message}");
            }
        }

        /// <summary>
        /// Проверка, является ли данные RTCM
        /// </summary>
        private static bool IsRtcmData(byte[] data)
        {
            if (data == null || data.Length < 3)
                return false;

            return data[0] == 0xD3; // RTCM начинается с 0xD3
        }

        /// <summary>
        /// Извлечение GGA сообщения из данных GNSS
        /// </summary>
        private static string ExtractGgaMessage(string data)
        {
            if (string.IsNullOrEmpty(data))
                return null;

            // Ищем строку, начинающуюся с $GPGGA или $GNGGA
            var lines = data.Split('\n');
            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();
                if (trimmedLine.StartsWith("$GPGGA") || trimmedLine.StartsWith("$GNGGA"))
                {
                    return trimmedLine + "\r\n";
                }
            }

            return null;
        }
    }
}
