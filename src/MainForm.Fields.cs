/*
 * Declares every field of MainForm in one part of the partial class, so all the other parts read
 * and write the same controls and state. The control fields are only declared here. The
 * InitializeComponent parts create and place them, so each one is null until those methods have
 * run. Static initializers run before instance ones, which is why SettingsFilePath can be built
 * from appDataPath. Initializers such as serialGnss, programLaunchTimer and _currentVersion run
 * before the constructor body, while the device, window and task fields stay null until other
 * methods assign them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelteVio.Devices;

namespace TelteVio
{
    /// <summary>
    /// Every field of MainForm: the designer's container, the controls that InitializeComponent
    /// creates (MainForm.ControlCreation.cs), and the form's state. Controls are internal because Survey,
    /// TextParser, the device classes and the voice parser read them directly.
    /// </summary>
    public partial class MainForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        // ===== Controls, in the order InitializeComponent creates them =====
        internal Button Button40;
        /// <summary>
        /// The names say nothing about a control's role. The grid cell a control occupies is set
        /// only when it is added to a TableLayoutPanel with an explicit column and row.
        /// </summary>
        internal RadioButton RadioButton6;
        internal RadioButton RadioButton5;
        internal GroupBox GroupBox8;
        internal RadioButton radioButton1;
        internal GroupBox GroupBox5;
        internal CheckBox Parsec_chb;
        internal RadioButton RadioButton3;
        internal RadioButton RadioButton4;
        internal Button Button2;
        internal Button Button41;
        internal Label Label18;
        internal Label Label10;
        internal Button Button38;
        internal TabPage TabPage1;
        internal TableLayoutPanel tableLayoutPanel4;
        internal Button Button44;
        internal Button button8;
        internal Button BtnDeleteDevice;
        internal ListView deviceList;
        internal Panel panel8;
        internal TableLayoutPanel tableLayoutPanel6;
        internal Button button4;
        internal TableLayoutPanel tableLayoutPanel20;
        internal Label label6;
        internal ComboBox ComboBox1;
        internal Panel panel1;
        internal TableLayoutPanel tableLayoutPanel3;
        internal RadioButton GNSS_rb;
        internal RadioButton TS_check;
        internal RadioButton Office;
        internal TableLayoutPanel tableLayoutPanel2;
        internal Button button1;
        internal ComboBox filesSC_ComboBox;
        internal Label Label5;
        internal ListView listView3;
        internal Label TS_mode;
        internal TabPage TabPage2;
        internal TableLayoutPanel tableLayoutPanel8;
        internal TextBox TextBox32;
        internal TextBox TextBox14;
        internal CheckBox imu_pole_chek;
        internal Label Label4;
        internal TextBox TextBox13;
        internal Label Label2;
        internal CheckBox checkBox3;
        internal CheckBox laser_chek;
        internal CheckBox checkBox6;
        internal TableLayoutPanel tableLayoutPanel7;
        internal Button Button21;
        internal Button button93;
        internal Button Button48;
        internal Button Button6;
        internal TabControl TabControl2;
        internal TabPage TabPage5;
        internal TableLayoutPanel tableLayoutPanel10;
        internal TextBox textBox38;
        internal TextBox textBox37;
        internal TextBox textBox36;
        internal TextBox textBox35;
        internal TextBox textBox34;
        internal TextBox textBox33;
        internal TextBox textBox31;
        internal TextBox textBox29;
        internal Button button50;
        internal Button button49;
        internal Button button43;
        internal TextBox textBox28;
        internal Button button51;
        internal Button button52;
        internal Button button53;
        internal Button button54;
        internal Button button55;
        internal Button button56;
        internal TabPage TabPage7;
        internal TableLayoutPanel tableLayoutPanel11;
        internal TextBox textBox58;
        internal TextBox textBox57;
        internal TextBox textBox56;
        internal Button button76;
        internal Button button75;
        internal Button button74;
        internal TextBox textBox55;
        internal TextBox textBox54;
        internal TextBox textBox53;
        internal Button button73;
        internal Button button72;
        internal Button button71;
        internal TextBox textBox52;
        internal TextBox textBox51;
        internal Button button70;
        internal Button button69;
        internal TextBox textBox41;
        internal Button button59;
        internal TabPage TabPage11;
        internal TableLayoutPanel tableLayoutPanel12;
        internal TextBox textBox74;
        internal TextBox textBox73;
        internal TextBox textBox72;
        internal Button button92;
        internal Button button91;
        internal Button button90;
        internal TextBox textBox71;
        internal TextBox textBox70;
        internal TextBox textBox69;
        internal Button button89;
        internal Button button88;
        internal Button button87;
        internal TextBox textBox68;
        internal TextBox textBox67;
        internal Button button86;
        internal Button button85;
        internal TextBox textBox42;
        internal Button button60;
        internal TabPage TabPage9;
        /// <summary>
        /// Six rows alternate between 20.002% and 13.33133% and add up to about 100% of 293 pixels.
        /// With 2-pixel margins, button rows are 58 pixels (54 + 4) and text rows 39 (35 + 4), and
        /// the last text row takes the rest: 293 − 3×58 − 2×39 = 41, so its boxes are 37 tall.
        /// </summary>
        internal TableLayoutPanel tableLayoutPanel13;
        /// <summary>
        /// Sits in the last row, right column, at x 270. The 403-pixel width splits into columns of
        /// 134, 134 and 135, so the cells start at 2, 136 and 270, and this box is 135 − 4 = 131
        /// wide.
        /// </summary>
        internal TextBox textBox50;
        internal TextBox textBox49;
        internal TextBox textBox48;
        internal Button button68;
        internal Button button67;
        internal Button button66;
        internal TextBox textBox47;
        internal TextBox textBox46;
        internal TextBox textBox45;
        internal Button button65;
        internal Button button64;
        internal Button button63;
        internal TextBox textBox44;
        internal TextBox textBox43;
        internal Button button62;
        internal Button button61;
        internal TextBox textBox39;
        internal Button button57;
        /// <summary>
        /// Its tab caption is "5", and TabPage12 after it shows "6". Each page hosts one grid
        /// docked to fill the page at 403 by 293.
        /// </summary>
        internal TabPage TabPage6;
        internal TableLayoutPanel tableLayoutPanel14;
        internal TextBox textBox66;
        internal TextBox textBox65;
        internal TextBox textBox64;
        internal Button button84;
        internal Button button83;
        internal Button button82;
        internal TextBox textBox63;
        internal TextBox textBox62;
        internal TextBox textBox61;
        internal Button button81;
        internal Button button80;
        internal Button button79;
        internal TextBox textBox60;
        internal TextBox textBox59;
        internal Button button78;
        internal Button button77;
        internal TextBox textBox40;
        internal Button button58;
        internal TabPage TabPage12;
        /// <summary>
        /// Controls are added in a scattered order, but each Add gives its own column and row, so
        /// the order does not change where they appear. TextBox7, TextBox8 and TextBox9 fill row 5
        /// from left to right.
        /// </summary>
        internal TableLayoutPanel tableLayoutPanel9;
        internal TextBox TextBox9;
        internal Button Button10;
        internal Button Button9;
        internal TextBox TextBox8;
        internal TextBox TextBox2;
        internal Button Button13;
        internal TextBox TextBox1;
        internal Button Button12;
        internal Button Button17;
        internal Button Button15;
        internal TextBox TextBox5;
        internal Button Button11;
        internal Button Button14;
        internal Button Button16;
        internal TextBox TextBox4;
        internal TextBox TextBox3;
        internal TextBox TextBox6;
        internal TextBox TextBox7;
        /// <summary>
        /// Shows an image loaded from the form's resources under the key "Button3.Image" and spans
        /// three rows of tableLayoutPanel22 rather than one.
        /// </summary>
        internal Button Button3;
        /// <summary>
        /// A single-line box with no top or bottom margin, a dark background and white text, docked
        /// to fill its cell at 401 by 22 pixels.
        /// </summary>
        internal TextBox TextBox30;
        /// <summary>
        /// Hidden (Visible is false) and placed at a fixed point, 12,540, rather than in a grid.
        /// TextBox10 beside it at 78,540 is hidden the same way, so both hold text without being
        /// shown.
        /// </summary>
        internal TextBox TextBox11;
        internal TextBox TextBox10;
        /// <summary>
        /// A tab captioned "CAD" whose icon is image 3 of the tab control's image list. Its only
        /// child is tableLayoutPanel15.
        /// </summary>
        internal TabPage TabPage3;
        /// <summary>
        /// Five columns of 20% each, with controls at columns 0 to 4 and rows 0 to 6. For example,
        /// Button23 is at column 2, row 6, and tableLayoutPanel16 is nested at column 4, row 2.
        /// </summary>
        internal TableLayoutPanel tableLayoutPanel15;
        internal Button Button34;
        internal Button Button35;
        internal Button Button36;
        internal Button Button30;
        internal Button Button37;
        internal Button Button29;
        internal Button Button47;
        internal Button Button46;
        internal Button Button31;
        internal Button Button23;
        internal Button Button39;
        internal Panel panel11;
        internal TableLayoutPanel tableLayoutPanel18;
        internal Label label7;
        internal Label label3;
        internal TableLayoutPanel tableLayoutPanel17;
        internal Label label21;
        internal Label label23;
        internal TableLayoutPanel tableLayoutPanel16;
        internal CheckBox checkBox2;
        internal CheckBox checkBox5;
        internal ComboBox comboBox2;
        internal Button Button28;
        internal Button Button24;
        internal Button button7;
        internal Button Button22;
        internal Button Button32;
        internal Label label22;
        internal Button button5;
        internal Button Button26;
        internal Button button19;
        internal Button Button25;
        internal Button Button42;
        internal Button Button33;
        internal Button Button45;
        internal Button top_view;
        internal TabControl TabControl1;
        internal TabPage TabPage4;
        internal TableLayoutPanel tableLayoutPanel19;
        internal Button button18;
        internal GroupBox groupBox3;
        internal CheckBox checkBox1;
        internal CheckBox checkBox4;
        internal GroupBox groupBox1;
        internal Button button27;
        internal Button button20;
        internal Button button94;
        internal ImageList imageList1;
        internal RichTextBox richTextBoxLog;
        internal Label lblStatus;
        internal Label label19;
        internal Label label20;
        internal Label label1;
        internal Label label12;
        internal Label label13;
        internal Panel topPanel;
        internal TableLayoutPanel tableLayoutPanel1;
        internal Panel panel2;
        internal PictureBox PictureBox1;
        internal Panel panel3;
        internal TableLayoutPanel tableLayoutPanel5;
        internal Panel panel5;
        internal Label gnss_Bat;
        internal Panel panel7;
        internal PictureBox pictureBox3;
        internal Panel panel4;
        internal TableLayoutPanel tableLayoutPanel21;
        internal Panel panel9;
        internal Label sat_label;
        internal Label imu_label;
        internal Panel panel12;
        internal Panel panel6;
        internal TableLayoutPanel tableLayoutPanel22;

        // ===== State =====

        /// <summary>Set first in the constructor; TS_DataProcessor, NmeaDataProcessor and the devices read it.</summary>
        public static MainForm CurrentInstance;

        /// <summary>%APPDATA%\TelteVio: Coord_Systems, logs, Project, Topolib and the settings files.</summary>
        public static string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteVio");

        /// <summary>key=value lines written by SaveSettings/SaveTheme and read by LoadSettings.</summary>
        private string SettingsFilePath = Path.Combine(appDataPath, "settings.txt");

        // Objects the constructor creates (acadInstance before survey).
        public acad acadInstance;
        /// <summary>
        /// Unlike serialGnss below, this has no initializer, so it is null until something assigns
        /// it.
        /// </summary>
        public Serial_TS serialTS;
        /// <summary>
        /// Created by its field initializer, so it already exists when the constructor body starts
        /// and is null only if reassigned.
        /// </summary>
        private Serial_GNSS serialGnss = new Serial_GNSS();
        internal Station stationform;
        public Survey survey;
        public Voice voice;
        private DeviceManager _deviceManager;
        /// <summary>
        /// Null until assigned. A List field starts as no list at all, not as an empty one, so code
        /// that enumerates it has to check first.
        /// </summary>
        private List<DeviceSettings> _deviceSettings;
        private UpdateManager _updateManager;
        /// <summary>
        /// new Version(string) throws when AppInfo.Version is not two to four numeric parts.
        /// Because this is a field initializer, such a throw aborts construction of the form.
        /// </summary>
        private Version _currentVersion = new Version(AppInfo.Version);

        // No class in the project provides it; it stays null and its one call site uses ?.
        private dynamic appSettings;
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the UI thread. Enabled starts false, so
        /// nothing fires until it is started and given a handler.
        /// </summary>
        private System.Windows.Forms.Timer programLaunchTimer = new System.Windows.Forms.Timer();
        private AhkScriptManager _ahkManager;
        private bool _isParsecModeEnabled;
        /// <summary>
        /// Both token sources and both tasks are null until assigned, so cancelling or awaiting
        /// them needs a null check first.
        /// </summary>
        private CancellationTokenSource _gnssNtripCancellationTokenSource;
        private CancellationTokenSource _tsCancellationTokenSource;
        private Task _gnssNtripDataProcessingTask;
        private Task _tsDataProcessingTask;

        // Cached devices and single-instance windows.
        private UniversalTotalStation currentTacheometer;
        /// <summary>
        /// Each field caches one instance and starts null, so code that reuses one has to check for
        /// null before calling into it.
        /// </summary>
        private UniversalGnss _currentGNSS;
        private WitM_BLE imuGlasForm;
        private INS_AntennaHeight antennaHeightForm;
        private Surve_Mode surveMode;
        private Prism prism;

        /// <summary>Light theme (RadioButton3) when true, dark (RadioButton4) when false.</summary>
        public bool main_isLightTheme = true;
        /// <summary>Dock side for Button41.</summary>
        private bool _isLeft;

        // Station and heights.
        public double[] station = new double[3];
        /// <summary>
        /// These default to 0.0 until assigned, so an unset value cannot be told apart from a real
        /// zero.
        /// </summary>
        public double ts_hi;
        public double ts_ht;
        public double mzero;

        // Headings of the arrow and the INS glasses, in radians.
        public double way_angleRadians;
        /// <summary>
        /// Both start at 0. In radians a quarter turn is π/2 ≈ 1.5708 and a full turn 2π ≈ 6.2832,
        /// so a degree value d maps to d × π / 180.
        /// </summary>
        public double imu_glas_AngleZ;
        public double imu_glas_DeltaAngleZ;

        // Code and attribute of the current and of the last recorded point.
        public string Code = "";
        /// <summary>
        /// Initialized to empty strings rather than null, so comparing or concatenating them works
        /// before any point has been recorded.
        /// </summary>
        public string Atribute = "";
        public string oldCode = "";
        public string oldAtribute = "";

        // GNSS stream state.
        public string gnss_date = "";
        /// <summary>
        /// gga_time is a separate string from gnss_time, so the two can hold different times.
        /// gps_solution is an int that stays 0 until something sets it.
        /// </summary>
        public string gnss_time = "";
        public string gga_time = "";
        public int gps_solution;
        /// <summary>Text of the chosen coordinate-system file; null until one is chosen.</summary>
        public string ProjString;

        // Survey, map and stake-out flags.
        public bool SurvFlag;
        /// <summary>
        /// Each bool here starts false, and survimu_flag starts at 0.
        /// </summary>
        public bool mapflag;
        public bool imuison;
        public bool laserison;
        public int survimu_flag;
        /// <summary>
        /// These four are independent bools, and nothing in the declarations keeps them exclusive,
        /// so more than one can be true at once.
        /// </summary>
        public bool stake_point_flag;
        public bool stake_line_flag;
        public bool stake_plan_flag;
        public bool stake_plan3point_flag;

        // Station-form flags.
        public bool stationform_flag;
        /// <summary>
        /// These start false, and nothing in the declarations ties them to stationform being
        /// non-null or to stationform_flag.
        /// </summary>
        public bool zasech_angle_flag;
        public bool zasech_dist_flag;
        public bool orient_dist_flag;

        // Total-station command state.
        public int coomand_dist;
        public bool laser_on;
        public bool EGL_ON;
    }
}
