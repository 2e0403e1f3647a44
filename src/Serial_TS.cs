using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Console = System.Console;
using Keys = System.Windows.Forms.Keys;
using Timer = System.Threading.Timer;

namespace TelteVio
{
    public class Serial_TS : Form
    {
        static Serial_TS()
        {
            // Runs once before the first instance is built. New threads, including timer and pool
            // threads, then default to the invariant culture, so numbers parse and format with '.'
            // whatever the Windows locale.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        private string settingsFilePath = MainForm.appDataPath + "\\SerialTSSettings.txt";
        public ITSCommandService _commandService;
        private readonly object _serialLock = new object();
        private Task _tsDataProcessingTask;
        private CancellationTokenSource _tsCancellationTokenSource;

        private MainForm mainForm;


        private SerialPort serialPort;
        private TS_protocol tsProtocol;
        private System.Timers.Timer batteryCheckTimer;
        private const int SerialTimeout = 5000;
        private System.Timers.Timer _connectionMonitorTimer;
        private DateTime _lastSuccessfulCommunication;
        private DateTime lastMessageTime = DateTime.MinValue;
        private StringBuilder messageBuffer = new StringBuilder();

        private const double messageDelay = 0.1;

        private System.ComponentModel.IContainer components = null;

        internal GroupBox GroupBox1;
        internal Label Label9;
        internal Label Label1;
        internal Label Label8;
        internal Label Label2;
        internal Label Label7;
        internal Label Label3;
        internal ComboBox boxDataBits;
        internal Label Label4;
        internal ComboBox boxSpeed;
        internal Label Label5;
        internal Label Label6;
        internal ComboBox ComboBox1;
        internal ComboBox boxSerialPort;
        internal Button OK_Button_Motion;
        internal Button Cancel_Button;
        private Button button1;
        private Button button2;


        public Serial_TS(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
            InitializeSerialPort();
            LoadSerialTSSettings();
            batteryCheckTimer = new System.Timers.Timer();
            batteryCheckTimer.Interval = 30000;
            batteryCheckTimer.Elapsed += OnBatteryCheckTimerElapsed;
            batteryCheckTimer.AutoReset = true;

            // Таймер для проверки связи
            _connectionMonitorTimer = new System.Timers.Timer();
            _connectionMonitorTimer.Interval = 10000;
            _connectionMonitorTimer.Elapsed += CheckConnectionStatus;
            _connectionMonitorTimer.AutoReset = true;
            
            // The service is built with the tsProtocol current at construction. button1_Click
            // replaces it once a port is opened.
            _commandService = new TSCommandService(serialPort, tsProtocol, message => mainForm.LogEvent(message));
            _tsCancellationTokenSource = new CancellationTokenSource();
            StartTSDataProcessing();
        }

        /// <summary>
        /// async void: callers cannot await the send or catch its exceptions. While this port is
        /// closed, the command goes to the connected total station, as Prism does.
        /// </summary>
        public async void SendMessage(string message, double[] parameters = null)
        {
            if (!IsConnected && mainForm.IsTacheometerAvailable)
                await mainForm.CurrentTacheometer.SendCommandAsync(message, parameters);
            else
                await _commandService.SendCommandAsync(message, parameters);
        }

        public bool IsConnected => _commandService.IsConnected;

         private void StartTSDataProcessing()
        {
            // This loop runs every 100 ms until cancelled; bytes are read in SerialPort_DataReceived.
            // After an error it waits 1000 ms, so one error does not end it.
            _tsDataProcessingTask = Task.Run(() => ProcessTSDataAsync(_tsCancellationTokenSource.Token), _tsCancellationTokenSource.Token);
        }

        public async Task ProcessTSDataAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (serialPort != null && serialPort.IsOpen)
                    {
                        // Incoming bytes are read only in SerialPort_DataReceived.
                    }
                    await Task.Delay(100, cancellationToken);
                }
                catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Логирование ошибки
                    Console.WriteLine($"Ошибка при обработке данных TotalStation: {ex.Message}");
                    await Task.Delay(1000, cancellationToken);
                }
            }
        }
        private async Task ParseAndProcessTSData(string data)
        {
            try
            {
                // Parse and survey errors are only written to the console. One bad packet does not
                // stop later ones.
                TSData tsData = tsProtocol.ParseResponse(data);
                await mainForm.survey.ProcessTSAsync(tsData);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка при парсинге данных TotalStation: {ex.Message}");
            }
        }

        /// <summary>
        /// Tries ConnectTS every SerialTimeout ms while the port is closed, until cancelled.
        /// </summary>
        private async Task ReconnectTSAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (!serialPort.IsOpen)
                    {
                        ConnectTS();
                    }
                    await Task.Delay(SerialTimeout, cancellationToken);
                }
                catch (Exception ex)
                {
                    // Логирование ошибки
                    Console.WriteLine($"Ошибка при повторном подключении TotalStation: {ex.Message}");
                    await Task.Delay(SerialTimeout, cancellationToken);
                }
            }
        }
        private void ConnectTS()
        {
            try
            {
                // Only the port name and speed come from the dialog. The line is fixed at 8 data
                // bits, no parity, one stop bit and XON/XOFF. If no port is listed, SelectedItem
                // is null and the error ends up in the catch below.
                serialPort.PortName = boxSerialPort.SelectedItem.ToString();
                serialPort.BaudRate = Int32.Parse(boxSpeed.SelectedItem.ToString());
                serialPort.Parity = Parity.None;
                serialPort.DataBits = 8;
                serialPort.StopBits = StopBits.One;
                serialPort.Handshake = Handshake.XOnXOff;
                serialPort.Open();
                button1.Text = "Отключить";
                mainForm.LogEvent("Подключено к TotalStation.");
                mainForm.ChangeItemTextColor(0, Color.Red);
                batteryCheckTimer.Start(); // Начать проверку заряда батареи
                _connectionMonitorTimer.Start();
                // Reset after Open so the connection monitor measures silence from the moment of
                // connecting, not from an older timestamp.
                _lastSuccessfulCommunication = DateTime.Now;
                this.Hide();
            }
            catch (Exception ex)
            {
                // Red text on item 0 means connected. On failure the colour returns to the one for
                // the current theme.
                mainForm.LogEvent("Ошибка подключения к TotalStation: " + ex.Message);
                // Цвет текста по текущей теме
                if (mainForm.main_isLightTheme)
                {
                    mainForm.ChangeItemTextColor(0, Color.Black); // Устанавливаем черный цвет текста
                }
                else
                {
                    mainForm.ChangeItemTextColor(0, Color.White); // Устанавливаем белый цвет текста
                }
            }
        }
        public void DisconnectTS()
        {
            try
            {
                if (serialPort != null && serialPort.IsOpen)
                {

                    // Closing and updating the UI happen under _serialLock so two disconnects
                    // cannot overlap.
                    lock (_serialLock)
                    {
                        serialPort.Close();
                        button1.Text = "Подключить";
                        mainForm.LogEvent("Отключено от TotalStation.");
                        if (mainForm.main_isLightTheme)
                        {
                            mainForm.ChangeItemTextColor(0, Color.Black); // Устанавливаем черный цвет текста
                        }
                        else
                        {
                            mainForm.ChangeItemTextColor(0, Color.White); // Устанавливаем белый цвет текста
                        }
                        batteryCheckTimer.Stop(); // Остановить проверку заряда батареи
                        _connectionMonitorTimer.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                mainForm.LogEvent("Ошибка при отключении: " + ex.Message);
            }
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancel and wait for the polling loop before closing the port, so the loop is not
            // reading a port being disposed.
            _tsCancellationTokenSource.Cancel();
            _tsDataProcessingTask?.Wait();

            if (serialPort != null)
            {
                if (serialPort.IsOpen)
                    serialPort.Close();
                serialPort.Dispose();
            }

            base.OnFormClosing(e);
        }
        private void OnBatteryCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
        }
        /// <summary>
        /// Called after mainForm is assigned, because the catch logs through it. The 5000 ms
        /// timeouts apply to blocking Read/Write calls.
        /// </summary>
        private void InitializeSerialPort()
        {
            try
            {
                serialPort = new SerialPort();
                serialPort.DataReceived += SerialPort_DataReceived;
                serialPort.ErrorReceived += SerialPort_ErrorReceived;
                // Настройте таймауты для избежания зависаний
                serialPort.ReadTimeout = SerialTimeout;
                serialPort.WriteTimeout = SerialTimeout;
            }
            catch (Exception ex)
            {
                mainForm.LogEvent("Ошибка инициализации порта: " + ex.Message);
            }
        }
        /// <summary>
        /// Raised on a worker thread, so button1 is only touched through Invoke. Only overrun,
        /// framing and TX-full errors close the port; other error types are ignored.
        /// </summary>
        private void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Обработка ошибок связи
            if (e.EventType == SerialError.RXOver || e.EventType == SerialError.Frame || e.EventType == SerialError.TXFull)
            {
                // Уведомление об ошибке и закрытие порта
                mainForm.LogEvent("Отключено от тахеометра.");
                if (mainForm.main_isLightTheme)
                {
                    mainForm.ChangeItemTextColor(0, Color.Black); // Устанавливаем чёрный цвет текста
                }
                else
                {
                    mainForm.ChangeItemTextColor(0, Color.White); // Устанавливаем белый цвет текста
                }
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                this.Invoke(new Action(() => button1.Text = "Подключить"));
            }
        }
        private void InitializeComboBoxes()
        {
            // Инициализация ComboBox для выбора порта
            InitializeComboBoxes2();

            // Инициализация ComboBox для выбора скорости передачи данных
            boxSpeed.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            boxSpeed.SelectedIndex = 0;

            // Инициализация ComboBox для выбора протокола связи
            ComboBox1.Items.AddRange(new object[] { "Leica GeoCom", "Leica GSI", "Sokkia/Topcon", "Nikon", "Trimble", "Topcon 1", "Topcon 0.1", "EFT", "Hi-Target", "FOIF" });
            ComboBox1.SelectedIndex = 0;

            // Инициализация ComboBox для выбора битов данных
            boxDataBits.Items.AddRange(new object[] { "5", "6", "7", "8" });
            // Index 3 selects "8", the value ConnectTS always applies.
            boxDataBits.SelectedIndex = 3;
        }
        private void button1_Click(object sender, EventArgs e)
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();
                button1.Text = "Подключить";
                mainForm.LogEvent("Отключено от тахеометра.");
                if (mainForm.main_isLightTheme)
                {
                    mainForm.ChangeItemTextColor(0, Color.Black); // Устанавливаем чёрный цвет текста
                }
                else
                {
                    mainForm.ChangeItemTextColor(0, Color.White); // Устанавливаем белый цвет текста
                }
                batteryCheckTimer.Stop();
                _connectionMonitorTimer.Stop();
            }
            else
            {
                serialPort.PortName = boxSerialPort.SelectedItem.ToString();
                serialPort.BaudRate = Int32.Parse(boxSpeed.SelectedItem.ToString());
                serialPort.Parity = Parity.None;
                serialPort.DataBits = 8;
                serialPort.StopBits = StopBits.One;
                try
                {
                    serialPort.Open();
                    button1.Text = "Отключить";
                    mainForm.LogEvent("Подключено к тахеометру.");
                    mainForm.ChangeItemTextColor(0, Color.Red);
                    // The protocol is built from the selected display name, and the command
                    // service is rebuilt, so commands go through the protocol chosen at connect
                    // time.
                    tsProtocol = new TS_protocol(ComboBox1.SelectedItem.ToString(), this, mainForm);
                    _commandService = new TSCommandService(serialPort, tsProtocol, message => mainForm.LogEvent(message));
                    batteryCheckTimer.Start(); // Начать проверку заряда батареи
                    // As in ConnectTS: the monitor measures silence from the moment of connecting.
                    _lastSuccessfulCommunication = DateTime.Now;
                    _connectionMonitorTimer.Start();
                }
                catch (Exception ex)
                {
                    mainForm.LogEvent("Ошибка подключения: " + ex.Message);
                    mainForm.LogEvent("Отключено от тахеометра.");
                    if (mainForm.main_isLightTheme)
                    {
                        mainForm.ChangeItemTextColor(0, Color.Black); // Устанавливаем чёрный цвет текста
                    }
                    else
                    {
                        mainForm.ChangeItemTextColor(0, Color.White); // Устанавливаем белый цвет текста
                    }
                }
            }
        }
        private async void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // The timestamp is taken before reading, so any DataReceived event counts as
                // traffic for the 30 s monitor, even one whose parse later throws.
                _lastSuccessfulCommunication = DateTime.Now; // Сброс времени при получении данных
                string data = serialPort.ReadExisting();
                Console.WriteLine("Получено data : " + data);

                // Chunks pile up here until a terminator arrives. Example: "A1" then "23\r\n"
                // leaves the buffer as "A123\r\n", which becomes the message "A123". Text after
                // the last terminator stays in the buffer for the next message.
                messageBuffer.Append(data);

                // Проверяем наличие символов конца пакета в буфере
                if (ContainsControlCharacters(messageBuffer.ToString()))
                {
                    string fullMessage = messageBuffer.ToString();
                    char[] controlChars = { (char)0x03, '\r', '\n', (char)0x06, (char)0x15, (char)0x04 };
                    int lastEnd = fullMessage.LastIndexOfAny(controlChars);

                    // Очищаем буфер для следующего сообщения
                    messageBuffer.Clear();
                    messageBuffer.Append(fullMessage.Substring(lastEnd + 1));

                    foreach (string part in fullMessage.Substring(0, lastEnd + 1).Split(controlChars))
                    {
                        // Очищаем полное сообщение от непечатаемых символов
                        string cleanedMessage = RemoveControlCharacters(part);

                        // A chunk made only of terminators, such as a lone "\r\n", cleans to empty and
                        // is dropped without a parse.
                        if (!string.IsNullOrWhiteSpace(cleanedMessage))
                        {
                            Console.WriteLine($"Получено сообщение: {cleanedMessage}");

                            // Устанавливаем флаг обработки в false перед началом новой обработки
                            tsProtocol.flag_ok = false;

                            // Парсим и обрабатываем сообщение
                            TSData tsData = tsProtocol.ParseResponse(cleanedMessage);
                            await ProcessIncomingData(tsData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Логирование ошибки
                Console.WriteLine($"Ошибка при получении данных: {ex.Message}");
            }
        }
        /// <summary>
        /// This array must match the one in RemoveControlCharacters. Otherwise a message could be
        /// cut on a character that is then left inside it, or the reverse.
        /// </summary>
        private bool ContainsControlCharacters(string input)
        {
            char[] controlChars = { (char)0x03, '\r', '\n', (char)0x06, (char)0x15, (char)0x04 };
            return input.IndexOfAny(controlChars) >= 0;
        }
        private string RemoveControlCharacters(string input)
        {
            char[] controlChars = { (char)0x03, '\r', '\n', (char)0x06, (char)0x15, (char)0x04 };
            return new string(input.Where(c => !controlChars.Contains(c)).ToArray());
        }
        private async Task ProcessIncomingData(TSData tsData)
        {
            // Передаем данные в mainForm для обработки и отображения
            await mainForm.survey.ProcessTSAsync(tsData);
        }
        private string RemoveNonPrintableCharacters(string input)
        {
            // Удаляем непечатаемые символы
            string result = new string(input.Where(c => !char.IsControl(c) || c == '\t').ToArray());

            // Удаляем определенные специальные аббревиатуры
            string[] specialTerms = { "NAK", "ETX", "STX", "DLE", "SOH", "ENQ", "EOT", "SYN", "CAN" };
            foreach (var term in specialTerms)
            {
                result = result.Replace(term, "");
            }

            return result;
        }
        private void Serial_TS_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Скрыть форму вместо ее закрытия
            this.Hide();
        }
        private void OK_Button_Motion_Click(object sender, EventArgs e)
        {
            // Сохранить выбранные параметры
            SaveSerialTSSettings();
            this.Hide();
        }
        private void SaveSerialTSSettings()
        {
            // Сохранить выбранные параметры в файл
            using (StreamWriter writer = new StreamWriter(settingsFilePath))
            {
                writer.WriteLine(this.ComboBox1.Text);
                writer.WriteLine(this.boxSerialPort.Text);
                writer.WriteLine(this.boxSpeed.Text);
                writer.WriteLine(this.boxDataBits.Text);
            }
        }
        private void LoadSerialTSSettings()
        {
            // Загрузить выбранные параметры из файла, если файл существует
            if (File.Exists(settingsFilePath))
            {
                // A shorter file makes ReadLine return null for the missing lines.
                using (StreamReader reader = new StreamReader(settingsFilePath))
                {
                    this.ComboBox1.Text = reader.ReadLine();
                    this.boxSerialPort.Text = reader.ReadLine();
                    this.boxSpeed.Text = reader.ReadLine();
                    this.boxDataBits.Text = reader.ReadLine();
                }
            }
        }
        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            // Закрыть форму без сохранения настроек
            this.Hide();
        }
        private void InitializeComboBoxes2()
        {
            try
            {
                // Получение списка доступных COM-портов
                string[] availablePorts = System.IO.Ports.SerialPort.GetPortNames();

                // Проверяем, есть ли хотя бы один COM-порт
                if (availablePorts.Length == 0)
                {
                    // With no ports the list stays empty and SelectedItem stays null.
                    MessageBox.Show("Нет доступных COM-портов. Пожалуйста, проверьте подключение устройства.", "Ошибка",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return; // Выходим из метода, если нет доступных портов
                }

                // Заполнение ComboBox доступными COM-портами
                boxSerialPort.Items.AddRange(availablePorts);

                // Установка первого порта в качестве выбранного по умолчанию
                boxSerialPort.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при получении списка COM-портов: " + ex.Message, "Ошибка", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        private void Serial_TS_Load(object sender, EventArgs e)
        {
        }
       
        private void CheckConnectionStatus(object sender, ElapsedEventArgs e)
        {
            // The timer ticks every 10 s and only a gap of more than 30 s counts. Loss is
            // therefore reported between 30 and 40 s after the last data, depending on when the
            // tick falls.
            if ((DateTime.Now - _lastSuccessfulCommunication).TotalSeconds > 30) // 30 секунд таймаут
            {
                HandleConnectionLoss();
            }
          
        }
        private void HandleConnectionLoss()
        {
            if (serialPort.IsOpen)
            {
                // DisconnectTS and ConnectTS change button1 and the main form, so they run on the
                // UI thread. The retry loop moves to the pool so its pauses do not freeze the
                // dialog.
                this.Invoke(new MethodInvoker(() =>
                {
                    DisconnectTS();
                    mainForm.LogEvent("Обнаружена потеря связи с устройством. Попытка переподключения...");
                    Task.Run(() => AttemptReconnect());
                }));
            }
        }
        /// <summary>
        /// Up to 3 attempts. ConnectTS catches its own errors, so a failed open shows up only as
        /// serialPort.IsOpen being false. The 5000 ms pause runs after each failed attempt.
        /// </summary>
        private async Task AttemptReconnect()
        {
            int attempts = 0;
            while (attempts < 3)
            {
                attempts++;
                try
                {
                    // Переподключение
                    this.Invoke(new MethodInvoker(() => { ConnectTS(); }));

                    // Отправка команды проверки связи
                    SendMessage("get_bat");

                    if (serialPort.IsOpen)
                    {
                        _lastSuccessfulCommunication = DateTime.Now; // Сброс таймера
                        mainForm.LogEvent("Переподключение успешно");
                        return;
                    }
                    await Task.Delay(SerialTimeout); // Пауза между попытками
                }
                catch
                {
                    await Task.Delay(SerialTimeout); // Пауза между попытками
                }
            }
            mainForm.LogEvent("Не удалось восстановить соединение после 3 попыток");
        }
        private void button2_Click(object sender, EventArgs e)
        {
            // button2 is hidden in the designer. It starts the same 3-attempt reconnect as the
            // monitor does.
            Task.Run(() => AttemptReconnect());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Serial_TS));
            GroupBox1 = new GroupBox();
            button2 = new Button();
            button1 = new Button();
            Label9 = new Label();
            OK_Button_Motion = new Button();
            Label1 = new Label();
            Cancel_Button = new Button();
            Label8 = new Label();
            Label2 = new Label();
            Label7 = new Label();
            Label3 = new Label();
            boxDataBits = new ComboBox();
            Label4 = new Label();
            boxSpeed = new ComboBox();
            Label5 = new Label();
            Label6 = new Label();
            ComboBox1 = new ComboBox();
            boxSerialPort = new ComboBox();
            GroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // GroupBox1
            // 
            GroupBox1.Controls.Add(button2);
            GroupBox1.Controls.Add(button1);
            GroupBox1.Controls.Add(Label9);
            GroupBox1.Controls.Add(OK_Button_Motion);
            GroupBox1.Controls.Add(Label1);
            GroupBox1.Controls.Add(Cancel_Button);
            GroupBox1.Controls.Add(Label8);
            GroupBox1.Controls.Add(Label2);
            GroupBox1.Controls.Add(Label7);
            GroupBox1.Controls.Add(Label3);
            GroupBox1.Controls.Add(boxDataBits);
            GroupBox1.Controls.Add(Label4);
            GroupBox1.Controls.Add(boxSpeed);
            GroupBox1.Controls.Add(Label5);
            GroupBox1.Controls.Add(Label6);
            GroupBox1.Controls.Add(ComboBox1);
            GroupBox1.Controls.Add(boxSerialPort);
            GroupBox1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            GroupBox1.Location = new Point(12, 12);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new Size(407, 240);
            GroupBox1.TabIndex = 19;
            GroupBox1.TabStop = false;
            GroupBox1.Text = "Serial Port Settings";
            // 
            // button2
            // 
            button2.Font = new Font("Microsoft Sans Serif", 11F);
            button2.Location = new Point(261, 133);
            button2.Name = "button2";
            button2.Size = new Size(140, 32);
            button2.TabIndex = 20;
            button2.Text = "Переподключить";
            button2.UseVisualStyleBackColor = true;
            button2.Visible = false;
            button2.Click += button2_Click;
            // 
            // button1
            // 
            button1.Font = new Font("Microsoft Sans Serif", 12F);
            button1.Location = new Point(261, 171);
            button1.Name = "button1";
            button1.Size = new Size(140, 28);
            button1.TabIndex = 19;
            button1.Text = "Подключить";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // Label9
            // 
            Label9.AutoSize = true;
            Label9.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label9.Location = new Point(6, 22);
            Label9.Name = "Label9";
            Label9.Size = new Size(88, 20);
            Label9.TabIndex = 2;
            Label9.Text = "Протокол:";
            // 
            // OK_Button_Motion
            // 
            OK_Button_Motion.Anchor = AnchorStyles.None;
            OK_Button_Motion.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            OK_Button_Motion.Location = new Point(261, 205);
            OK_Button_Motion.Name = "OK_Button_Motion";
            OK_Button_Motion.Size = new Size(67, 28);
            OK_Button_Motion.TabIndex = 17;
            OK_Button_Motion.Text = "OK";
            OK_Button_Motion.Click += OK_Button_Motion_Click;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label1.Location = new Point(6, 56);
            Label1.Name = "Label1";
            Label1.Size = new Size(86, 20);
            Label1.TabIndex = 2;
            Label1.Text = "Serial Port:";
            // 
            // Cancel_Button
            // 
            Cancel_Button.Anchor = AnchorStyles.None;
            Cancel_Button.DialogResult = DialogResult.Cancel;
            Cancel_Button.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Cancel_Button.Location = new Point(334, 205);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Size = new Size(67, 29);
            Cancel_Button.TabIndex = 18;
            Cancel_Button.Text = "Cancel";
            Cancel_Button.Click += Cancel_Button_Click;
            // 
            // Label8
            // 
            Label8.AutoSize = true;
            Label8.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label8.Location = new Point(98, 192);
            Label8.Name = "Label8";
            Label8.Size = new Size(18, 20);
            Label8.TabIndex = 14;
            Label8.Text = "1";
            // 
            // Label2
            // 
            Label2.AutoSize = true;
            Label2.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label2.Location = new Point(2, 90);
            Label2.Name = "Label2";
            Label2.Size = new Size(90, 20);
            Label2.TabIndex = 3;
            Label2.Text = "Baud Rate:";
            // 
            // Label7
            // 
            Label7.AutoSize = true;
            Label7.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label7.Location = new Point(98, 158);
            Label7.Name = "Label7";
            Label7.Size = new Size(47, 20);
            Label7.TabIndex = 13;
            Label7.Text = "None";
            // 
            // Label3
            // 
            Label3.AutoSize = true;
            Label3.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label3.Location = new Point(13, 124);
            Label3.Name = "Label3";
            Label3.Size = new Size(79, 20);
            Label3.TabIndex = 4;
            Label3.Text = "Data Bits:";
            // 
            // boxDataBits
            // 
            boxDataBits.DropDownStyle = ComboBoxStyle.DropDownList;
            boxDataBits.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            boxDataBits.FormattingEnabled = true;
            boxDataBits.Location = new Point(98, 121);
            boxDataBits.Name = "boxDataBits";
            boxDataBits.Size = new Size(77, 28);
            boxDataBits.TabIndex = 10;
            // 
            // Label4
            // 
            Label4.AutoSize = true;
            Label4.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label4.Location = new Point(40, 158);
            Label4.Name = "Label4";
            Label4.Size = new Size(52, 20);
            Label4.TabIndex = 5;
            Label4.Text = "Parity:";
            // 
            // boxSpeed
            // 
            boxSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
            boxSpeed.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            boxSpeed.FormattingEnabled = true;
            boxSpeed.Location = new Point(98, 87);
            boxSpeed.Name = "boxSpeed";
            boxSpeed.Size = new Size(150, 28);
            boxSpeed.TabIndex = 9;
            // 
            // Label5
            // 
            Label5.AutoSize = true;
            Label5.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label5.Location = new Point(14, 192);
            Label5.Name = "Label5";
            Label5.Size = new Size(78, 20);
            Label5.TabIndex = 6;
            Label5.Text = "Stop Bits:";
            // 
            // Label6
            // 
            Label6.AutoSize = true;
            Label6.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Label6.Location = new Point(254, 90);
            Label6.Name = "Label6";
            Label6.Size = new Size(90, 20);
            Label6.TabIndex = 8;
            Label6.Text = "bits/second";
            // 
            // ComboBox1
            // 
            ComboBox1.AutoCompleteCustomSource.AddRange(new string[] { "GeoCom Leica", "TS Leica", "Nikon", "Sokkia", "Trimble" });
            ComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBox1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBox1.FormattingEnabled = true;
            ComboBox1.Location = new Point(98, 19);
            ComboBox1.Name = "ComboBox1";
            ComboBox1.Size = new Size(303, 28);
            ComboBox1.TabIndex = 7;
            // 
            // boxSerialPort
            // 
            boxSerialPort.DropDownStyle = ComboBoxStyle.DropDownList;
            boxSerialPort.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            boxSerialPort.FormattingEnabled = true;
            boxSerialPort.Location = new Point(98, 53);
            boxSerialPort.Name = "boxSerialPort";
            boxSerialPort.Size = new Size(303, 28);
            boxSerialPort.TabIndex = 7;
            // 
            // Serial_TS
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(430, 280);
            this.ControlBox = false;
            this.Controls.Add(GroupBox1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MinimumSize = new Size(446, 319);
            this.Name = "Serial_TS";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Подключение  Тахеометра";
            this.TopMost = true;
            this.Load += Serial_TS_Load;
            GroupBox1.ResumeLayout(false);
            GroupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
