/*
 * Drives a total station over a text connection. Named commands such as "dist" or "set_station"
 * are turned into device text by a TS_DataProcessor chosen by a protocol name, split into lines
 * and sent one line at a time with CR LF and a pause after each. Incoming bytes are decoded as
 * UTF-8 and passed to the same processor, and a valid measurement is re-raised as a string through
 * OnDataReceived. Startup queries mode and prism settings, then starts a 30 second timer that
 * requests the battery level while the main form reports no other measurement in progress.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelteVio.Devices
{
    public class UniversalTotalStation : BaseDevice
    {
        /// <summary>
        /// Captured once in the constructor; startup and the battery timer read its flags and reach
        /// the device through its CurrentTacheometer.
        /// </summary>
        private readonly MainForm mainForm;
        /// <summary>
        /// Formats outgoing commands and parses incoming text; its protocol is fixed when the
        /// constructor calls Initialize.
        /// </summary>
        private TS_DataProcessor tsProcessor;
        private System.Threading.Timer batteryTimer;
        /// <summary>
        /// Mirrors whether batteryTimer is scheduled, so repeated start or stop calls do nothing.
        /// </summary>
        private bool isTimerRunning = false;

        /// <summary>
        /// The protocol name comes only from the third extra parameter; with fewer than three
        /// parameters or a null third one, the default name is kept. The processor is initialized
        /// before the connection. If MainForm.CurrentInstance is null, the constructor throws after
        /// the connection and timer have already been set up.
        /// </summary>
        public UniversalTotalStation(DeviceConnection connection, params object[] additionalParams)
        {
            DeviceId = "TS_" + Guid.NewGuid().ToString().Substring(0, 8);
            DeviceType = "TotalStation";

            // Определяем протокол (по умолчанию Leica)
            string protocol = "Leica GeoCom";

            // Безопасная проверка параметров
            if (additionalParams != null && additionalParams.Length > 0)
            {
                // Проверяем длину массива перед обращением к элементам
                if (additionalParams.Length >= 3)
                {
                    protocol = additionalParams[2]?.ToString() ?? "Leica GeoCom";
                }
            }

            // Инициализируем процессор данных
            tsProcessor = new TS_DataProcessor(this);
            tsProcessor.Initialize(protocol);

            InitializeConnection(connection);

            // Создаем таймер для периодического получения уровня батареи
              batteryTimer = new Timer(BatteryTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // Сохраняем ссылку на MainForm
            mainForm = MainForm.CurrentInstance;
            if (mainForm == null)
            {
                throw new InvalidOperationException("MainForm не инициализирован");
            }
        }


        public DeviceConnection GetConnection()
        {
            return Connection;
        }

        /// <summary>
        /// Each chunk is logged and then parsed, and only a result flagged as a valid measurement
        /// is forwarded as text. The base handler receives the raw bytes in every case, including
        /// after a parsing error, which also empties the processor's buffer. A chunk that splits a
        /// multi-byte UTF-8 character is decoded on its own, so that character becomes replacement
        /// characters.
        /// </summary>
        protected override void OnConnectionDataReceived(object sender, byte[] data)
        {
            try
            {
                // Преобразуем byte[] в string
                string receivedData = Encoding.UTF8.GetString(data);
                Console.WriteLine($"📥 Получены данные от тахеометра: {FormatForLog(receivedData)}");

                // Обрабатываем данные через процессор
                var tsData = tsProcessor.ProcessIncomingData(receivedData);

                if (tsData.HasValidMeasurement)
                {
                    OnDataReceived(tsData.ToString());
                }

                // Вызываем базовый метод
                base.OnConnectionDataReceived(sender, data);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка обработки данных тахеометра: {ex.Message}");
                tsProcessor.ClearBuffer(); // Очищаем буфер при ошибке
                base.OnConnectionDataReceived(sender, data);
            }
        }

        /// <summary>
        /// Waits 500 ms in total, then queries mode, prism and prism correction 300 ms apart
        /// through the main form's current device rather than this instance, and starts battery
        /// polling last.
        /// </summary>
        protected override async Task InitializeDeviceAsync()
        {
            await Task.Delay(200);
            await Task.Delay(300);
            await mainForm.CurrentTacheometer.GetModeAsync();
            await Task.Delay(300);
            await mainForm.CurrentTacheometer.GetPrismAsync();
            await Task.Delay(300);
            await mainForm.CurrentTacheometer.GetPrismCorrAsync();

            // Запускаем таймер для получения уровня батареи
            StartBatteryMonitoring();
        }

        /// <summary>
        /// Parameters are used only when they are a double[]; anything else reaches the formatter
        /// as null. The formatted text may hold several commands separated by CR LF or LF; empty
        /// pieces are dropped, and each remaining piece is sent with CR LF followed by a 500 ms
        /// pause. Example: "A\r\nB\n" goes out as "A\r\n" then "B\r\n" and takes at least one
        /// second. Errors set the status to Error and return false.
        /// </summary>
        public override async Task<bool> SendCommandAsync(string command, object parameters = null)
        {
            // Checked before formatting, so a disconnected device never reaches the processor.
            if (!IsConnected || Connection == null)
            {
                Console.WriteLine($"❌ Устройство не подключено, команда {command} не отправлена");
                return false;
            }

            try
            {
                // Форматируем команду с помощью процессора
                double[] paramArray = parameters as double[];
                string formattedCommand = tsProcessor.FormatCommandForSending(command, paramArray);

                Console.WriteLine($"📤 Отправка команды тахеометру: {command}");

                // Разделяем составные команды (например, команда установки станции)
                var commands = formattedCommand.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                int totalBytesSent = 0;
                foreach (var cmd in commands)
                {
                    // Добавляем окончание, если его нет (для команд, которые еще не прошли через FormatCommand)
                    string fullCommand = cmd.EndsWith("\r\n") ? cmd : cmd + "\r\n";

                    Console.WriteLine($"🔧 Полная команда: {FormatForLog(fullCommand)}");

                    var bytesSent = await Connection.SendAsync(fullCommand);
                    totalBytesSent += bytesSent;

                    Console.WriteLine($"✅ Отправлено байт: {bytesSent}");

                    // Задержка между командами
                    await Task.Delay(500);
                }

                // A command that formats to no non-empty lines sends nothing and so returns false.
                return totalBytesSent > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка отправки команды {command}: {ex.Message}");
                OnStatusChanged(DeviceStatus.Error, $"TS command error: {ex.Message}");
                return false;
            }
        }
        public override async Task<bool> SendCommandAsync(byte[] command, object parameters = null)
        {
            if (!IsConnected || Connection == null)
            {
                Console.WriteLine($"❌ Устройство не подключено, команда {command} не отправлена");
                return false;
            }

            try
            {
                string formattedCommand = "";

                string fullCommand = formattedCommand +"\r\n";

                Console.WriteLine($"📤 Отправка команды тахеометру: {command}");

                Console.WriteLine($"🔧 Полная команда: {FormatForLog(fullCommand)}");

                var bytesSent = await Connection.SendAsync(fullCommand);

                Console.WriteLine($"✅ Команда отправлена, байт: {bytesSent}");


                return bytesSent > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Ошибка отправки команды {command}: {ex.Message}");
                OnStatusChanged(DeviceStatus.Error, $"TS command error: {ex.Message}");
                return false;
            }
        }
        /// <summary>
        /// Escapes CR, LF and the 0x03 control character so each command prints on one log line;
        /// e.g. a trailing CR LF appears as the four visible characters \r\n.
        /// </summary>
        private string FormatForLog(string command)
        {
            return command.Replace("\r", "\\r").Replace("\n", "\\n").Replace("\x03", "\\x03");
        }
        /// <summary>
        /// The first tick fires immediately and later ticks every 30 seconds.
        /// </summary>
        public void StartBatteryMonitoring()
        {
            if (!isTimerRunning)
            {
                batteryTimer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(30));
                isTimerRunning = true;
                Console.WriteLine("🔋 Мониторинг уровня батареи запущен (каждые 30 сек)");
            }
        }

        /// <summary>
        /// Suspends the timer without disposing it, so StartBatteryMonitoring can resume it later.
        /// </summary>
        public void StopBatteryMonitoring()
        {
            if (isTimerRunning)
            {
                batteryTimer.Change(Timeout.Infinite, Timeout.Infinite);
                isTimerRunning = false;
                Console.WriteLine("⏹\uFE0F Мониторинг уровня батареи остановлен");
            }
        }

        /// <summary>
        /// Runs on a timer thread as async void and swallows every exception itself. The request is
        /// skipped while any of the four main form flags is set or the device is disconnected, so
        /// battery polling does not interleave with a measurement.
        /// </summary>
        private async void BatteryTimerCallback(object state)
        {
            if (
                mainForm.SurvFlag==false &&
                mainForm.mapflag == false &&
                mainForm.zasech_dist_flag == false &&
                mainForm.orient_dist_flag == false
                )//если не происходит других измерений
            {
            try
            {
                if (IsConnected)
                {
                    await mainForm.CurrentTacheometer.GetBatteryLevelAsync();
                }

            }
            catch (Exception)
            {

            }
        }

        }



        /// <summary>
        /// Each wrapper sends one keyword and discards the returned bool, so a failure shows only
        /// in the log or status; any reply arrives later through OnConnectionDataReceived, not as a
        /// return value.
        /// </summary>
        public async Task MeasureDistanceAsync()
        {
            await SendCommandAsync("dist", null);
        }

        public async Task MeasureGetSurvAsync()
        {
            await SendCommandAsync("get_surv", null);
        }

        public async Task StopMeasureAsync()
        {
            await SendCommandAsync("stop_surv", null);
        }

        public async Task MeasureAnglesAsync()
        {
            await SendCommandAsync("angle", null);
        }

        public async Task laser_on_Async()
        {
            await SendCommandAsync("laser_on", null);
        }

        public async Task laser_off_Async()
        {
            await SendCommandAsync("laser_off", null);
        }

        public async Task GetStationInfoAsync()
        {
            await SendCommandAsync("get_station", null);
        }

        /// <summary>
        /// The six values travel as a double[] in exactly this order, which is the only parameter
        /// form the formatter receives; the formatted station setup can span several lines, each
        /// sent with its own pause.
        /// </summary>
        public async Task SetStationAsync(double x, double y, double z, double hi, double ht, double orient)
        {
            double[] parametr = { x, y, z, hi, ht, orient };
            await SendCommandAsync("set_station", parametr);
        }

        /// <summary>
        /// Same parameter layout as SetStationAsync, under a different keyword.
        /// </summary>
        public async Task SetStationAngleAsync(double x, double y, double z, double hi, double ht, double orient)
        {
            double[] parametr = { x, y, z, hi, ht, orient };
            await SendCommandAsync("set_station_angle", parametr);
        }

        public async Task GetBatteryLevelAsync()
        {
            await SendCommandAsync("get_bat", null);
        }

        /// <summary>
        /// The caller's array is passed through as is; a null array behaves like no parameters.
        /// </summary>
        public async Task SetPrismAsync(double[] parametr)
        {
            await SendCommandAsync("set_prism", parametr);
        }

        public async Task SetPrismCorrAsync(double[] parametr)
        {
            await SendCommandAsync("set_prism_corr", parametr);
        }

        public async Task GetPrismAsync()
        {
            await SendCommandAsync("get_prism", null);
        }

        public async Task GetPrismCorrAsync()
        {
            await SendCommandAsync("get_prism_corr", null);
        }

        /// <summary>
        /// Mode setters use the keywords fine, norm, track and long; GetModeAsync, which startup
        /// also calls, queries the current mode.
        /// </summary>
        public async Task SetFineModeAsync()
        {
            await SendCommandAsync("fine", null);
        }

        public async Task SetNormalModeAsync()
        {
            await SendCommandAsync("norm", null);
        }

        public async Task SetTrackingModeAsync()
        {
            await SendCommandAsync("track", null);
        }

        public async Task SetLongRangeModeAsync()
        {
            await SendCommandAsync("long", null);
        }

        public async Task GetModeAsync()
        {
            await SendCommandAsync("get_mode", null);
        }






        public async Task EGLONAsync()
        {
            await SendCommandAsync("EGL_ON", null);
        }

        public async Task EGLOFFAsync()
        {
            await SendCommandAsync("EGL_OFF", null);
        }

        /// <summary>
        /// Search, lock and tracking commands carry no parameters; the formatter alone decides what
        /// is sent for each keyword.
        /// </summary>
        public async Task SearchRightAsync()
        {
            await SendCommandAsync("search_right", null);
        }

        public async Task SearchLeftAsync()
        {
            await SendCommandAsync("search_left", null);
        }

        public async Task LockStateONAsync()
        {
            await SendCommandAsync("LockState_on", null);
        }

        public async Task LockStateOFFAsync()
        {
            await SendCommandAsync("LockState_off", null);
        }


        public async Task EnableAutoTrackingAsync()
        {
            await SendCommandAsync("auto_tracking", null);
        }

        public async Task RotateFaceAsync()
        {
            await SendCommandAsync("rotate_face", null);
        }

        public async Task FineAdjustAsync()
        {
            await SendCommandAsync("fine_adjust", null);
        }





        /// <summary>
        /// Motor commands encode direction and step 1, 2 or 3 in the keyword itself rather than as
        /// a numeric parameter; stop_motor halts motion.
        /// </summary>
        public async Task StopMotorsAsync()
        {
            await SendCommandAsync("stop_motor", null);
        }

        public async Task MotorLeft1Async()
        {
            await SendCommandAsync("motor_left1", null);
        }

        public async Task MotorLeft2Async()
        {
            await SendCommandAsync("motor_left2", null);
        }

        public async Task MotorLeft3Async()
        {
            await SendCommandAsync("motor_left3", null);
        }

        public async Task MotorRight1Async()
        {
            await SendCommandAsync("motor_right1", null);
        }

        public async Task MotorRight2Async()
        {
            await SendCommandAsync("motor_right2", null);
        }

        public async Task MotorRight3Async()
        {
            await SendCommandAsync("motor_right3", null);
        }

        public async Task MotorUp1Async()
        {
            await SendCommandAsync("motor_up1", null);
        }

        public async Task MotorUp2Async()
        {
            await SendCommandAsync("motor_up2", null);
        }

        public async Task MotorUp3Async()
        {
            await SendCommandAsync("motor_up3", null);
        }

        public async Task MotorDown1Async()
        {
            await SendCommandAsync("motor_down1", null);
        }

        public async Task MotorDown2Async()
        {
            await SendCommandAsync("motor_down2", null);
        }

        /// <summary>
        /// When a send succeeds it ends with the 500 ms pause, so awaited motor commands issued in
        /// sequence are spaced at least that far apart.
        /// </summary>
        public async Task MotorDown3Async()
        {
            await SendCommandAsync("motor_down3", null);
        }
    }
}
