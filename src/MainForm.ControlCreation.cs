/*
 * Builds the main form's controls: it creates each one, suspends layout, sets properties and event
 * handlers, then hands off to four further setup parts in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Speech;
using System.Windows.Forms;
using System.Media;

namespace TelteVio
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Layout is suspended before any properties are set, so containers skip relayout on each
        /// change. TabControl2's setup stops after its Alignment and continues in
        /// InitializeComponentPart2.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            ListViewItem listViewItem1 = new ListViewItem("ИНС Очки");
            ListViewItem listViewItem2 = new ListViewItem("Тахеометр");
            ListViewItem listViewItem3 = new ListViewItem("ГНСС");
            ListViewItem listViewItem4 = new ListViewItem("ИНС Веха");
            Button40 = new Button();
            RadioButton6 = new RadioButton();
            RadioButton5 = new RadioButton();
            GroupBox8 = new GroupBox();
            radioButton1 = new RadioButton();
            GroupBox5 = new GroupBox();
            Parsec_chb = new CheckBox();
            RadioButton3 = new RadioButton();
            RadioButton4 = new RadioButton();
            Button2 = new Button();
            Button41 = new Button();
            Label18 = new Label();
            Label10 = new Label();
            Button38 = new Button();
            TabPage1 = new TabPage();
            tableLayoutPanel4 = new TableLayoutPanel();
            Button44 = new Button();
            button8 = new Button();
            BtnDeleteDevice = new Button();
            deviceList = new ListView();
            panel8 = new Panel();
            tableLayoutPanel6 = new TableLayoutPanel();
            button4 = new Button();
            tableLayoutPanel20 = new TableLayoutPanel();
            label6 = new Label();
            ComboBox1 = new ComboBox();
            panel1 = new Panel();
            tableLayoutPanel3 = new TableLayoutPanel();
            GNSS_rb = new RadioButton();
            TS_check = new RadioButton();
            Office = new RadioButton();
            tableLayoutPanel2 = new TableLayoutPanel();
            button1 = new Button();
            filesSC_ComboBox = new ComboBox();
            Label5 = new Label();
            listView3 = new ListView();
            TS_mode = new Label();
            TabPage2 = new TabPage();
            tableLayoutPanel8 = new TableLayoutPanel();
            TextBox32 = new TextBox();
            TextBox14 = new TextBox();
            imu_pole_chek = new CheckBox();
            Label4 = new Label();
            TextBox13 = new TextBox();
            Label2 = new Label();
            checkBox3 = new CheckBox();
            laser_chek = new CheckBox();
            checkBox6 = new CheckBox();
            tableLayoutPanel7 = new TableLayoutPanel();
            Button21 = new Button();
            button93 = new Button();
            Button48 = new Button();
            Button6 = new Button();
            TabControl2 = new TabControl();
            TabPage5 = new TabPage();
            tableLayoutPanel10 = new TableLayoutPanel();
            textBox38 = new TextBox();
            textBox37 = new TextBox();
            textBox36 = new TextBox();
            textBox35 = new TextBox();
            textBox34 = new TextBox();
            textBox33 = new TextBox();
            textBox31 = new TextBox();
            textBox29 = new TextBox();
            button50 = new Button();
            button49 = new Button();
            button43 = new Button();
            textBox28 = new TextBox();
            button51 = new Button();
            button52 = new Button();
            button53 = new Button();
            button54 = new Button();
            button55 = new Button();
            button56 = new Button();
            TabPage7 = new TabPage();
            tableLayoutPanel11 = new TableLayoutPanel();
            textBox58 = new TextBox();
            textBox57 = new TextBox();
            textBox56 = new TextBox();
            button76 = new Button();
            button75 = new Button();
            button74 = new Button();
            textBox55 = new TextBox();
            textBox54 = new TextBox();
            textBox53 = new TextBox();
            button73 = new Button();
            button72 = new Button();
            button71 = new Button();
            textBox52 = new TextBox();
            textBox51 = new TextBox();
            button70 = new Button();
            button69 = new Button();
            textBox41 = new TextBox();
            button59 = new Button();
            TabPage11 = new TabPage();
            tableLayoutPanel12 = new TableLayoutPanel();
            textBox74 = new TextBox();
            textBox73 = new TextBox();
            textBox72 = new TextBox();
            button92 = new Button();
            button91 = new Button();
            button90 = new Button();
            textBox71 = new TextBox();
            textBox70 = new TextBox();
            textBox69 = new TextBox();
            button89 = new Button();
            button88 = new Button();
            button87 = new Button();
            textBox68 = new TextBox();
            textBox67 = new TextBox();
            button86 = new Button();
            button85 = new Button();
            textBox42 = new TextBox();
            button60 = new Button();
            TabPage9 = new TabPage();
            tableLayoutPanel13 = new TableLayoutPanel();
            textBox50 = new TextBox();
            textBox49 = new TextBox();
            textBox48 = new TextBox();
            button68 = new Button();
            button67 = new Button();
            button66 = new Button();
            textBox47 = new TextBox();
            textBox46 = new TextBox();
            textBox45 = new TextBox();
            button65 = new Button();
            button64 = new Button();
            button63 = new Button();
            textBox44 = new TextBox();
            textBox43 = new TextBox();
            button62 = new Button();
            button61 = new Button();
            textBox39 = new TextBox();
            button57 = new Button();
            TabPage6 = new TabPage();
            tableLayoutPanel14 = new TableLayoutPanel();
            textBox66 = new TextBox();
            textBox65 = new TextBox();
            textBox64 = new TextBox();
            button84 = new Button();
            button83 = new Button();
            button82 = new Button();
            textBox63 = new TextBox();
            textBox62 = new TextBox();
            textBox61 = new TextBox();
            button81 = new Button();
            button80 = new Button();
            button79 = new Button();
            textBox60 = new TextBox();
            textBox59 = new TextBox();
            button78 = new Button();
            button77 = new Button();
            textBox40 = new TextBox();
            button58 = new Button();
            TabPage12 = new TabPage();
            tableLayoutPanel9 = new TableLayoutPanel();
            TextBox9 = new TextBox();
            Button10 = new Button();
            Button9 = new Button();
            TextBox8 = new TextBox();
            TextBox2 = new TextBox();
            Button13 = new Button();
            TextBox1 = new TextBox();
            Button12 = new Button();
            Button17 = new Button();
            Button15 = new Button();
            TextBox5 = new TextBox();
            Button11 = new Button();
            Button14 = new Button();
            Button16 = new Button();
            TextBox4 = new TextBox();
            TextBox3 = new TextBox();
            TextBox6 = new TextBox();
            TextBox7 = new TextBox();
            Button3 = new Button();
            TextBox30 = new TextBox();
            TextBox11 = new TextBox();
            TextBox10 = new TextBox();
            TabPage3 = new TabPage();
            tableLayoutPanel15 = new TableLayoutPanel();
            Button34 = new Button();
            Button35 = new Button();
            Button36 = new Button();
            Button30 = new Button();
            Button37 = new Button();
            Button29 = new Button();
            Button47 = new Button();
            Button46 = new Button();
            Button31 = new Button();
            Button23 = new Button();
            Button39 = new Button();
            panel11 = new Panel();
            tableLayoutPanel18 = new TableLayoutPanel();
            label7 = new Label();
            label3 = new Label();
            tableLayoutPanel17 = new TableLayoutPanel();
            label21 = new Label();
            label23 = new Label();
            tableLayoutPanel16 = new TableLayoutPanel();
            checkBox2 = new CheckBox();
            checkBox5 = new CheckBox();
            comboBox2 = new ComboBox();
            Button28 = new Button();
            Button24 = new Button();
            button7 = new Button();
            Button22 = new Button();
            Button32 = new Button();
            label22 = new Label();
            button5 = new Button();
            Button26 = new Button();
            button19 = new Button();
            Button25 = new Button();
            Button42 = new Button();
            Button33 = new Button();
            Button45 = new Button();
            top_view = new Button();
            TabControl1 = new TabControl();
            TabPage4 = new TabPage();
            tableLayoutPanel19 = new TableLayoutPanel();
            button18 = new Button();
            groupBox3 = new GroupBox();
            checkBox1 = new CheckBox();
            checkBox4 = new CheckBox();
            groupBox1 = new GroupBox();
            button27 = new Button();
            button20 = new Button();
            button94 = new Button();
            imageList1 = new ImageList(components);
            richTextBoxLog = new RichTextBox();
            lblStatus = new Label();
            label19 = new Label();
            label20 = new Label();
            label1 = new Label();
            label12 = new Label();
            label13 = new Label();
            topPanel = new Panel();
            tableLayoutPanel1 = new TableLayoutPanel();
            panel2 = new Panel();
            PictureBox1 = new PictureBox();
            panel3 = new Panel();
            tableLayoutPanel5 = new TableLayoutPanel();
            panel5 = new Panel();
            gnss_Bat = new Label();
            panel7 = new Panel();
            pictureBox3 = new PictureBox();
            panel4 = new Panel();
            tableLayoutPanel21 = new TableLayoutPanel();
            panel9 = new Panel();
            sat_label = new Label();
            imu_label = new Label();
            panel12 = new Panel();
            panel6 = new Panel();
            tableLayoutPanel22 = new TableLayoutPanel();
            GroupBox8.SuspendLayout();
            GroupBox5.SuspendLayout();
            TabPage1.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            panel8.SuspendLayout();
            tableLayoutPanel6.SuspendLayout();
            tableLayoutPanel20.SuspendLayout();
            panel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            TabPage2.SuspendLayout();
            tableLayoutPanel8.SuspendLayout();
            tableLayoutPanel7.SuspendLayout();
            TabControl2.SuspendLayout();
            TabPage5.SuspendLayout();
            tableLayoutPanel10.SuspendLayout();
            TabPage7.SuspendLayout();
            tableLayoutPanel11.SuspendLayout();
            TabPage11.SuspendLayout();
            tableLayoutPanel12.SuspendLayout();
            TabPage9.SuspendLayout();
            tableLayoutPanel13.SuspendLayout();
            TabPage6.SuspendLayout();
            tableLayoutPanel14.SuspendLayout();
            TabPage12.SuspendLayout();
            tableLayoutPanel9.SuspendLayout();
            TabPage3.SuspendLayout();
            tableLayoutPanel15.SuspendLayout();
            panel11.SuspendLayout();
            tableLayoutPanel18.SuspendLayout();
            tableLayoutPanel16.SuspendLayout();
            TabControl1.SuspendLayout();
            TabPage4.SuspendLayout();
            tableLayoutPanel19.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox1.SuspendLayout();
            topPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureBox1).BeginInit();
            panel3.SuspendLayout();
            tableLayoutPanel5.SuspendLayout();
            panel5.SuspendLayout();
            panel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox3).BeginInit();
            panel4.SuspendLayout();
            tableLayoutPanel21.SuspendLayout();
            panel9.SuspendLayout();
            panel12.SuspendLayout();
            panel6.SuspendLayout();
            tableLayoutPanel22.SuspendLayout();
            this.SuspendLayout();
            // 
            // Button40
            // 
            Button40.BackColor = Color.FromArgb(64, 64, 64);
            Button40.Dock = DockStyle.Fill;
            Button40.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button40.FlatStyle = FlatStyle.Flat;
            Button40.Font = new Font("Microsoft Sans Serif", 22F);
            Button40.ForeColor = Color.PaleTurquoise;
            Button40.Location = new Point(366, 228);
            Button40.Name = "Button40";
            Button40.Size = new Size(118, 51);
            Button40.TabIndex = 8;
            Button40.Text = "ℹ\uFE0F";
            Button40.UseVisualStyleBackColor = false;
            Button40.Click += new EventHandler(this.Button40_Click);
            // 
            // RadioButton6
            // 
            RadioButton6.AutoSize = true;
            RadioButton6.Location = new Point(6, 106);
            RadioButton6.Name = "RadioButton6";
            RadioButton6.Size = new Size(146, 33);
            RadioButton6.TabIndex = 1;
            RadioButton6.TabStop = true;
            RadioButton6.Text = "ИНС-очки";
            RadioButton6.UseVisualStyleBackColor = true;
            RadioButton6.CheckedChanged += new EventHandler(this.RadioButton6_Click);
            // 
            // RadioButton5
            // 
            RadioButton5.AutoSize = true;
            RadioButton5.Location = new Point(6, 28);
            RadioButton5.Name = "RadioButton5";
            RadioButton5.Size = new Size(151, 33);
            RadioButton5.TabIndex = 0;
            RadioButton5.TabStop = true;
            RadioButton5.Text = "Движение";
            RadioButton5.UseVisualStyleBackColor = true;
            RadioButton5.CheckedChanged += new EventHandler(this.RadioButton5_CheckedChanged);
            // 
            // GroupBox8
            // 
            tableLayoutPanel19.SetColumnSpan(GroupBox8, 2);
            GroupBox8.Controls.Add(radioButton1);
            GroupBox8.Controls.Add(RadioButton6);
            GroupBox8.Controls.Add(RadioButton5);
            GroupBox8.Dock = DockStyle.Fill;
            GroupBox8.Font = new Font("Microsoft Sans Serif", 18F);
            GroupBox8.ForeColor = Color.White;
            GroupBox8.Location = new Point(2, 2);
            GroupBox8.Margin = new Padding(2);
            GroupBox8.Name = "GroupBox8";
            tableLayoutPanel19.SetRowSpan(GroupBox8, 3);
            GroupBox8.Size = new Size(238, 164);
            GroupBox8.TabIndex = 10;
            GroupBox8.TabStop = false;
            GroupBox8.Text = "Стрелка";
            // 
            // radioButton1
            // 
            radioButton1.AutoSize = true;
            radioButton1.Location = new Point(6, 67);
            radioButton1.Name = "radioButton1";
            radioButton1.Size = new Size(137, 33);
            radioButton1.TabIndex = 2;
            radioButton1.TabStop = true;
            radioButton1.Text = "Планшет";
            radioButton1.UseVisualStyleBackColor = true;
            // 
            // GroupBox5
            // 
            tableLayoutPanel19.SetColumnSpan(GroupBox5, 2);
            GroupBox5.Controls.Add(Parsec_chb);
            GroupBox5.Controls.Add(RadioButton3);
            GroupBox5.Controls.Add(RadioButton4);
            GroupBox5.Dock = DockStyle.Fill;
            GroupBox5.Font = new Font("Microsoft Sans Serif", 18F);
            GroupBox5.ForeColor = Color.White;
            GroupBox5.Location = new Point(244, 2);
            GroupBox5.Margin = new Padding(2);
            GroupBox5.Name = "GroupBox5";
            GroupBox5.Padding = new Padding(2);
            tableLayoutPanel19.SetRowSpan(GroupBox5, 3);
            GroupBox5.Size = new Size(241, 164);
            GroupBox5.TabIndex = 9;
            GroupBox5.TabStop = false;
            GroupBox5.Text = "Тема";
            // 
            // Parsec_chb
            // 
            Parsec_chb.AutoSize = true;
            Parsec_chb.Location = new Point(4, 99);
            Parsec_chb.Name = "Parsec_chb";
            Parsec_chb.Size = new Size(107, 33);
            Parsec_chb.TabIndex = 5;
            Parsec_chb.Text = "Parsec";
            Parsec_chb.UseVisualStyleBackColor = true;
            Parsec_chb.CheckedChanged += new EventHandler(Parsec_chb_CheckedChanged_1);
            // 
            // RadioButton3
            // 
            RadioButton3.AutoSize = true;
            RadioButton3.Checked = true;
            RadioButton3.Location = new Point(5, 28);
            RadioButton3.Margin = new Padding(2);
            RadioButton3.Name = "RadioButton3";
            RadioButton3.Size = new Size(129, 33);
            RadioButton3.TabIndex = 4;
            RadioButton3.TabStop = true;
            RadioButton3.Text = "Светлая";
            RadioButton3.UseVisualStyleBackColor = true;
            RadioButton3.CheckedChanged += new EventHandler(this.RadioButton3_CheckedChanged);
            // 
            // RadioButton4
            // 
            RadioButton4.AutoSize = true;
            RadioButton4.Location = new Point(4, 61);
            RadioButton4.Margin = new Padding(2);
            RadioButton4.Name = "RadioButton4";
            RadioButton4.Size = new Size(121, 33);
            RadioButton4.TabIndex = 3;
            RadioButton4.Text = "Тёмная";
            RadioButton4.UseVisualStyleBackColor = true;
            RadioButton4.CheckedChanged += new EventHandler(this.RadioButton4_CheckedChanged);
            // 
            // Button2
            // 
            Button2.BackColor = Color.FromArgb(64, 64, 64);
            Button2.Dock = DockStyle.Fill;
            Button2.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button2.FlatStyle = FlatStyle.Flat;
            Button2.Font = new Font("Microsoft Sans Serif", 22F);
            Button2.ForeColor = Color.PaleTurquoise;
            Button2.Location = new Point(366, 285);
            Button2.Name = "Button2";
            Button2.Size = new Size(118, 51);
            Button2.TabIndex = 8;
            Button2.Text = "📂";
            Button2.UseVisualStyleBackColor = false;
            Button2.Click += new EventHandler(this.Button2_Click);
            // 
            // Button41
            // 
            Button41.BackColor = Color.FromArgb(64, 64, 64);
            Button41.Dock = DockStyle.Fill;
            Button41.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button41.FlatStyle = FlatStyle.Flat;
            Button41.Font = new Font("Microsoft Sans Serif", 30F);
            Button41.ForeColor = Color.PaleTurquoise;
            Button41.Location = new Point(365, 341);
            Button41.Margin = new Padding(2);
            Button41.Name = "Button41";
            Button41.Size = new Size(120, 54);
            Button41.TabIndex = 0;
            Button41.Text = "↔\uFE0F";
            Button41.UseVisualStyleBackColor = false;
            Button41.Click += new EventHandler(this.Button41_Click);
            // 
            // Label18
            // 
            Label18.Dock = DockStyle.Fill;
            Label18.FlatStyle = FlatStyle.Flat;
            Label18.Font = new Font("Microsoft Sans Serif", 21.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            Label18.ForeColor = Color.White;
            Label18.Location = new Point(40, 0);
            Label18.Margin = new Padding(2, 0, 2, 0);
            Label18.Name = "Label18";
            Label18.Size = new Size(152, 56);
            Label18.TabIndex = 100;
            Label18.Text = "0";
            Label18.TextAlign = ContentAlignment.MiddleCenter;
            Label18.Visible = false;
            // 
            // Label10
            // 
            Label10.Dock = DockStyle.Fill;
            Label10.FlatStyle = FlatStyle.Flat;
            Label10.Font = new Font("Microsoft Sans Serif", 22F);
            Label10.ForeColor = Color.White;
            Label10.Location = new Point(40, 56);
            Label10.Margin = new Padding(2, 0, 2, 0);
            Label10.Name = "Label10";
            Label10.Size = new Size(152, 56);
            Label10.TabIndex = 100;
            Label10.Text = "0";
            Label10.TextAlign = ContentAlignment.MiddleCenter;
            Label10.Visible = false;
            // 
            // Button38
            // 
            Button38.BackColor = Color.FromArgb(64, 64, 64);
            Button38.Dock = DockStyle.Fill;
            Button38.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button38.FlatStyle = FlatStyle.Flat;
            Button38.Font = new Font("Microsoft Sans Serif", 18F);
            Button38.ForeColor = Color.White;
            Button38.Location = new Point(293, 282);
            Button38.Margin = new Padding(2);
            Button38.Name = "Button38";
            Button38.Size = new Size(93, 52);
            Button38.TabIndex = 99;
            Button38.Text = "ESC";
            Button38.UseVisualStyleBackColor = false;
            Button38.Click += new EventHandler(this.Button38_Click);
            // 
            // TabPage1
            // 
            TabPage1.AllowDrop = true;
            TabPage1.BackColor = Color.FromArgb(50, 50, 50);
            TabPage1.Controls.Add(tableLayoutPanel4);
            TabPage1.Controls.Add(panel1);
            TabPage1.Controls.Add(tableLayoutPanel2);
            TabPage1.ForeColor = Color.PaleTurquoise;
            TabPage1.ImageIndex = 0;
            TabPage1.Location = new Point(4, 4);
            TabPage1.Name = "TabPage1";
            TabPage1.Padding = new Padding(3);
            TabPage1.Size = new Size(493, 403);
            TabPage1.TabIndex = 0;
            TabPage1.Text = "Связь";
            TabPage1.Click += new EventHandler(this.TabPage1_Click);
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 2;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel4.Controls.Add(Button44, 1, 2);
            tableLayoutPanel4.Controls.Add(button8, 1, 0);
            tableLayoutPanel4.Controls.Add(BtnDeleteDevice, 1, 1);
            tableLayoutPanel4.Controls.Add(deviceList, 0, 0);
            tableLayoutPanel4.Controls.Add(panel8, 0, 2);
            tableLayoutPanel4.Dock = DockStyle.Fill;
            tableLayoutPanel4.Location = new Point(3, 75);
            tableLayoutPanel4.Margin = new Padding(0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 3;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel4.Size = new Size(487, 263);
            tableLayoutPanel4.TabIndex = 152;
            // 
            // Button44
            // 
            Button44.Anchor = AnchorStyles.None;
            Button44.BackColor = Color.FromArgb(64, 64, 64);
            Button44.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button44.FlatStyle = FlatStyle.Flat;
            Button44.Font = new Font("Microsoft Sans Serif", 30F);
            Button44.ForeColor = Color.White;
            Button44.Image = (Image)resources.GetObject("Button44.Image");
            Button44.Location = new Point(367, 187);
            Button44.Margin = new Padding(2);
            Button44.Name = "Button44";
            Button44.Size = new Size(117, 62);
            Button44.TabIndex = 145;
            Button44.UseVisualStyleBackColor = false;
            Button44.Click += new EventHandler(Button44_Click_1);
            // 
            // button8
            // 
            button8.Anchor = AnchorStyles.None;
            button8.FlatStyle = FlatStyle.Flat;
            button8.Font = new Font("Microsoft Sans Serif", 30F);
            button8.Image = (Image)resources.GetObject("button8.Image");
            button8.Location = new Point(368, 13);
            button8.Name = "button8";
            button8.Size = new Size(115, 60);
            button8.TabIndex = 148;
            button8.UseVisualStyleBackColor = true;
            button8.Click += new EventHandler(button8_Click);
            // 
            // BtnDeleteDevice
            // 
            BtnDeleteDevice.Anchor = AnchorStyles.None;
            BtnDeleteDevice.FlatStyle = FlatStyle.Flat;
            BtnDeleteDevice.Font = new Font("Microsoft Sans Serif", 30F);
            BtnDeleteDevice.Image = (Image)resources.GetObject("BtnDeleteDevice.Image");
            BtnDeleteDevice.Location = new Point(368, 100);
            BtnDeleteDevice.Name = "BtnDeleteDevice";
            BtnDeleteDevice.Size = new Size(115, 60);
            BtnDeleteDevice.TabIndex = 149;
            BtnDeleteDevice.UseVisualStyleBackColor = true;
            BtnDeleteDevice.Click += new EventHandler(BtnDeleteDevice_Click);
            // 
            // deviceList
            // 
            deviceList.Dock = DockStyle.Fill;
            deviceList.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
            deviceList.HideSelection = false;
            deviceList.Location = new Point(3, 3);
            deviceList.MultiSelect = false;
            deviceList.Name = "deviceList";
            tableLayoutPanel4.SetRowSpan(deviceList, 2);
            deviceList.Size = new Size(359, 168);
            deviceList.TabIndex = 138;
            deviceList.UseCompatibleStateImageBehavior = false;
            deviceList.View = View.Details;
            deviceList.SelectedIndexChanged += new EventHandler(deviceList_SelectedIndexChanged);
            // 
            // panel8
            // 
            panel8.Controls.Add(tableLayoutPanel6);
            panel8.Dock = DockStyle.Fill;
            panel8.Location = new Point(3, 177);
            panel8.Name = "panel8";
            panel8.Size = new Size(359, 83);
            panel8.TabIndex = 150;
            // 
            // tableLayoutPanel6
            // 
            tableLayoutPanel6.ColumnCount = 3;
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel6.Controls.Add(button4, 2, 0);
            tableLayoutPanel6.Controls.Add(tableLayoutPanel20, 0, 0);
            tableLayoutPanel6.Dock = DockStyle.Fill;
            tableLayoutPanel6.Location = new Point(0, 0);
            tableLayoutPanel6.Margin = new Padding(0);
            tableLayoutPanel6.Name = "tableLayoutPanel6";
            tableLayoutPanel6.RowCount = 1;
            tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Absolute, 83F));
            tableLayoutPanel6.Size = new Size(359, 83);
            tableLayoutPanel6.TabIndex = 0;
            // 
            // button4
            // 
            button4.Anchor = AnchorStyles.None;
            button4.FlatStyle = FlatStyle.Flat;
            button4.Font = new Font("Segoe UI Emoji", 30F);
            button4.Image = (Image)resources.GetObject("button4.Image");
            button4.Location = new Point(239, 11);
            button4.Margin = new Padding(0);
            button4.Name = "button4";
            button4.Size = new Size(118, 60);
            button4.TabIndex = 144;
            button4.UseVisualStyleBackColor = true;
            button4.Click += new EventHandler(button4_Click_2);
            // 
            // tableLayoutPanel20
            // 
            tableLayoutPanel20.ColumnCount = 1;
            tableLayoutPanel6.SetColumnSpan(tableLayoutPanel20, 2);
            tableLayoutPanel20.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel20.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel20.Controls.Add(label6, 0, 0);
            tableLayoutPanel20.Controls.Add(ComboBox1, 0, 1);
            tableLayoutPanel20.Dock = DockStyle.Fill;
            tableLayoutPanel20.Location = new Point(0, 0);
            tableLayoutPanel20.Margin = new Padding(0);
            tableLayoutPanel20.Name = "tableLayoutPanel20";
            tableLayoutPanel20.RowCount = 2;
            tableLayoutPanel20.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel20.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel20.Size = new Size(238, 83);
            tableLayoutPanel20.TabIndex = 145;
            // 
            // label6
            // 
            label6.Dock = DockStyle.Fill;
            label6.Font = new Font("Microsoft Sans Serif", 14F);
            label6.ForeColor = Color.Red;
            label6.Location = new Point(3, 0);
            label6.Name = "label6";
            label6.Size = new Size(232, 41);
            label6.TabIndex = 144;
            label6.Text = "Подкл. CAD и чертеж ➜";
            label6.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBox1
            // 
            ComboBox1.BackColor = Color.WhiteSmoke;
            ComboBox1.Dock = DockStyle.Fill;
            ComboBox1.FlatStyle = FlatStyle.Flat;
            ComboBox1.Font = new Font("Microsoft Sans Serif", 16F);
            ComboBox1.ForeColor = Color.Black;
            ComboBox1.FormattingEnabled = true;
            ComboBox1.ItemHeight = 25;
            ComboBox1.Items.AddRange(new object[] { "AutoCAD.Application", "ValreTia" });
            ComboBox1.Location = new Point(2, 43);
            ComboBox1.Margin = new Padding(2);
            ComboBox1.Name = "ComboBox1";
            ComboBox1.Size = new Size(234, 33);
            ComboBox1.TabIndex = 143;
            ComboBox1.Text = "AutoCAD.Application";
            ComboBox1.SelectedIndexChanged += new EventHandler(ComboBox1_SelectedIndexChanged_1);
            // 
            // panel1
            // 
            panel1.Controls.Add(tableLayoutPanel3);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(3, 338);
            panel1.Name = "panel1";
            panel1.Size = new Size(487, 62);
            panel1.TabIndex = 151;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 3;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33332F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33334F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33334F));
            tableLayoutPanel3.Controls.Add(GNSS_rb, 1, 0);
            tableLayoutPanel3.Controls.Add(TS_check, 0, 0);
            tableLayoutPanel3.Controls.Add(Office, 2, 0);
            tableLayoutPanel3.Dock = DockStyle.Bottom;
            tableLayoutPanel3.Location = new Point(0, -6);
            tableLayoutPanel3.Margin = new Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 68F));
            tableLayoutPanel3.Size = new Size(487, 68);
            tableLayoutPanel3.TabIndex = 0;
            // 
            // GNSS_rb
            // 
            GNSS_rb.Anchor = AnchorStyles.Left;
            GNSS_rb.Font = new Font("Segoe UI Emoji", 24F);
            GNSS_rb.Image = (Image)resources.GetObject("GNSS_rb.Image");
            GNSS_rb.ImageAlign = ContentAlignment.MiddleLeft;
            GNSS_rb.Location = new Point(162, 5);
            GNSS_rb.Margin = new Padding(0);
            GNSS_rb.Name = "GNSS_rb";
            GNSS_rb.Size = new Size(72, 58);
            GNSS_rb.TabIndex = 140;
            GNSS_rb.UseVisualStyleBackColor = true;
            GNSS_rb.CheckedChanged += new EventHandler(this.GNSS_CheckedChanged);
            // 
            // TS_check
            // 
            TS_check.Anchor = AnchorStyles.Left;
            TS_check.Font = new Font("Microsoft Sans Serif", 20F);
            TS_check.Image = (Image)resources.GetObject("TS_check.Image");
            TS_check.ImageAlign = ContentAlignment.MiddleLeft;
            TS_check.Location = new Point(0, 3);
            TS_check.Margin = new Padding(0);
            TS_check.Name = "TS_check";
            TS_check.Size = new Size(105, 62);
            TS_check.TabIndex = 138;
            TS_check.TextAlign = ContentAlignment.MiddleCenter;
            TS_check.TextImageRelation = TextImageRelation.ImageAboveText;
            TS_check.UseVisualStyleBackColor = true;
            TS_check.CheckedChanged += new EventHandler(TS_check_CheckedChanged);
            // 
            // Office
            // 
            Office.Anchor = AnchorStyles.Left;
            Office.Checked = true;
            Office.Font = new Font("Corbel Light", 24F);
            Office.Image = (Image)resources.GetObject("Office.Image");
            Office.ImageAlign = ContentAlignment.BottomCenter;
            Office.Location = new Point(327, 3);
            Office.Name = "Office";
            Office.Size = new Size(86, 62);
            Office.TabIndex = 139;
            Office.TabStop = true;
            Office.UseVisualStyleBackColor = true;
            Office.CheckedChanged += new EventHandler(Office_CheckedChanged);
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 3;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel2.Controls.Add(button1, 2, 0);
            tableLayoutPanel2.Controls.Add(filesSC_ComboBox, 0, 0);
            tableLayoutPanel2.Controls.Add(Label5, 1, 0);
            tableLayoutPanel2.Dock = DockStyle.Top;
            tableLayoutPanel2.Location = new Point(3, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 72F));
            tableLayoutPanel2.Size = new Size(487, 72);
            tableLayoutPanel2.TabIndex = 150;
            // 
            // button1
            // 
            button1.Anchor = AnchorStyles.None;
            button1.BackColor = Color.FromArgb(64, 64, 64);
            button1.FlatStyle = FlatStyle.Flat;
            button1.Font = new Font("Microsoft Sans Serif", 16F);
            button1.Image = (Image)resources.GetObject("button1.Image");
            button1.Location = new Point(368, 3);
            button1.Name = "button1";
            button1.Size = new Size(115, 66);
            button1.TabIndex = 141;
            button1.Tag = "";
            button1.UseVisualStyleBackColor = false;
            button1.Visible = false;
            button1.Click += new EventHandler(button1_Click);
            // 
            // filesSC_ComboBox
            // 
            filesSC_ComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            filesSC_ComboBox.AutoCompleteCustomSource.AddRange(new string[] { "ghbdtn" });
            filesSC_ComboBox.BackColor = Color.WhiteSmoke;
            filesSC_ComboBox.DropDownHeight = 400;
            filesSC_ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            filesSC_ComboBox.FlatStyle = FlatStyle.Flat;
            filesSC_ComboBox.Font = new Font("Microsoft Sans Serif", 18F);
            filesSC_ComboBox.ForeColor = Color.Black;
            filesSC_ComboBox.FormattingEnabled = true;
            filesSC_ComboBox.IntegralHeight = false;
            filesSC_ComboBox.ItemHeight = 29;
            filesSC_ComboBox.Location = new Point(3, 17);
            filesSC_ComboBox.Name = "filesSC_ComboBox";
            filesSC_ComboBox.Size = new Size(237, 37);
            filesSC_ComboBox.TabIndex = 137;
            filesSC_ComboBox.Visible = false;
            // 
            // Label5
            // 
            Label5.AutoSize = true;
            Label5.Dock = DockStyle.Fill;
            Label5.Font = new Font("Microsoft Sans Serif", 40F);
            Label5.ForeColor = Color.DeepSkyBlue;
            Label5.Image = (Image)resources.GetObject("Label5.Image");
            Label5.ImageAlign = ContentAlignment.MiddleLeft;
            Label5.Location = new Point(246, 0);
            Label5.Name = "Label5";
            Label5.Size = new Size(115, 72);
            Label5.TabIndex = 136;
            Label5.TextAlign = ContentAlignment.MiddleLeft;
            Label5.Visible = false;
            Label5.Click += new EventHandler(Label5_Click);
            // 
            // listView3
            // 
            listView3.Alignment = ListViewAlignment.SnapToGrid;
            listView3.AutoArrange = false;
            listView3.BackColor = Color.FromArgb(50, 50, 50);
            listView3.Font = new Font("Corbel Light", 16F);
            listView3.ForeColor = Color.White;
            listView3.HideSelection = false;
            listView3.Items.AddRange(new ListViewItem[] { listViewItem1, listViewItem2, listViewItem3, listViewItem4 });
            listView3.Location = new Point(526, 737);
            listView3.Name = "listView3";
            listView3.Size = new Size(181, 67);
            listView3.TabIndex = 112;
            listView3.TileSize = new Size(200, 70);
            listView3.UseCompatibleStateImageBehavior = false;
            listView3.View = View.Tile;
            listView3.Visible = false;
            listView3.SelectedIndexChanged += new EventHandler(listView3_SelectedIndexChanged);
            // 
            // TS_mode
            // 
            TS_mode.AutoSize = true;
            TS_mode.Dock = DockStyle.Fill;
            TS_mode.Font = new Font("Microsoft Sans Serif", 18F);
            TS_mode.ForeColor = Color.White;
            TS_mode.Location = new Point(0, 0);
            TS_mode.Margin = new Padding(0);
            TS_mode.Name = "TS_mode";
            TS_mode.Size = new Size(76, 29);
            TS_mode.TabIndex = 120;
            TS_mode.Text = "Норм";
            TS_mode.TextAlign = ContentAlignment.MiddleLeft;
            TS_mode.Visible = false;
            TS_mode.Click += new EventHandler(TS_mode_Click);
            // 
            // TabPage2
            // 
            TabPage2.BackColor = Color.FromArgb(50, 50, 50);
            TabPage2.Controls.Add(tableLayoutPanel8);
            TabPage2.Controls.Add(tableLayoutPanel7);
            TabPage2.Controls.Add(TabControl2);
            TabPage2.Font = new Font("Corbel Light", 14.25F);
            TabPage2.ForeColor = SystemColors.ControlText;
            TabPage2.ImageIndex = 2;
            TabPage2.Location = new Point(4, 4);
            TabPage2.Name = "TabPage2";
            TabPage2.Padding = new Padding(3);
            TabPage2.Size = new Size(493, 403);
            TabPage2.TabIndex = 1;
            TabPage2.Text = "Съемка";
            // 
            // tableLayoutPanel8
            // 
            tableLayoutPanel8.ColumnCount = 9;
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.547829F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.24441F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.543788F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.543793F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.543788F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.543788F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.543788F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.24441F));
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14.24441F));
            tableLayoutPanel8.Controls.Add(TextBox32, 8, 0);
            tableLayoutPanel8.Controls.Add(TextBox14, 7, 0);
            tableLayoutPanel8.Controls.Add(imu_pole_chek, 2, 0);
            tableLayoutPanel8.Controls.Add(Label4, 6, 0);
            tableLayoutPanel8.Controls.Add(TextBox13, 1, 0);
            tableLayoutPanel8.Controls.Add(Label2, 0, 0);
            tableLayoutPanel8.Controls.Add(checkBox3, 5, 0);
            tableLayoutPanel8.Controls.Add(laser_chek, 3, 0);
            tableLayoutPanel8.Controls.Add(checkBox6, 4, 0);
            tableLayoutPanel8.Dock = DockStyle.Top;
            tableLayoutPanel8.Location = new Point(3, 3);
            tableLayoutPanel8.Name = "tableLayoutPanel8";
            tableLayoutPanel8.RowCount = 1;
            tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel8.Size = new Size(487, 39);
            tableLayoutPanel8.TabIndex = 116;
            // 
            // TextBox32
            // 
            TextBox32.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TextBox32.BackColor = Color.WhiteSmoke;
            TextBox32.BorderStyle = BorderStyle.None;
            TextBox32.Font = new Font("Microsoft Sans Serif", 18F);
            TextBox32.ForeColor = Color.Black;
            TextBox32.Location = new Point(416, 2);
            TextBox32.Margin = new Padding(2);
            TextBox32.Name = "TextBox32";
            TextBox32.Size = new Size(69, 28);
            TextBox32.TabIndex = 103;
            TextBox32.Text = "0.0";
            TextBox32.TextAlign = HorizontalAlignment.Center;
            // 
            // TextBox14
            // 
            TextBox14.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TextBox14.BackColor = Color.WhiteSmoke;
            TextBox14.BorderStyle = BorderStyle.None;
            TextBox14.Font = new Font("Microsoft Sans Serif", 18F);
            TextBox14.ForeColor = Color.Black;
            TextBox14.Location = new Point(347, 2);
            TextBox14.Margin = new Padding(2);
            TextBox14.Name = "TextBox14";
            TextBox14.Size = new Size(65, 28);
            TextBox14.TabIndex = 103;
            TextBox14.Text = "0.0";
            TextBox14.TextAlign = HorizontalAlignment.Center;
            TextBox14.TextChanged += new EventHandler(TextBox14_TextChanged);
            // 
            // imu_pole_chek
            // 
            imu_pole_chek.AutoSize = true;
            imu_pole_chek.Dock = DockStyle.Fill;
            imu_pole_chek.Font = new Font("Microsoft Sans Serif", 20F);
            imu_pole_chek.ForeColor = Color.White;
            imu_pole_chek.Location = new Point(118, 3);
            imu_pole_chek.Name = "imu_pole_chek";
            imu_pole_chek.Size = new Size(40, 33);
            imu_pole_chek.TabIndex = 111;
            imu_pole_chek.Text = "∠";
            imu_pole_chek.TextAlign = ContentAlignment.TopCenter;
            imu_pole_chek.UseVisualStyleBackColor = true;
            imu_pole_chek.CheckedChanged += new EventHandler(imu_pole_chek_CheckedChanged);
            // 
            // Label4
            // 
            Label4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Label4.AutoSize = true;
            Label4.Font = new Font("Microsoft Sans Serif", 18F);
            Label4.ForeColor = Color.White;
            Label4.Location = new Point(301, 0);
            Label4.Margin = new Padding(2, 0, 2, 0);
            Label4.Name = "Label4";
            Label4.Size = new Size(42, 39);
            Label4.TabIndex = 102;
            Label4.Text = "h";
            Label4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // TextBox13
            // 
            TextBox13.BackColor = Color.WhiteSmoke;
            TextBox13.BorderStyle = BorderStyle.None;
            TextBox13.Dock = DockStyle.Fill;
            TextBox13.Font = new Font("Microsoft Sans Serif", 18F);
            TextBox13.ForeColor = Color.Black;
            TextBox13.Location = new Point(48, 2);
            TextBox13.Margin = new Padding(2);
            TextBox13.Name = "TextBox13";
            TextBox13.Size = new Size(65, 28);
            TextBox13.TabIndex = 103;
            TextBox13.Text = "1";
            // 
            // Label2
            // 
            Label2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Label2.AutoSize = true;
            Label2.Font = new Font("Microsoft Sans Serif", 18F);
            Label2.ForeColor = Color.White;
            Label2.Location = new Point(2, 0);
            Label2.Margin = new Padding(2, 0, 2, 0);
            Label2.Name = "Label2";
            Label2.Size = new Size(42, 39);
            Label2.TabIndex = 102;
            Label2.Text = "№";
            Label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // checkBox3
            // 
            checkBox3.AutoSize = true;
            checkBox3.Font = new Font("Arial Narrow", 20F);
            checkBox3.ForeColor = Color.White;
            checkBox3.ImageAlign = ContentAlignment.MiddleLeft;
            checkBox3.Location = new Point(256, 3);
            checkBox3.Name = "checkBox3";
            checkBox3.Size = new Size(40, 33);
            checkBox3.TabIndex = 112;
            checkBox3.Text = "🌴";
            checkBox3.TextAlign = ContentAlignment.MiddleCenter;
            checkBox3.TextImageRelation = TextImageRelation.TextBeforeImage;
            checkBox3.UseVisualStyleBackColor = true;
            checkBox3.CheckedChanged += new EventHandler(checkBox3_CheckedChanged_1);
            // 
            // laser_chek
            // 
            laser_chek.AutoSize = true;
            laser_chek.Dock = DockStyle.Fill;
            laser_chek.Font = new Font("Microsoft Sans Serif", 18F);
            laser_chek.ForeColor = Color.White;
            laser_chek.Location = new Point(164, 3);
            laser_chek.Name = "laser_chek";
            laser_chek.Size = new Size(40, 33);
            laser_chek.TabIndex = 115;
            laser_chek.Text = "🔦";
            laser_chek.TextAlign = ContentAlignment.MiddleCenter;
            laser_chek.UseVisualStyleBackColor = true;
            laser_chek.CheckedChanged += new EventHandler(laser_chek_CheckedChanged);
            // 
            // checkBox6
            // 
            checkBox6.AutoSize = true;
            checkBox6.Font = new Font("Arial Narrow", 20F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            checkBox6.ForeColor = Color.White;
            checkBox6.Location = new Point(209, 2);
            checkBox6.Margin = new Padding(2);
            checkBox6.Name = "checkBox6";
            checkBox6.Size = new Size(42, 35);
            checkBox6.TabIndex = 114;
            checkBox6.Text = "ᨒ";
            checkBox6.TextAlign = ContentAlignment.MiddleCenter;
            checkBox6.UseVisualStyleBackColor = true;
            checkBox6.CheckedChanged += new EventHandler(checkBox6_CheckedChanged_1);
            // 
            // tableLayoutPanel7
            // 
            tableLayoutPanel7.ColumnCount = 4;
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            tableLayoutPanel7.Controls.Add(Button21, 0, 0);
            tableLayoutPanel7.Controls.Add(button93, 1, 0);
            tableLayoutPanel7.Controls.Add(Button48, 2, 0);
            tableLayoutPanel7.Controls.Add(Button6, 3, 0);
            tableLayoutPanel7.Dock = DockStyle.Bottom;
            tableLayoutPanel7.Font = new Font("Microsoft Sans Serif", 18F);
            tableLayoutPanel7.Location = new Point(3, 355);
            tableLayoutPanel7.Name = "tableLayoutPanel7";
            tableLayoutPanel7.RowCount = 1;
            tableLayoutPanel7.RowStyles.Add(new RowStyle());
            tableLayoutPanel7.Size = new Size(487, 45);
            tableLayoutPanel7.TabIndex = 115;
            // 
            // Button21
            // 
            Button21.BackColor = Color.FromArgb(64, 64, 64);
            Button21.Dock = DockStyle.Fill;
            Button21.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button21.FlatStyle = FlatStyle.Flat;
            Button21.Font = new Font("Microsoft Sans Serif", 18F);
            Button21.ForeColor = Color.FromArgb(0, 192, 0);
            Button21.Image = (Image)resources.GetObject("Button21.Image");
            Button21.Location = new Point(3, 3);
            Button21.Name = "Button21";
            Button21.Size = new Size(115, 41);
            Button21.TabIndex = 100;
            Button21.UseVisualStyleBackColor = false;
            Button21.Click += new EventHandler(this.Button21_Click);
            // 
            // button93
            // 
            button93.BackColor = Color.FromArgb(64, 64, 64);
            button93.Dock = DockStyle.Fill;
            button93.FlatStyle = FlatStyle.Flat;
            button93.Location = new Point(124, 3);
            button93.Name = "button93";
            button93.Size = new Size(115, 41);
            button93.TabIndex = 111;
            button93.Text = "AUTO";
            button93.UseVisualStyleBackColor = false;
            button93.Click += new EventHandler(this.button93_Click);
            // 
            // Button48
            // 
            Button48.BackColor = Color.FromArgb(64, 64, 64);
            Button48.Dock = DockStyle.Fill;
            Button48.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button48.FlatStyle = FlatStyle.Flat;
            Button48.Font = new Font("Microsoft Sans Serif", 18F);
            Button48.ForeColor = Color.Tomato;
            Button48.Image = (Image)resources.GetObject("Button48.Image");
            Button48.Location = new Point(245, 3);
            Button48.Name = "Button48";
            Button48.Size = new Size(115, 41);
            Button48.TabIndex = 100;
            Button48.UseVisualStyleBackColor = false;
            Button48.Click += new EventHandler(Button48_Click);
            // 
            // Button6
            // 
            Button6.BackColor = Color.FromArgb(64, 64, 64);
            Button6.Dock = DockStyle.Fill;
            Button6.FlatAppearance.BorderColor = SystemColors.ActiveCaption;
            Button6.FlatStyle = FlatStyle.Flat;
            Button6.Font = new Font("Microsoft Sans Serif", 18F);
            Button6.ForeColor = Color.Tomato;
            Button6.Image = (Image)resources.GetObject("Button6.Image");
            Button6.Location = new Point(366, 3);
            Button6.Name = "Button6";
            Button6.Size = new Size(118, 41);
            Button6.TabIndex = 100;
            Button6.UseVisualStyleBackColor = false;
            Button6.Click += new EventHandler(Button6_Click);
            // 
            // TabControl2
            // 
            TabControl2.Alignment = TabAlignment.Right;
            InitializeComponentPart2();
            InitializeComponentPart3();
            InitializeComponentPart4();
            InitializeComponentPart5();
        }
    }
}
