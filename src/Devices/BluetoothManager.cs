/*
 * Collects Bluetooth devices known to Windows from three sources and turns a connection choice
 * into a DeviceConnection object. GetPairedDevices asks the native Bluetooth API first and runs
 * two WMI queries only if that returned nothing. It then appends serial ports that WMI identifies
 * as Bluetooth and drops duplicates. Names from the API and WMI go through
 * CleanBluetoothDeviceName for display, while the raw name is kept in OriginalName.
 * ConnectionFactory maps a ConnectionType and a loosely typed parameter array to the matching
 * connection class, checking only the parameter count before it casts.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    public class BluetoothManager
    {
        /// <summary>
        /// This is the interop mirror of the native device record, passed by reference to
        /// BluetoothFindFirstDevice and BluetoothFindNextDevice. Field order and types follow the
        /// native layout, and the name is an inline 248-character Unicode buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BLUETOOTH_DEVICE_INFO
        {
            /// <summary>
            /// This must hold the marshalled struct size before the struct is passed to the API, as
            /// GetPairedDevicesViaAPI sets it.
            /// </summary>
            public int dwSize;
            public ulong Address;
            public uint ulClassofDevice;
            public bool fConnected;
            public bool fRemembered;
            public bool fAuthenticated;
            public SYSTEMTIME stLastSeen;
            public SYSTEMTIME stLastUsed;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 248)]
            public string szName;
        }

        /// <summary>
        /// This is the search filter for BluetoothFindFirstDevice. The fReturn flags choose which
        /// device categories are listed, and fIssueInquiry asks for a fresh radio scan.
        /// </summary>
        private struct BLUETOOTH_DEVICE_SEARCH_PARAMS
        {
            public int dwSize;
            public bool fReturnAuthenticated;
            public bool fReturnRemembered;
            public bool fReturnUnknown;
            public bool fReturnConnected;
            public bool fIssueInquiry;
            public byte cTimeoutMultiplier;
            public IntPtr hRadio;
        }

        /// <summary>
        /// Parameter block for the device-selection functions imported below.
        /// </summary>
        private struct BLUETOOTH_SELECT_DEVICE_PARAMS
        {
            public int dwSize;
            public int cNumOfClasses;
            public IntPtr prgClassOfDevices;
            public string pszInfo;
            public IntPtr hwndParent;
            public bool fForceAuthentication;
            public bool fShowAuthenticated;
            public bool fShowRemembered;
            public bool fShowUnknown;
            public bool fAddNewDeviceWizard;
            public bool fSkipServicesPage;
            public IntPtr pfnDeviceCallback;
            public IntPtr pvParam;
            public int cNumDevices;
            public IntPtr pDevices;
        }

        /// <summary>
        /// Native date and time layout of eight 16-bit fields, embedded twice in
        /// BLUETOOTH_DEVICE_INFO.
        /// </summary>
        private struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        [DllImport("irprops.cpl", SetLastError = true)]
        private static extern int BluetoothSelectDevices(ref BLUETOOTH_SELECT_DEVICE_PARAMS pbtsdp);

        [DllImport("irprops.cpl", SetLastError = true)]
        private static extern bool BluetoothSelectDevicesFree(ref BLUETOOTH_SELECT_DEVICE_PARAMS pbtsdp);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern int BluetoothFindDeviceClose(IntPtr hFind);

        /// <summary>
        /// Fills the record with the first device and returns a search handle. IntPtr.Zero means
        /// nothing was found; a non-zero handle is released with BluetoothFindDeviceClose.
        /// </summary>
        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern IntPtr BluetoothFindFirstDevice(ref BLUETOOTH_DEVICE_SEARCH_PARAMS pbtsp, ref BLUETOOTH_DEVICE_INFO pbtdi);

        /// <summary>
        /// Overwrites the same record with the next device and returns false when the enumeration
        /// ends.
        /// </summary>
        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern bool BluetoothFindNextDevice(IntPtr hFind, ref BLUETOOTH_DEVICE_INFO pbtdi);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern int BluetoothGetDeviceInfo(IntPtr hRadio, ref BLUETOOTH_DEVICE_INFO pbtdi);

        /// <summary>
        /// Merges the three sources. For example, if the API returns two devices and one Bluetooth
        /// serial port exists, the WMI queries are skipped and three entries reach Distinct.
        /// Distinct relies on BluetoothDeviceInfo equality to decide which entries count as
        /// duplicates.
        /// </summary>
        public static List<BluetoothDeviceInfo> GetPairedDevices()
        {
            var pairedDevices = new List<BluetoothDeviceInfo>();

            // Метод 1: Windows API для Bluetooth
            try
            {
                pairedDevices.AddRange(GetPairedDevicesViaAPI());
            }
            catch { /* Silent fail */ }

            // Метод 2: WMI для Bluetooth устройств
            if (!pairedDevices.Any())
            {
                // This runs only when the API produced nothing, so WMI results never mix with API
                // results.
                pairedDevices.AddRange(GetPairedDevicesViaWMI());
            }

            // Метод 3: Поиск через SerialPort для Bluetooth COM-портов
            pairedDevices.AddRange(GetBluetoothComPorts());

            return pairedDevices.Distinct().ToList();
        }

        /// <summary>
        /// Strips COM tags, pairing markers, any parenthesised text and generic words from a name
        /// for display. Example: in "GNSS Receiver (COM5)" the first pattern removes " COM5",
        /// leaving "GNSS Receiver ()". The parenthesis pattern then removes " ()", so the result is
        /// "GNSS Receiver". If nothing but whitespace remains, the original name is returned.
        /// </summary>
        private static string CleanBluetoothDeviceName(string originalName)
        {
            // A null or empty name is returned unchanged.
            if (string.IsNullOrEmpty(originalName)) return originalName;

            string cleaned = originalName;

            // Убираем COM порт: (COM5), (COM6), (COM3) и т.д.
            cleaned = Regex.Replace(cleaned, @"\s*COM[0-9]{1,3}", "", RegexOptions.IgnoreCase);

            // Убираем "(сопряжено)", "сопряжено", "Paired" и т.д.
            cleaned = Regex.Replace(cleaned, @"\s*\(сопряжено\)|\s*сопряжено|\s*\(paired\)|\s*paired", "", RegexOptions.IgnoreCase);

            // Убираем любые другие служебные суффиксы
            cleaned = Regex.Replace(cleaned, @"\s*\(.*?\)", "");

            // Убираем слова типа "Bluetooth", "Устройство"
            string[] wordsToRemove = { "bluetooth", "устройство", "device", "serial", "стандартный", "standard" };
            foreach (var word in wordsToRemove)
            {
                // The \b anchors remove only whole words, so "serial" is not cut out of a longer
                // word. None of the listed words contains a regex metacharacter, so they are
                // joined into the pattern unescaped.
                cleaned = Regex.Replace(cleaned, @"\b" + word + @"\b", "", RegexOptions.IgnoreCase);
            }

            // Убираем лишние пробелы
            cleaned = cleaned.Trim().Replace("()", "").Replace("( )", "").Trim();

            // Collapses the gaps left where words were removed from the middle of the name.
            cleaned = Regex.Replace(cleaned, @"\s+", " "); // Множественные пробелы в один

            // Если все удалилось, возвращаем оригинальное имя
            if (string.IsNullOrWhiteSpace(cleaned)) return originalName;

            return cleaned.Trim();
        }

        /// <summary>
        /// Lists remembered, authenticated and connected devices without starting an inquiry, so
        /// only devices Windows already knows are returned and no scan delay occurs. Devices with
        /// empty names are skipped. The address is printed as at least 12 upper-case hex digits, so
        /// 0x1A2B becomes "000000001A2B". Errors are only written to the debug output, and whatever
        /// was collected is returned.
        /// </summary>
        private static List<BluetoothDeviceInfo> GetPairedDevicesViaAPI()
        {
            var devices = new List<BluetoothDeviceInfo>();

            try
            {
                var searchParams = new BLUETOOTH_DEVICE_SEARCH_PARAMS
                {
                    dwSize = Marshal.SizeOf(typeof(BLUETOOTH_DEVICE_SEARCH_PARAMS)),
                    fReturnAuthenticated = true,
                    fReturnRemembered = true,
                    fReturnUnknown = false,
                    fReturnConnected = true,
                    fIssueInquiry = false,
                    cTimeoutMultiplier = 0
                };

                BLUETOOTH_DEVICE_INFO deviceInfo = new BLUETOOTH_DEVICE_INFO();
                // dwSize is set once; the same struct is then reused for every FindNext call.
                deviceInfo.dwSize = Marshal.SizeOf(typeof(BLUETOOTH_DEVICE_INFO));

                IntPtr findHandle = BluetoothFindFirstDevice(ref searchParams, ref deviceInfo);

                if (findHandle != IntPtr.Zero)
                {
                    // A do-while is used because BluetoothFindFirstDevice has already filled
                    // deviceInfo with the first device.
                    do
                    {
                        if (!string.IsNullOrEmpty(deviceInfo.szName))
                        {
                            // 🔥 ГОТОВИМ ОТФИЛЬТРОВАННОЕ ИМЯ
                            string cleanName = CleanBluetoothDeviceName(deviceInfo.szName);

                            devices.Add(new BluetoothDeviceInfo
                            {
                                Name = cleanName, // ✅ Чистое имя для GUI
                                OriginalName = deviceInfo.szName, // ✅ Полное имя для системы
                                Address = deviceInfo.Address.ToString("X12"),
                                IsPaired = deviceInfo.fRemembered || deviceInfo.fAuthenticated,
                                IsConnected = deviceInfo.fConnected,
                                ConnectionType = ConnectionType.BluetoothClassic
                            });
                        }
                    }
                    while (BluetoothFindNextDevice(findHandle, ref deviceInfo));

                    // Releases the search handle opened by BluetoothFindFirstDevice.
                    BluetoothFindDeviceClose(findHandle);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Bluetooth API error: {ex.Message}");
            }

            return devices;
        }

        /// <summary>
        /// Runs two WMI queries in turn and puts both results in one list. The first returns Plug
        /// and Play entities of a fixed device class, excluding names that contain "Adapter". The
        /// second returns Win32_BluetoothDevice rows. The same device can therefore appear twice
        /// before GetPairedDevices applies Distinct. An exception in either query ends the method
        /// and returns what was collected so far.
        /// </summary>
        private static List<BluetoothDeviceInfo> GetPairedDevicesViaWMI()
        {
            var devices = new List<BluetoothDeviceInfo>();

            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_PnPEntity WHERE ClassGuid = '{e0cbf06c-cd8b-4647-bb8a-263b43f0f974}'"))
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        var name = device["Name"]?.ToString();
                        var deviceId = device["DeviceID"]?.ToString();

                        // The "Adapter" exclusion is a case-sensitive substring match.
                        if (!string.IsNullOrEmpty(name) && !name.Contains("Adapter"))
                        {
                            // 🔥 ГОТОВИМ ОТФИЛЬТРОВАННОЕ ИМЯ
                            string cleanName = CleanBluetoothDeviceName(name);

                            devices.Add(new BluetoothDeviceInfo
                            {
                                Name = cleanName, // ✅ Чистое имя
                                OriginalName = name, // ✅ Полное имя
                                Address = ExtractBluetoothAddress(deviceId),
                                IsPaired = true,
                                IsConnected = false,
                                ConnectionType = ConnectionType.BluetoothClassic
                            });
                        }
                    }
                }

                // Дополнительный метод: Перебор известных Bluetooth устройств
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_BluetoothDevice"))
                {
                    foreach (ManagementObject device in searcher.Get())
                    {
                        var name = device["Name"]?.ToString();
                        var address = device["Address"]?.ToString();

                        if (!string.IsNullOrEmpty(name))
                        {
                            // 🔥 ГОТОВИМ ОТФИЛЬТРОВАННОЕ ИМЯ
                            string cleanName = CleanBluetoothDeviceName(name);

                            devices.Add(new BluetoothDeviceInfo
                            {
                                Name = cleanName, // ✅ Чистое имя
                                OriginalName = name, // ✅ Полное имя
                                Address = address,
                                IsPaired = true,
                                IsConnected = device["Connected"]?.ToString() == "True",
                                ConnectionType = ConnectionType.BluetoothClassic
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"WMI Bluetooth error: {ex.Message}");
            }

            return devices;
        }

        /// <summary>
        /// Keeps each serial port name that IsBluetoothComPort accepts, and that check runs one WMI
        /// query per port. The port name is used as both Address and ComPort, and the display name
        /// is not cleaned.
        /// </summary>
        private static List<BluetoothDeviceInfo> GetBluetoothComPorts()
        {
            var devices = new List<BluetoothDeviceInfo>();

            try
            {
                string[] ports = SerialPort.GetPortNames();
                foreach (string port in ports)
                {
                    if (IsBluetoothComPort(port))
                    {
                        string displayName = $"Bluetooth Serial ({port})";
                        devices.Add(new BluetoothDeviceInfo
                        {
                            Name = displayName,
                            OriginalName = displayName, // Для COM портов оставляем как есть
                            Address = port,
                            IsPaired = true,
                            IsConnected = false,
                            ComPort = port,
                            ConnectionType = ConnectionType.BluetoothClassic
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Bluetooth COM ports error: {ex.Message}");
            }

            return devices;
        }

        /// <summary>
        /// Returns the third backslash-separated segment of a device ID, cut at its first
        /// underscore. Example: "X\Y\Z_1" gives "Z". IDs with fewer than three segments are
        /// returned whole, and null or empty input gives an empty string.
        /// </summary>
        private static string ExtractBluetoothAddress(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId)) return string.Empty;

            var parts = deviceId.Split('\\');
            if (parts.Length >= 3)
            {
                var address = parts[2].Split('_')[0];
                return address;
            }

            return deviceId;
        }

        /// <summary>
        /// Accepts the port when its Win32_SerialPort row has a non-empty PNP device ID that
        /// contains "BTHENUM", or when its name contains "bluetooth" in any case. A port with no
        /// matching row returns false. If the query throws, only the name is tested: any name
        /// starting with "COM" and at most 8 characters long, such as "COM12", is accepted.
        /// </summary>
        private static bool IsBluetoothComPort(string portName)
        {
            try
            {
                // Doubles backslashes and escapes single quotes so the name can sit inside the
                // quoted WQL literal.
                string escapedPortName = portName.Replace("\\", "\\\\").Replace("'", "\\'");
                using (var searcher = new ManagementObjectSearcher(
                    $"SELECT * FROM Win32_SerialPort WHERE DeviceID = '{escapedPortName}'"))
                {
                    foreach (ManagementObject port in searcher.Get())
                    {
                        var pnpDeviceId = port["PNPDeviceID"]?.ToString();
                        var name = port["Name"]?.ToString();

                        if (!string.IsNullOrEmpty(pnpDeviceId) &&
                            (pnpDeviceId.Contains("BTHENUM") ||
                             (name != null && name.ToLower().Contains("bluetooth"))))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                return portName.StartsWith("COM") && portName.Length <= 8;
            }

            return false;
        }

        /// <summary>
        /// Returns the DeviceID of each BTHENUM serial port whose Name contains deviceName,
        /// ignoring case. An empty deviceName matches every such port. A null deviceName throws
        /// inside the try once a port with both values is reached, which yields an empty list.
        /// </summary>
        public static List<string> GetBluetoothComPortsForDevice(string deviceName)
        {
            var comPorts = new List<string>();

            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT * FROM Win32_SerialPort WHERE PNPDeviceID LIKE '%BTHENUM%'"))
                {
                    foreach (ManagementObject port in searcher.Get())
                    {
                        var portName = port["Name"]?.ToString();
                        var devicePort = port["DeviceID"]?.ToString();

                        if (!string.IsNullOrEmpty(portName) && !string.IsNullOrEmpty(devicePort))
                        {
                            if (portName.ToLower().Contains(deviceName.ToLower()))
                            {
                                comPorts.Add(devicePort);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Get Bluetooth COM ports error: {ex.Message}");
            }

            return comPorts;
        }

        /// <summary>
        /// Opens the port on a thread-pool thread, waits 100 ms and reports whether it is still
        /// open. Any exception gives false. The port is closed and disposed before returning, so
        /// the probe leaves nothing open.
        /// </summary>
        public static async Task<bool> TestBluetoothConnection(string portName, int baudRate = 9600)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using (var testPort = new SerialPort(portName, baudRate))
                    {
                        testPort.Open();
                        System.Threading.Thread.Sleep(100);
                        bool isOpen = testPort.IsOpen;
                        testPort.Close();
                        return isOpen;
                    }
                }
                catch
                {
                    return false;
                }
            });
        }

        public BluetoothManager() { }
    }

    // ConnectionFactory - КЛАСС ВНУТРИ ТОГО ЖЕ ФАЙЛА
    public static class ConnectionFactory
    {
        /// <summary>
        /// Logs the type and each parameter to the console, then dispatches on the type. Parameters
        /// are positional: Serial takes a port name and an optional baud rate, and BluetoothClassic
        /// takes an address and a baud rate. TcpIp takes a host and a port; NTRIP takes a host,
        /// port, mount point, user name and password. Example:
        /// CreateConnection(ConnectionType.TcpIp, "rover", 2101) builds a TcpIpConnection with a
        /// 5000 ms timeout.
        /// </summary>
        public static DeviceConnection CreateConnection(ConnectionType type, params object[] parameters)
        {
            Console.WriteLine($"🔧 ConnectionFactory.CreateConnection: {type}, параметров: {parameters?.Length ?? 0}");
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    Console.WriteLine($"  Параметр {i}: {parameters[i]} (тип: {parameters[i]?.GetType().Name})");
                }
            }

            switch (type)
            {
                case ConnectionType.Serial:
                    return CreateSerialConnection(parameters);
                case ConnectionType.BluetoothClassic:
                    if (parameters.Length >= 2)
                    {
                        string address = parameters[0] as string;
                        // Convert.ToInt32 accepts an int, another numeric type or a numeric string
                        // such as "115200". A non-string address becomes null through the as cast.
                        int baudRate = Convert.ToInt32(parameters[1]);
                        Console.WriteLine($"✅ Создаем BluetoothClassicConnection: {address}, {baudRate}");
                        return new BluetoothClassicConnection(address, baudRate);
                    }
                    else
                    {
                        throw new ArgumentException($"Для Bluetooth Classic требуется адрес устройства и скорость. Получено параметров: {parameters.Length}");
                    }
                case ConnectionType.TcpIp:
                    return CreateTcpIpConnection(parameters);
                case ConnectionType.NTRIP:
                    return CreateNtripConnection(parameters);
                default:
                    throw new NotSupportedException($"Connection type {type} not supported");
            }
        }

        /// <summary>
        /// Uses fixed 8N1 framing (no parity, 8 data bits, one stop bit). The baud rate defaults to
        /// 9600 when only a port name is given.
        /// </summary>
        private static DeviceConnection CreateSerialConnection(object[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
                throw new ArgumentException("Serial connection requires port name");

            string portName = parameters[0] as string;
            int baudRate = parameters.Length > 1 ? Convert.ToInt32(parameters[1]) : 9600;
            System.Console.WriteLine($"✅ Создаем SerialConnection: {portName}, {baudRate}");

            System.Console.WriteLine($"✅ Создаем SerialConnection: {portName}, {baudRate}");

            return new SerialConnection(portName, baudRate,
                System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
        }

        private static DeviceConnection CreateBluetoothClassicConnection(object[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
                throw new ArgumentException("Bluetooth connection requires port name");

            string portName = parameters[0] as string;
            int baudRate = parameters.Length > 1 ? (int)parameters[1] : 9600;

            return new BluetoothClassicConnection(portName, baudRate);
        }

        private static DeviceConnection CreateTcpIpConnection(object[] parameters)
        {
            if (parameters == null || parameters.Length < 2)
                throw new ArgumentException("TCP connection requires host and port");

            string host = parameters[0] as string;
            // This is an unboxing cast, so the port must be passed as an int. A long or a string
            // throws InvalidCastException.
            int port = (int)parameters[1];
            int receiveTimeout = 5000;

            return new TcpIpConnection(host, port, receiveTimeout);
        }

        /// <summary>
        /// All five values are required. The port must be a boxed int, and the string fields become
        /// null if they are given another type.
        /// </summary>
        private static DeviceConnection CreateNtripConnection(object[] parameters)
        {
            if (parameters == null || parameters.Length < 5)
                throw new ArgumentException("NTRIP connection requires host, port, mountPoint, username and password");

            string host = parameters[0] as string;
            int port = (int)parameters[1];
            string mountPoint = parameters[2] as string;
            string username = parameters[3] as string;
            string password = parameters[4] as string;

            return new NtripConnection(host, port, mountPoint, username, password);
        }
    }
}
