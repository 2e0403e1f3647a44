using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Code pages 4-6 follow the 3x6 grid of pages 1-3 (button rows 20%, text rows 13.33%);
        /// each button is paired with the text box under it. Ends partway through
        /// tableLayoutPanel15, whose remaining cells Part4 adds.
        /// </summary>
        private void InitializeComponentPart3()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tableLayoutPanel13.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel13.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel13.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel13.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel13.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel13.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel13.Size = new System.Drawing.Size(403, 293);
            this.tableLayoutPanel13.TabIndex = 1;
            // 
            // textBox50
            // 
            this.textBox50.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox50.BorderStyle = BorderStyle.None;
            this.textBox50.Dock = DockStyle.Fill;
            this.textBox50.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox50.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox50.Location = new System.Drawing.Point(270, 254);
            this.textBox50.Margin = new Padding(2);
            this.textBox50.Multiline = true;
            this.textBox50.Name = "textBox50";
            this.textBox50.Size = new System.Drawing.Size(131, 37);
            this.textBox50.TabIndex = 38;
            this.textBox50.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox49
            // 
            this.textBox49.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox49.BorderStyle = BorderStyle.None;
            this.textBox49.Dock = DockStyle.Fill;
            this.textBox49.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox49.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox49.Location = new System.Drawing.Point(136, 254);
            this.textBox49.Margin = new Padding(2);
            this.textBox49.Multiline = true;
            this.textBox49.Name = "textBox49";
            this.textBox49.Size = new System.Drawing.Size(130, 37);
            this.textBox49.TabIndex = 37;
            this.textBox49.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox48
            // 
            this.textBox48.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox48.BorderStyle = BorderStyle.None;
            this.textBox48.Dock = DockStyle.Fill;
            this.textBox48.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox48.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox48.Location = new System.Drawing.Point(2, 254);
            this.textBox48.Margin = new Padding(2);
            this.textBox48.Multiline = true;
            this.textBox48.Name = "textBox48";
            this.textBox48.Size = new System.Drawing.Size(130, 37);
            this.textBox48.TabIndex = 36;
            this.textBox48.TextAlign = HorizontalAlignment.Center;
            // 
            // button68
            // 
            this.button68.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button68.Dock = DockStyle.Fill;
            this.button68.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button68.FlatStyle = FlatStyle.Flat;
            this.button68.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button68.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button68.Location = new System.Drawing.Point(270, 196);
            this.button68.Margin = new Padding(2);
            this.button68.Name = "button68";
            this.button68.Size = new System.Drawing.Size(131, 54);
            this.button68.TabIndex = 35;
            this.button68.UseVisualStyleBackColor = false;
            this.button68.Click += new EventHandler(this.button68_Click);
            // 
            // button67
            // 
            this.button67.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button67.Dock = DockStyle.Fill;
            this.button67.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button67.FlatStyle = FlatStyle.Flat;
            this.button67.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button67.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button67.Location = new System.Drawing.Point(136, 196);
            this.button67.Margin = new Padding(2);
            this.button67.Name = "button67";
            this.button67.Size = new System.Drawing.Size(130, 54);
            this.button67.TabIndex = 34;
            this.button67.UseVisualStyleBackColor = false;
            this.button67.Click += new EventHandler(this.button67_Click);
            // 
            // button66
            // 
            this.button66.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button66.Dock = DockStyle.Fill;
            this.button66.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button66.FlatStyle = FlatStyle.Flat;
            this.button66.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button66.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button66.Location = new System.Drawing.Point(2, 196);
            this.button66.Margin = new Padding(2);
            this.button66.Name = "button66";
            this.button66.Size = new System.Drawing.Size(130, 54);
            this.button66.TabIndex = 33;
            this.button66.UseVisualStyleBackColor = false;
            this.button66.Click += new EventHandler(this.button66_Click);
            // 
            // textBox47
            // 
            this.textBox47.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox47.BorderStyle = BorderStyle.None;
            this.textBox47.Dock = DockStyle.Fill;
            this.textBox47.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox47.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox47.Location = new System.Drawing.Point(270, 157);
            this.textBox47.Margin = new Padding(2);
            this.textBox47.Multiline = true;
            this.textBox47.Name = "textBox47";
            this.textBox47.Size = new System.Drawing.Size(131, 35);
            this.textBox47.TabIndex = 32;
            this.textBox47.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox46
            // 
            this.textBox46.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox46.BorderStyle = BorderStyle.None;
            this.textBox46.Dock = DockStyle.Fill;
            this.textBox46.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox46.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox46.Location = new System.Drawing.Point(136, 157);
            this.textBox46.Margin = new Padding(2);
            this.textBox46.Multiline = true;
            this.textBox46.Name = "textBox46";
            this.textBox46.Size = new System.Drawing.Size(130, 35);
            this.textBox46.TabIndex = 31;
            this.textBox46.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox45
            // 
            this.textBox45.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox45.BorderStyle = BorderStyle.None;
            this.textBox45.Dock = DockStyle.Fill;
            this.textBox45.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox45.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox45.Location = new System.Drawing.Point(2, 157);
            this.textBox45.Margin = new Padding(2);
            this.textBox45.Multiline = true;
            this.textBox45.Name = "textBox45";
            this.textBox45.Size = new System.Drawing.Size(130, 35);
            this.textBox45.TabIndex = 30;
            this.textBox45.TextAlign = HorizontalAlignment.Center;
            // 
            // button65
            // 
            this.button65.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button65.Dock = DockStyle.Fill;
            this.button65.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button65.FlatStyle = FlatStyle.Flat;
            this.button65.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button65.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button65.Location = new System.Drawing.Point(270, 99);
            this.button65.Margin = new Padding(2);
            this.button65.Name = "button65";
            this.button65.Size = new System.Drawing.Size(131, 54);
            this.button65.TabIndex = 29;
            this.button65.UseVisualStyleBackColor = false;
            this.button65.Click += new EventHandler(this.button65_Click);
            // 
            // button64
            // 
            this.button64.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button64.Dock = DockStyle.Fill;
            this.button64.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button64.FlatStyle = FlatStyle.Flat;
            this.button64.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button64.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button64.Location = new System.Drawing.Point(136, 99);
            this.button64.Margin = new Padding(2);
            this.button64.Name = "button64";
            this.button64.Size = new System.Drawing.Size(130, 54);
            this.button64.TabIndex = 28;
            this.button64.UseVisualStyleBackColor = false;
            this.button64.Click += new EventHandler(this.button64_Click);
            // 
            // button63
            // 
            this.button63.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button63.Dock = DockStyle.Fill;
            this.button63.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button63.FlatStyle = FlatStyle.Flat;
            this.button63.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button63.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button63.Location = new System.Drawing.Point(2, 99);
            this.button63.Margin = new Padding(2);
            this.button63.Name = "button63";
            this.button63.Size = new System.Drawing.Size(130, 54);
            this.button63.TabIndex = 27;
            this.button63.UseVisualStyleBackColor = false;
            this.button63.Click += new EventHandler(this.button63_Click);
            // 
            // textBox44
            // 
            this.textBox44.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox44.BorderStyle = BorderStyle.None;
            this.textBox44.Dock = DockStyle.Fill;
            this.textBox44.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox44.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox44.Location = new System.Drawing.Point(270, 60);
            this.textBox44.Margin = new Padding(2);
            this.textBox44.Multiline = true;
            this.textBox44.Name = "textBox44";
            this.textBox44.Size = new System.Drawing.Size(131, 35);
            this.textBox44.TabIndex = 26;
            this.textBox44.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox43
            // 
            this.textBox43.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox43.BorderStyle = BorderStyle.None;
            this.textBox43.Dock = DockStyle.Fill;
            this.textBox43.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox43.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox43.Location = new System.Drawing.Point(136, 60);
            this.textBox43.Margin = new Padding(2);
            this.textBox43.Multiline = true;
            this.textBox43.Name = "textBox43";
            this.textBox43.Size = new System.Drawing.Size(130, 35);
            this.textBox43.TabIndex = 25;
            this.textBox43.TextAlign = HorizontalAlignment.Center;
            // 
            // button62
            // 
            this.button62.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button62.Dock = DockStyle.Fill;
            this.button62.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button62.FlatStyle = FlatStyle.Flat;
            this.button62.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button62.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button62.Location = new System.Drawing.Point(270, 2);
            this.button62.Margin = new Padding(2);
            this.button62.Name = "button62";
            this.button62.Size = new System.Drawing.Size(131, 54);
            this.button62.TabIndex = 24;
            this.button62.UseVisualStyleBackColor = false;
            this.button62.Click += new EventHandler(this.button62_Click);
            // 
            // button61
            // 
            this.button61.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button61.Dock = DockStyle.Fill;
            this.button61.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button61.FlatStyle = FlatStyle.Flat;
            this.button61.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button61.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button61.Location = new System.Drawing.Point(136, 2);
            this.button61.Margin = new Padding(2);
            this.button61.Name = "button61";
            this.button61.Size = new System.Drawing.Size(130, 54);
            this.button61.TabIndex = 23;
            this.button61.UseVisualStyleBackColor = false;
            this.button61.Click += new EventHandler(this.button61_Click);
            // 
            // textBox39
            // 
            this.textBox39.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox39.BorderStyle = BorderStyle.None;
            this.textBox39.Dock = DockStyle.Fill;
            this.textBox39.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox39.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox39.Location = new System.Drawing.Point(2, 60);
            this.textBox39.Margin = new Padding(2);
            this.textBox39.Multiline = true;
            this.textBox39.Name = "textBox39";
            this.textBox39.Size = new System.Drawing.Size(130, 35);
            this.textBox39.TabIndex = 22;
            this.textBox39.TextAlign = HorizontalAlignment.Center;
            // 
            // button57
            // 
            this.button57.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button57.Dock = DockStyle.Fill;
            this.button57.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button57.FlatStyle = FlatStyle.Flat;
            this.button57.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button57.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button57.Location = new System.Drawing.Point(2, 2);
            this.button57.Margin = new Padding(2);
            this.button57.Name = "button57";
            this.button57.Size = new System.Drawing.Size(130, 54);
            this.button57.TabIndex = 21;
            this.button57.UseVisualStyleBackColor = false;
            this.button57.Click += new EventHandler(this.button57_Click);
            // 
            // TabPage6
            // 
            this.TabPage6.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.TabPage6.Controls.Add(this.tableLayoutPanel14);
            this.TabPage6.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.TabPage6.Location = new System.Drawing.Point(4, 4);
            this.TabPage6.Name = "TabPage6";
            this.TabPage6.Size = new System.Drawing.Size(403, 293);
            this.TabPage6.TabIndex = 5;
            this.TabPage6.Text = "5";
            // 
            // tableLayoutPanel14
            // 
            this.tableLayoutPanel14.ColumnCount = 3;
            this.tableLayoutPanel14.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel14.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel14.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.35335F));
            this.tableLayoutPanel14.Controls.Add(this.textBox66, 2, 5);
            this.tableLayoutPanel14.Controls.Add(this.textBox65, 1, 5);
            this.tableLayoutPanel14.Controls.Add(this.textBox64, 0, 5);
            this.tableLayoutPanel14.Controls.Add(this.button84, 2, 4);
            this.tableLayoutPanel14.Controls.Add(this.button83, 1, 4);
            this.tableLayoutPanel14.Controls.Add(this.button82, 0, 4);
            this.tableLayoutPanel14.Controls.Add(this.textBox63, 2, 3);
            this.tableLayoutPanel14.Controls.Add(this.textBox62, 1, 3);
            this.tableLayoutPanel14.Controls.Add(this.textBox61, 0, 3);
            this.tableLayoutPanel14.Controls.Add(this.button81, 2, 2);
            this.tableLayoutPanel14.Controls.Add(this.button80, 1, 2);
            this.tableLayoutPanel14.Controls.Add(this.button79, 0, 2);
            this.tableLayoutPanel14.Controls.Add(this.textBox60, 2, 1);
            this.tableLayoutPanel14.Controls.Add(this.textBox59, 1, 1);
            this.tableLayoutPanel14.Controls.Add(this.button78, 2, 0);
            this.tableLayoutPanel14.Controls.Add(this.button77, 1, 0);
            this.tableLayoutPanel14.Controls.Add(this.textBox40, 0, 1);
            this.tableLayoutPanel14.Controls.Add(this.button58, 0, 0);
            this.tableLayoutPanel14.Dock = DockStyle.Fill;
            this.tableLayoutPanel14.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel14.Name = "tableLayoutPanel14";
            this.tableLayoutPanel14.RowCount = 6;
            this.tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel14.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel14.Size = new System.Drawing.Size(403, 293);
            this.tableLayoutPanel14.TabIndex = 1;
            // 
            // textBox66
            // 
            this.textBox66.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox66.BorderStyle = BorderStyle.None;
            this.textBox66.Dock = DockStyle.Fill;
            this.textBox66.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox66.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox66.Location = new System.Drawing.Point(270, 254);
            this.textBox66.Margin = new Padding(2);
            this.textBox66.Multiline = true;
            this.textBox66.Name = "textBox66";
            this.textBox66.Size = new System.Drawing.Size(131, 37);
            this.textBox66.TabIndex = 38;
            this.textBox66.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox65
            // 
            this.textBox65.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox65.BorderStyle = BorderStyle.None;
            this.textBox65.Dock = DockStyle.Fill;
            this.textBox65.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox65.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox65.Location = new System.Drawing.Point(136, 254);
            this.textBox65.Margin = new Padding(2);
            this.textBox65.Multiline = true;
            this.textBox65.Name = "textBox65";
            this.textBox65.Size = new System.Drawing.Size(130, 37);
            this.textBox65.TabIndex = 37;
            this.textBox65.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox64
            // 
            this.textBox64.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox64.BorderStyle = BorderStyle.None;
            this.textBox64.Dock = DockStyle.Fill;
            this.textBox64.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox64.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox64.Location = new System.Drawing.Point(2, 254);
            this.textBox64.Margin = new Padding(2);
            this.textBox64.Multiline = true;
            this.textBox64.Name = "textBox64";
            this.textBox64.Size = new System.Drawing.Size(130, 37);
            this.textBox64.TabIndex = 36;
            this.textBox64.TextAlign = HorizontalAlignment.Center;
            // 
            // button84
            // 
            this.button84.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button84.Dock = DockStyle.Fill;
            this.button84.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button84.FlatStyle = FlatStyle.Flat;
            this.button84.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button84.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button84.Location = new System.Drawing.Point(270, 196);
            this.button84.Margin = new Padding(2);
            this.button84.Name = "button84";
            this.button84.Size = new System.Drawing.Size(131, 54);
            this.button84.TabIndex = 35;
            this.button84.UseVisualStyleBackColor = false;
            this.button84.Click += new EventHandler(this.button84_Click);
            // 
            // button83
            // 
            this.button83.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button83.Dock = DockStyle.Fill;
            this.button83.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button83.FlatStyle = FlatStyle.Flat;
            this.button83.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button83.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button83.Location = new System.Drawing.Point(136, 196);
            this.button83.Margin = new Padding(2);
            this.button83.Name = "button83";
            this.button83.Size = new System.Drawing.Size(130, 54);
            this.button83.TabIndex = 34;
            this.button83.UseVisualStyleBackColor = false;
            this.button83.Click += new EventHandler(this.button83_Click);
            // 
            // button82
            // 
            this.button82.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button82.Dock = DockStyle.Fill;
            this.button82.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button82.FlatStyle = FlatStyle.Flat;
            this.button82.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button82.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button82.Location = new System.Drawing.Point(2, 196);
            this.button82.Margin = new Padding(2);
            this.button82.Name = "button82";
            this.button82.Size = new System.Drawing.Size(130, 54);
            this.button82.TabIndex = 33;
            this.button82.UseVisualStyleBackColor = false;
            this.button82.Click += new EventHandler(this.button82_Click);
            // 
            // textBox63
            // 
            this.textBox63.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox63.BorderStyle = BorderStyle.None;
            this.textBox63.Dock = DockStyle.Fill;
            this.textBox63.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox63.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox63.Location = new System.Drawing.Point(270, 157);
            this.textBox63.Margin = new Padding(2);
            this.textBox63.Multiline = true;
            this.textBox63.Name = "textBox63";
            this.textBox63.Size = new System.Drawing.Size(131, 35);
            this.textBox63.TabIndex = 32;
            this.textBox63.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox62
            // 
            this.textBox62.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox62.BorderStyle = BorderStyle.None;
            this.textBox62.Dock = DockStyle.Fill;
            this.textBox62.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox62.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox62.Location = new System.Drawing.Point(136, 157);
            this.textBox62.Margin = new Padding(2);
            this.textBox62.Multiline = true;
            this.textBox62.Name = "textBox62";
            this.textBox62.Size = new System.Drawing.Size(130, 35);
            this.textBox62.TabIndex = 31;
            this.textBox62.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox61
            // 
            this.textBox61.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox61.BorderStyle = BorderStyle.None;
            this.textBox61.Dock = DockStyle.Fill;
            this.textBox61.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox61.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox61.Location = new System.Drawing.Point(2, 157);
            this.textBox61.Margin = new Padding(2);
            this.textBox61.Multiline = true;
            this.textBox61.Name = "textBox61";
            this.textBox61.Size = new System.Drawing.Size(130, 35);
            this.textBox61.TabIndex = 30;
            this.textBox61.TextAlign = HorizontalAlignment.Center;
            // 
            // button81
            // 
            this.button81.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button81.Dock = DockStyle.Fill;
            this.button81.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button81.FlatStyle = FlatStyle.Flat;
            this.button81.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button81.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button81.Location = new System.Drawing.Point(270, 99);
            this.button81.Margin = new Padding(2);
            this.button81.Name = "button81";
            this.button81.Size = new System.Drawing.Size(131, 54);
            this.button81.TabIndex = 29;
            this.button81.UseVisualStyleBackColor = false;
            this.button81.Click += new EventHandler(this.button81_Click);
            // 
            // button80
            // 
            this.button80.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button80.Dock = DockStyle.Fill;
            this.button80.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button80.FlatStyle = FlatStyle.Flat;
            this.button80.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button80.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button80.Location = new System.Drawing.Point(136, 99);
            this.button80.Margin = new Padding(2);
            this.button80.Name = "button80";
            this.button80.Size = new System.Drawing.Size(130, 54);
            this.button80.TabIndex = 28;
            this.button80.UseVisualStyleBackColor = false;
            this.button80.Click += new EventHandler(this.button80_Click);
            // 
            // button79
            // 
            this.button79.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button79.Dock = DockStyle.Fill;
            this.button79.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button79.FlatStyle = FlatStyle.Flat;
            this.button79.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button79.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button79.Location = new System.Drawing.Point(2, 99);
            this.button79.Margin = new Padding(2);
            this.button79.Name = "button79";
            this.button79.Size = new System.Drawing.Size(130, 54);
            this.button79.TabIndex = 27;
            this.button79.UseVisualStyleBackColor = false;
            this.button79.Click += new EventHandler(this.button79_Click);
            // 
            // textBox60
            // 
            this.textBox60.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox60.BorderStyle = BorderStyle.None;
            this.textBox60.Dock = DockStyle.Fill;
            this.textBox60.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox60.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox60.Location = new System.Drawing.Point(270, 60);
            this.textBox60.Margin = new Padding(2);
            this.textBox60.Multiline = true;
            this.textBox60.Name = "textBox60";
            this.textBox60.Size = new System.Drawing.Size(131, 35);
            this.textBox60.TabIndex = 26;
            this.textBox60.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox59
            // 
            this.textBox59.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox59.BorderStyle = BorderStyle.None;
            this.textBox59.Dock = DockStyle.Fill;
            this.textBox59.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox59.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox59.Location = new System.Drawing.Point(136, 60);
            this.textBox59.Margin = new Padding(2);
            this.textBox59.Multiline = true;
            this.textBox59.Name = "textBox59";
            this.textBox59.Size = new System.Drawing.Size(130, 35);
            this.textBox59.TabIndex = 25;
            this.textBox59.TextAlign = HorizontalAlignment.Center;
            // 
            // button78
            // 
            this.button78.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button78.Dock = DockStyle.Fill;
            this.button78.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button78.FlatStyle = FlatStyle.Flat;
            this.button78.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button78.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button78.Location = new System.Drawing.Point(270, 2);
            this.button78.Margin = new Padding(2);
            this.button78.Name = "button78";
            this.button78.Size = new System.Drawing.Size(131, 54);
            this.button78.TabIndex = 24;
            this.button78.UseVisualStyleBackColor = false;
            this.button78.Click += new EventHandler(this.button78_Click);
            // 
            // button77
            // 
            this.button77.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button77.Dock = DockStyle.Fill;
            this.button77.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button77.FlatStyle = FlatStyle.Flat;
            this.button77.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button77.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button77.Location = new System.Drawing.Point(136, 2);
            this.button77.Margin = new Padding(2);
            this.button77.Name = "button77";
            this.button77.Size = new System.Drawing.Size(130, 54);
            this.button77.TabIndex = 23;
            this.button77.UseVisualStyleBackColor = false;
            this.button77.Click += new EventHandler(this.button77_Click);
            // 
            // textBox40
            // 
            this.textBox40.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox40.BorderStyle = BorderStyle.None;
            this.textBox40.Dock = DockStyle.Fill;
            this.textBox40.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox40.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox40.Location = new System.Drawing.Point(2, 60);
            this.textBox40.Margin = new Padding(2);
            this.textBox40.Multiline = true;
            this.textBox40.Name = "textBox40";
            this.textBox40.Size = new System.Drawing.Size(130, 35);
            this.textBox40.TabIndex = 22;
            this.textBox40.TextAlign = HorizontalAlignment.Center;
            // 
            // button58
            // 
            this.button58.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button58.Dock = DockStyle.Fill;
            this.button58.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button58.FlatStyle = FlatStyle.Flat;
            this.button58.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button58.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button58.Location = new System.Drawing.Point(2, 2);
            this.button58.Margin = new Padding(2);
            this.button58.Name = "button58";
            this.button58.Size = new System.Drawing.Size(130, 54);
            this.button58.TabIndex = 21;
            this.button58.UseVisualStyleBackColor = false;
            this.button58.Click += new EventHandler(this.button58_Click);
            // 
            // TabPage12
            // 
            this.TabPage12.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.TabPage12.Controls.Add(this.tableLayoutPanel9);
            this.TabPage12.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.TabPage12.Location = new System.Drawing.Point(4, 4);
            this.TabPage12.Name = "TabPage12";
            this.TabPage12.Size = new System.Drawing.Size(403, 293);
            this.TabPage12.TabIndex = 7;
            this.TabPage12.Text = "6";
            // 
            // tableLayoutPanel9
            // 
            this.tableLayoutPanel9.ColumnCount = 3;
            this.tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.35335F));
            this.tableLayoutPanel9.Controls.Add(this.TextBox9, 2, 5);
            this.tableLayoutPanel9.Controls.Add(this.Button10, 1, 0);
            this.tableLayoutPanel9.Controls.Add(this.Button9, 0, 0);
            this.tableLayoutPanel9.Controls.Add(this.TextBox8, 1, 5);
            this.tableLayoutPanel9.Controls.Add(this.TextBox2, 1, 1);
            this.tableLayoutPanel9.Controls.Add(this.Button13, 1, 2);
            this.tableLayoutPanel9.Controls.Add(this.TextBox1, 0, 1);
            this.tableLayoutPanel9.Controls.Add(this.Button12, 0, 2);
            this.tableLayoutPanel9.Controls.Add(this.Button17, 2, 4);
            this.tableLayoutPanel9.Controls.Add(this.Button15, 0, 4);
            this.tableLayoutPanel9.Controls.Add(this.TextBox5, 1, 3);
            this.tableLayoutPanel9.Controls.Add(this.Button11, 2, 0);
            this.tableLayoutPanel9.Controls.Add(this.Button14, 2, 2);
            this.tableLayoutPanel9.Controls.Add(this.Button16, 1, 4);
            this.tableLayoutPanel9.Controls.Add(this.TextBox4, 0, 3);
            this.tableLayoutPanel9.Controls.Add(this.TextBox3, 2, 1);
            this.tableLayoutPanel9.Controls.Add(this.TextBox6, 2, 3);
            this.tableLayoutPanel9.Controls.Add(this.TextBox7, 0, 5);
            this.tableLayoutPanel9.Dock = DockStyle.Fill;
            this.tableLayoutPanel9.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel9.Name = "tableLayoutPanel9";
            this.tableLayoutPanel9.RowCount = 6;
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel9.Size = new System.Drawing.Size(403, 293);
            this.tableLayoutPanel9.TabIndex = 1;
            // 
            // TextBox9
            // 
            this.TextBox9.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox9.BorderStyle = BorderStyle.None;
            this.TextBox9.Dock = DockStyle.Fill;
            this.TextBox9.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox9.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox9.Location = new System.Drawing.Point(270, 254);
            this.TextBox9.Margin = new Padding(2);
            this.TextBox9.Multiline = true;
            this.TextBox9.Name = "TextBox9";
            this.TextBox9.Size = new System.Drawing.Size(131, 37);
            this.TextBox9.TabIndex = 38;
            this.TextBox9.TextAlign = HorizontalAlignment.Center;
            // 
            // Button10
            // 
            this.Button10.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button10.Dock = DockStyle.Fill;
            this.Button10.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button10.FlatStyle = FlatStyle.Flat;
            this.Button10.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button10.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button10.Location = new System.Drawing.Point(136, 2);
            this.Button10.Margin = new Padding(2);
            this.Button10.Name = "Button10";
            this.Button10.Size = new System.Drawing.Size(130, 54);
            this.Button10.TabIndex = 23;
            this.Button10.UseVisualStyleBackColor = false;
            this.Button10.Click += new EventHandler(this.Button10_Click);
            // 
            // Button9
            // 
            this.Button9.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button9.Dock = DockStyle.Fill;
            this.Button9.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button9.FlatStyle = FlatStyle.Flat;
            this.Button9.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button9.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button9.Location = new System.Drawing.Point(2, 2);
            this.Button9.Margin = new Padding(2);
            this.Button9.Name = "Button9";
            this.Button9.Size = new System.Drawing.Size(130, 54);
            this.Button9.TabIndex = 21;
            this.Button9.UseVisualStyleBackColor = false;
            this.Button9.Click += new EventHandler(this.Button9_Click);
            // 
            // TextBox8
            // 
            this.TextBox8.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox8.BorderStyle = BorderStyle.None;
            this.TextBox8.Dock = DockStyle.Fill;
            this.TextBox8.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox8.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox8.Location = new System.Drawing.Point(136, 254);
            this.TextBox8.Margin = new Padding(2);
            this.TextBox8.Multiline = true;
            this.TextBox8.Name = "TextBox8";
            this.TextBox8.Size = new System.Drawing.Size(130, 37);
            this.TextBox8.TabIndex = 37;
            this.TextBox8.TextAlign = HorizontalAlignment.Center;
            // 
            // TextBox2
            // 
            this.TextBox2.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox2.BorderStyle = BorderStyle.None;
            this.TextBox2.Dock = DockStyle.Fill;
            this.TextBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox2.Location = new System.Drawing.Point(136, 60);
            this.TextBox2.Margin = new Padding(2);
            this.TextBox2.Multiline = true;
            this.TextBox2.Name = "TextBox2";
            this.TextBox2.Size = new System.Drawing.Size(130, 35);
            this.TextBox2.TabIndex = 25;
            this.TextBox2.TextAlign = HorizontalAlignment.Center;
            // 
            // Button13
            // 
            this.Button13.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button13.Dock = DockStyle.Fill;
            this.Button13.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button13.FlatStyle = FlatStyle.Flat;
            this.Button13.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button13.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button13.Location = new System.Drawing.Point(136, 99);
            this.Button13.Margin = new Padding(2);
            this.Button13.Name = "Button13";
            this.Button13.Size = new System.Drawing.Size(130, 54);
            this.Button13.TabIndex = 28;
            this.Button13.UseVisualStyleBackColor = false;
            this.Button13.Click += new EventHandler(this.Button13_Click);
            // 
            // TextBox1
            // 
            this.TextBox1.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox1.BorderStyle = BorderStyle.None;
            this.TextBox1.Dock = DockStyle.Fill;
            this.TextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox1.Location = new System.Drawing.Point(2, 60);
            this.TextBox1.Margin = new Padding(2);
            this.TextBox1.Multiline = true;
            this.TextBox1.Name = "TextBox1";
            this.TextBox1.Size = new System.Drawing.Size(130, 35);
            this.TextBox1.TabIndex = 22;
            this.TextBox1.TextAlign = HorizontalAlignment.Center;
            // 
            // Button12
            // 
            this.Button12.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button12.Dock = DockStyle.Fill;
            this.Button12.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button12.FlatStyle = FlatStyle.Flat;
            this.Button12.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button12.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button12.Location = new System.Drawing.Point(2, 99);
            this.Button12.Margin = new Padding(2);
            this.Button12.Name = "Button12";
            this.Button12.Size = new System.Drawing.Size(130, 54);
            this.Button12.TabIndex = 27;
            this.Button12.UseVisualStyleBackColor = false;
            this.Button12.Click += new EventHandler(this.Button12_Click);
            // 
            // Button17
            // 
            this.Button17.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button17.Dock = DockStyle.Fill;
            this.Button17.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button17.FlatStyle = FlatStyle.Flat;
            this.Button17.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button17.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button17.Location = new System.Drawing.Point(270, 196);
            this.Button17.Margin = new Padding(2);
            this.Button17.Name = "Button17";
            this.Button17.Size = new System.Drawing.Size(131, 54);
            this.Button17.TabIndex = 35;
            this.Button17.UseVisualStyleBackColor = false;
            this.Button17.Click += new EventHandler(this.Button17_Click);
            // 
            // Button15
            // 
            this.Button15.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button15.Dock = DockStyle.Fill;
            this.Button15.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button15.FlatStyle = FlatStyle.Flat;
            this.Button15.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button15.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button15.Location = new System.Drawing.Point(2, 196);
            this.Button15.Margin = new Padding(2);
            this.Button15.Name = "Button15";
            this.Button15.Size = new System.Drawing.Size(130, 54);
            this.Button15.TabIndex = 33;
            this.Button15.UseVisualStyleBackColor = false;
            this.Button15.Click += new EventHandler(this.Button15_Click);
            // 
            // TextBox5
            // 
            this.TextBox5.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox5.BorderStyle = BorderStyle.None;
            this.TextBox5.Dock = DockStyle.Fill;
            this.TextBox5.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox5.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox5.Location = new System.Drawing.Point(136, 157);
            this.TextBox5.Margin = new Padding(2);
            this.TextBox5.Multiline = true;
            this.TextBox5.Name = "TextBox5";
            this.TextBox5.Size = new System.Drawing.Size(130, 35);
            this.TextBox5.TabIndex = 31;
            this.TextBox5.TextAlign = HorizontalAlignment.Center;
            // 
            // Button11
            // 
            this.Button11.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button11.Dock = DockStyle.Fill;
            this.Button11.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button11.FlatStyle = FlatStyle.Flat;
            this.Button11.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button11.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button11.Location = new System.Drawing.Point(270, 2);
            this.Button11.Margin = new Padding(2);
            this.Button11.Name = "Button11";
            this.Button11.Size = new System.Drawing.Size(131, 54);
            this.Button11.TabIndex = 24;
            this.Button11.UseVisualStyleBackColor = false;
            this.Button11.Click += new EventHandler(this.Button11_Click);
            // 
            // Button14
            // 
            this.Button14.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button14.Dock = DockStyle.Fill;
            this.Button14.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button14.FlatStyle = FlatStyle.Flat;
            this.Button14.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button14.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button14.Location = new System.Drawing.Point(270, 99);
            this.Button14.Margin = new Padding(2);
            this.Button14.Name = "Button14";
            this.Button14.Size = new System.Drawing.Size(131, 54);
            this.Button14.TabIndex = 29;
            this.Button14.UseVisualStyleBackColor = false;
            this.Button14.Click += new EventHandler(this.Button14_Click);
            // 
            // Button16
            // 
            this.Button16.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button16.Dock = DockStyle.Fill;
            this.Button16.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button16.FlatStyle = FlatStyle.Flat;
            this.Button16.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.Button16.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.Button16.Location = new System.Drawing.Point(136, 196);
            this.Button16.Margin = new Padding(2);
            this.Button16.Name = "Button16";
            this.Button16.Size = new System.Drawing.Size(130, 54);
            this.Button16.TabIndex = 34;
            this.Button16.UseVisualStyleBackColor = false;
            this.Button16.Click += new EventHandler(this.Button16_Click);
            // 
            // TextBox4
            // 
            this.TextBox4.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox4.BorderStyle = BorderStyle.None;
            this.TextBox4.Dock = DockStyle.Fill;
            this.TextBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox4.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox4.Location = new System.Drawing.Point(2, 157);
            this.TextBox4.Margin = new Padding(2);
            this.TextBox4.Multiline = true;
            this.TextBox4.Name = "TextBox4";
            this.TextBox4.Size = new System.Drawing.Size(130, 35);
            this.TextBox4.TabIndex = 30;
            this.TextBox4.TextAlign = HorizontalAlignment.Center;
            // 
            // TextBox3
            // 
            this.TextBox3.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox3.BorderStyle = BorderStyle.None;
            this.TextBox3.Dock = DockStyle.Fill;
            this.TextBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox3.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox3.Location = new System.Drawing.Point(270, 60);
            this.TextBox3.Margin = new Padding(2);
            this.TextBox3.Multiline = true;
            this.TextBox3.Name = "TextBox3";
            this.TextBox3.Size = new System.Drawing.Size(131, 35);
            this.TextBox3.TabIndex = 26;
            this.TextBox3.TextAlign = HorizontalAlignment.Center;
            // 
            // TextBox6
            // 
            this.TextBox6.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox6.BorderStyle = BorderStyle.None;
            this.TextBox6.Dock = DockStyle.Fill;
            this.TextBox6.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox6.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox6.Location = new System.Drawing.Point(270, 157);
            this.TextBox6.Margin = new Padding(2);
            this.TextBox6.Multiline = true;
            this.TextBox6.Name = "TextBox6";
            this.TextBox6.Size = new System.Drawing.Size(131, 35);
            this.TextBox6.TabIndex = 32;
            this.TextBox6.TextAlign = HorizontalAlignment.Center;
            // 
            // TextBox7
            // 
            this.TextBox7.BackColor = System.Drawing.SystemColors.ControlText;
            this.TextBox7.BorderStyle = BorderStyle.None;
            this.TextBox7.Dock = DockStyle.Fill;
            this.TextBox7.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TextBox7.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.TextBox7.Location = new System.Drawing.Point(2, 254);
            this.TextBox7.Margin = new Padding(2);
            this.TextBox7.Multiline = true;
            this.TextBox7.Name = "TextBox7";
            this.TextBox7.Size = new System.Drawing.Size(130, 37);
            this.TextBox7.TabIndex = 36;
            this.TextBox7.TextAlign = HorizontalAlignment.Center;
            // 
            // Button3
            // 
            this.Button3.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.Button3.Dock = DockStyle.Fill;
            this.Button3.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.Button3.FlatStyle = FlatStyle.Flat;
            this.Button3.Image = ((System.Drawing.Image)(resources.GetObject("Button3.Image")));
            this.Button3.Location = new System.Drawing.Point(409, 2);
            this.Button3.Margin = new Padding(2);
            this.Button3.Name = "Button3";
            this.tableLayoutPanel22.SetRowSpan(this.Button3, 3);
            this.Button3.Size = new System.Drawing.Size(98, 66);
            this.Button3.TabIndex = 140;
            this.Button3.UseVisualStyleBackColor = false;
            this.Button3.Click += new EventHandler(this.Button3_Click);
            // 
            // TextBox30
            // 
            this.TextBox30.BackColor = System.Drawing.Color.FromArgb(35, 35, 35);
            this.TextBox30.BorderStyle = BorderStyle.None;
            this.TextBox30.Dock = DockStyle.Fill;
            this.TextBox30.ForeColor = System.Drawing.Color.White;
            this.TextBox30.Location = new System.Drawing.Point(3, 46);
            this.TextBox30.Margin = new Padding(3, 0, 3, 0);
            this.TextBox30.Name = "TextBox30";
            this.TextBox30.Size = new System.Drawing.Size(401, 22);
            this.TextBox30.TabIndex = 141;
            // 
            // TextBox11
            // 
            this.TextBox11.Location = new System.Drawing.Point(12, 540);
            this.TextBox11.Name = "TextBox11";
            this.TextBox11.Size = new System.Drawing.Size(60, 20);
            this.TextBox11.TabIndex = 142;
            this.TextBox11.Visible = false;
            // 
            // TextBox10
            // 
            this.TextBox10.Location = new System.Drawing.Point(78, 540);
            this.TextBox10.Name = "TextBox10";
            this.TextBox10.Size = new System.Drawing.Size(60, 20);
            this.TextBox10.TabIndex = 143;
            this.TextBox10.Visible = false;
            // 
            // TabPage3
            // 
            this.TabPage3.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.TabPage3.Controls.Add(this.tableLayoutPanel15);
            this.TabPage3.ImageIndex = 3;
            this.TabPage3.Location = new System.Drawing.Point(4, 4);
            this.TabPage3.Name = "TabPage3";
            this.TabPage3.Padding = new Padding(3);
            this.TabPage3.Size = new System.Drawing.Size(493, 403);
            this.TabPage3.TabIndex = 2;
            this.TabPage3.Text = "CAD";
            // 
            // tableLayoutPanel15
            // 
            this.tableLayoutPanel15.ColumnCount = 5;
            this.tableLayoutPanel15.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel15.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel15.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel15.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel15.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel15.Controls.Add(this.Button34, 0, 0);
            this.tableLayoutPanel15.Controls.Add(this.Button35, 1, 0);
            this.tableLayoutPanel15.Controls.Add(this.Button36, 2, 0);
            this.tableLayoutPanel15.Controls.Add(this.Button30, 1, 5);
            this.tableLayoutPanel15.Controls.Add(this.Button37, 3, 0);
            this.tableLayoutPanel15.Controls.Add(this.Button29, 0, 5);
            this.tableLayoutPanel15.Controls.Add(this.Button47, 2, 1);
            this.tableLayoutPanel15.Controls.Add(this.Button46, 3, 1);
            this.tableLayoutPanel15.Controls.Add(this.Button31, 2, 5);
            this.tableLayoutPanel15.Controls.Add(this.Button23, 2, 6);
            this.tableLayoutPanel15.Controls.Add(this.Button39, 4, 1);
            this.tableLayoutPanel15.Controls.Add(this.panel11, 2, 2);
            this.tableLayoutPanel15.Controls.Add(this.label21, 0, 3);
            this.tableLayoutPanel15.Controls.Add(this.label23, 0, 2);
            this.tableLayoutPanel15.Controls.Add(this.tableLayoutPanel16, 4, 2);
            this.tableLayoutPanel15.Controls.Add(this.Button28, 1, 4);
            this.tableLayoutPanel15.Controls.Add(this.Button24, 2, 4);
            this.tableLayoutPanel15.Controls.Add(this.button7, 0, 4);
            this.tableLayoutPanel15.Controls.Add(this.Button22, 4, 4);
            this.tableLayoutPanel15.Controls.Add(this.Button32, 1, 6);
            this.tableLayoutPanel15.Controls.Add(this.label22, 1, 3);
            this.tableLayoutPanel15.Controls.Add(this.button5, 0, 6);
            this.tableLayoutPanel15.Controls.Add(this.Button26, 4, 6);
            this.tableLayoutPanel15.Controls.Add(this.button19, 4, 5);
        }
    }
}
