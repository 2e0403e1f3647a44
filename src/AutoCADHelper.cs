using System;

namespace TelteVio
{
    /// <summary>
    /// Вспомогательный класс для подключения к AutoCAD, который решает типичные проблемы
    /// </summary>
    public static class AutoCADHelper
    {
        /// <summary>
        /// Создает надежное подключение к AutoCAD с обработкой всех возможных проблем
        /// </summary>
        /// <param name="createIfNotRunning">Создавать новый экземпляр если не запущен</param>
        /// <returns>AcadConnector (также при неудачном подключении)</returns>
        public static AcadConnector CreateConnection(bool createIfNotRunning = true)
        {
            var connector = new AcadConnector();
            
            if (connector.Connect(createIfNotRunning))
            {
                Console.WriteLine("✓ Подключение успешно. Версия AutoCAD: " + connector.GetAutoCADVersion());
            }
            else
            {
                Console.WriteLine("❌ Не удалось подключиться к AutoCAD");
            }

            // The connector is returned even when Connect failed, so callers must check its
            // connection state before use.
            return connector;
        }
        
        /// <summary>
        /// Проверяет установлен ли AutoCAD вообще
        /// </summary>
        public static bool IsAutoCADInstalled()
        {
            foreach (var version in AcadConnector.AutoCADVersions)
            {
                try
                {
                    // This returns null for an unregistered ProgID; any exception is swallowed so
                    // one bad entry doesn't stop the scan.
                    var type = Type.GetTypeFromProgID(version);
                    if (type != null)
                    {
                        Console.WriteLine($"Найден AutoCAD: {version}");
                        // Stops at the first registered entry, so list order decides which version
                        // is reported.
                        return true;
                    }
                }
                catch { }
            }
            
            return false;
        }
    }
}
