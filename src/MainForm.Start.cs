using System;
using System.IO;
using System.Windows.Forms;
using TelteVio.Devices;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// acad exists before Survey, whose AutoCAD service needs it. The Voice box is TextBox30
        /// (next to the headset Button3); with radioButton1 ("Планшет") checked, voice stops
        /// when the box loses focus.
        /// </summary>
        public MainForm()
        {
            CurrentInstance = this;
            Directory.CreateDirectory(appDataPath);
            InitializeComponent();

            acadInstance = new acad();
            serialTS = new Serial_TS(this);
            stationform = new Station(this);
            survey = new Survey(serialGnss, serialTS, this, acadInstance, stationform);
            voice = new Voice(TextBox30, radioButton1, this);

            InitializeUpdater();

            _deviceManager = DeviceManager.Instance;
            _deviceSettings = DeviceSettings.LoadSettings();

            InitializeTabEditing();
            SetupRightClickForSpecificButtons();
            SetupLongPressForAllButtons();

            _deviceManager.AnyDeviceStatusChanged += OnAnyDeviceStatusChanged;
            _deviceManager.AnyDeviceDataReceived += OnAnyDeviceDataReceived;
            deviceList.DoubleClick += DeviceList_DoubleClick;
            deviceList.KeyDown += DeviceList_KeyDown;
            foreach (var header in new[] { "Название", "Тип", "Статус", "Подключение", "ID" })
                deviceList.Columns.Add(header, 150);

            filesSC_ComboBox.SelectedIndexChanged += filesSC_ComboBox_SelectedIndexChanged;
            FormClosing += MainForm_FormClosing;
            Deactivate += MainForm_Deactivate;
        }

        /// <summary>
        /// The coordinate-system list is filled before the settings are read, so the saved
        /// filesSC_ComboBox entry can select an existing item.
        /// </summary>
        private async void MainForm_Load(object sender, EventArgs e)
        {
            LoadProj4Files();
            LoadSettings();
            SwitchTheme(RadioButton3.Checked);

            await AutoConnectDevicesAsync();
        }
    }
}
