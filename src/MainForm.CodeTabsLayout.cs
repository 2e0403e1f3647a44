/*
 * Fills a tab control with pages of buttons and text boxes in three-column grids, wiring their
 * handlers.
 */
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Text.Json;
using System.Windows.Forms;
using WindowsInput;

namespace TelteVio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Grid rows alternate 20% and 13.33% heights, so button rows stand taller than text-box
        /// rows.
        /// </summary>
        private void InitializeComponentPart2()
        {
            this.TabControl2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.TabControl2.Controls.Add(this.TabPage5);
            this.TabControl2.Controls.Add(this.TabPage7);
            this.TabControl2.Controls.Add(this.TabPage11);
            this.TabControl2.Controls.Add(this.TabPage9);
            this.TabControl2.Controls.Add(this.TabPage6);
            this.TabControl2.Controls.Add(this.TabPage12);
            this.TabControl2.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F);
            this.TabControl2.ItemSize = new System.Drawing.Size(93, 40);
            this.TabControl2.Location = new System.Drawing.Point(5, 48);
            this.TabControl2.Multiline = true;
            this.TabControl2.Name = "TabControl2";
            this.TabControl2.SelectedIndex = 0;
            this.TabControl2.Size = new System.Drawing.Size(491, 301);
            this.TabControl2.SizeMode = TabSizeMode.FillToRight;
            this.TabControl2.TabIndex = 3;
            // 
            // TabPage5
            // 
            this.TabPage5.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.TabPage5.Controls.Add(this.tableLayoutPanel10);
            this.TabPage5.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.TabPage5.Location = new System.Drawing.Point(4, 4);
            this.TabPage5.Name = "TabPage5";
            this.TabPage5.Padding = new Padding(3);
            this.TabPage5.Size = new System.Drawing.Size(403, 293);
            this.TabPage5.TabIndex = 0;
            this.TabPage5.Text = "1";
            // 
            // tableLayoutPanel10
            // 
            this.tableLayoutPanel10.ColumnCount = 3;
            this.tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.35335F));
            this.tableLayoutPanel10.Controls.Add(this.textBox38, 2, 5);
            this.tableLayoutPanel10.Controls.Add(this.textBox37, 1, 5);
            this.tableLayoutPanel10.Controls.Add(this.textBox36, 0, 5);
            this.tableLayoutPanel10.Controls.Add(this.textBox35, 2, 3);
            this.tableLayoutPanel10.Controls.Add(this.textBox34, 1, 3);
            this.tableLayoutPanel10.Controls.Add(this.textBox33, 0, 3);
            this.tableLayoutPanel10.Controls.Add(this.textBox31, 2, 1);
            this.tableLayoutPanel10.Controls.Add(this.textBox29, 1, 1);
            this.tableLayoutPanel10.Controls.Add(this.button50, 2, 0);
            this.tableLayoutPanel10.Controls.Add(this.button49, 1, 0);
            this.tableLayoutPanel10.Controls.Add(this.button43, 0, 0);
            this.tableLayoutPanel10.Controls.Add(this.textBox28, 0, 1);
            this.tableLayoutPanel10.Controls.Add(this.button51, 0, 2);
            this.tableLayoutPanel10.Controls.Add(this.button52, 1, 2);
            this.tableLayoutPanel10.Controls.Add(this.button53, 2, 2);
            this.tableLayoutPanel10.Controls.Add(this.button54, 0, 4);
            this.tableLayoutPanel10.Controls.Add(this.button55, 1, 4);
            this.tableLayoutPanel10.Controls.Add(this.button56, 2, 4);
            this.tableLayoutPanel10.Dock = DockStyle.Fill;
            this.tableLayoutPanel10.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel10.Name = "tableLayoutPanel10";
            this.tableLayoutPanel10.RowCount = 6;
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel10.Size = new System.Drawing.Size(397, 287);
            this.tableLayoutPanel10.TabIndex = 0;
            this.textBox38.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox38.BorderStyle = BorderStyle.None;
            this.textBox38.Dock = DockStyle.Fill;
            this.textBox38.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox38.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox38.Location = new System.Drawing.Point(266, 249);
            this.textBox38.Margin = new Padding(2);
            this.textBox38.Multiline = true;
            this.textBox38.Name = "textBox38";
            this.textBox38.Size = new System.Drawing.Size(129, 36);
            this.textBox38.TabIndex = 20;
            this.textBox38.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox37
            // 
            this.textBox37.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox37.BorderStyle = BorderStyle.None;
            this.textBox37.Dock = DockStyle.Fill;
            this.textBox37.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox37.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox37.Location = new System.Drawing.Point(134, 249);
            this.textBox37.Margin = new Padding(2);
            this.textBox37.Multiline = true;
            this.textBox37.Name = "textBox37";
            this.textBox37.Size = new System.Drawing.Size(128, 36);
            this.textBox37.TabIndex = 19;
            this.textBox37.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox36
            // 
            this.textBox36.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox36.BorderStyle = BorderStyle.None;
            this.textBox36.Dock = DockStyle.Fill;
            this.textBox36.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox36.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox36.Location = new System.Drawing.Point(2, 249);
            this.textBox36.Margin = new Padding(2);
            this.textBox36.Multiline = true;
            this.textBox36.Name = "textBox36";
            this.textBox36.Size = new System.Drawing.Size(128, 36);
            this.textBox36.TabIndex = 18;
            this.textBox36.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox35
            // 
            this.textBox35.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox35.BorderStyle = BorderStyle.None;
            this.textBox35.Dock = DockStyle.Fill;
            this.textBox35.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox35.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox35.Location = new System.Drawing.Point(266, 154);
            this.textBox35.Margin = new Padding(2);
            this.textBox35.Multiline = true;
            this.textBox35.Name = "textBox35";
            this.textBox35.Size = new System.Drawing.Size(129, 34);
            this.textBox35.TabIndex = 17;
            this.textBox35.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox34
            // 
            this.textBox34.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox34.BorderStyle = BorderStyle.None;
            this.textBox34.Dock = DockStyle.Fill;
            this.textBox34.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox34.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox34.Location = new System.Drawing.Point(134, 154);
            this.textBox34.Margin = new Padding(2);
            this.textBox34.Multiline = true;
            this.textBox34.Name = "textBox34";
            this.textBox34.Size = new System.Drawing.Size(128, 34);
            this.textBox34.TabIndex = 16;
            this.textBox34.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox33
            // 
            this.textBox33.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox33.BorderStyle = BorderStyle.None;
            this.textBox33.Dock = DockStyle.Fill;
            this.textBox33.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox33.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox33.Location = new System.Drawing.Point(2, 154);
            this.textBox33.Margin = new Padding(2);
            this.textBox33.Multiline = true;
            this.textBox33.Name = "textBox33";
            this.textBox33.Size = new System.Drawing.Size(128, 34);
            this.textBox33.TabIndex = 15;
            this.textBox33.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox31
            // 
            this.textBox31.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox31.BorderStyle = BorderStyle.None;
            this.textBox31.Dock = DockStyle.Fill;
            this.textBox31.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox31.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox31.Location = new System.Drawing.Point(266, 59);
            this.textBox31.Margin = new Padding(2);
            this.textBox31.Multiline = true;
            this.textBox31.Name = "textBox31";
            this.textBox31.Size = new System.Drawing.Size(129, 34);
            this.textBox31.TabIndex = 14;
            this.textBox31.TextAlign = HorizontalAlignment.Center;
            this.textBox31.TextChanged += new EventHandler(this.textBox31_TextChanged);
            // 
            // textBox29
            // 
            this.textBox29.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox29.BorderStyle = BorderStyle.None;
            this.textBox29.Dock = DockStyle.Fill;
            this.textBox29.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox29.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox29.Location = new System.Drawing.Point(134, 59);
            this.textBox29.Margin = new Padding(2);
            this.textBox29.Multiline = true;
            this.textBox29.Name = "textBox29";
            this.textBox29.Size = new System.Drawing.Size(128, 34);
            this.textBox29.TabIndex = 13;
            this.textBox29.TextAlign = HorizontalAlignment.Center;
            this.textBox29.TextChanged += new EventHandler(this.textBox29_TextChanged);
            // 
            // button50
            // 
            this.button50.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button50.Dock = DockStyle.Fill;
            this.button50.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button50.FlatStyle = FlatStyle.Flat;
            this.button50.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button50.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button50.Location = new System.Drawing.Point(266, 2);
            this.button50.Margin = new Padding(2);
            this.button50.Name = "button50";
            this.button50.Size = new System.Drawing.Size(129, 53);
            this.button50.TabIndex = 6;
            this.button50.UseVisualStyleBackColor = false;
            this.button50.Click += new EventHandler(this.button50_Click_1);
            // 
            // button49
            // 
            this.button49.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button49.Dock = DockStyle.Fill;
            this.button49.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button49.FlatStyle = FlatStyle.Flat;
            this.button49.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button49.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button49.Location = new System.Drawing.Point(134, 2);
            this.button49.Margin = new Padding(2);
            this.button49.Name = "button49";
            this.button49.Size = new System.Drawing.Size(128, 53);
            this.button49.TabIndex = 5;
            this.button49.UseVisualStyleBackColor = false;
            this.button49.Click += new EventHandler(this.button49_Click);
            // 
            // button43
            // 
            this.button43.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button43.Dock = DockStyle.Fill;
            this.button43.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button43.FlatStyle = FlatStyle.Flat;
            this.button43.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button43.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button43.Location = new System.Drawing.Point(2, 2);
            this.button43.Margin = new Padding(2);
            this.button43.Name = "button43";
            this.button43.Size = new System.Drawing.Size(128, 53);
            this.button43.TabIndex = 3;
            this.button43.UseVisualStyleBackColor = false;
            this.button43.Click += new EventHandler(this.button43_Click);
            // 
            // textBox28
            // 
            this.textBox28.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox28.BorderStyle = BorderStyle.None;
            this.textBox28.Dock = DockStyle.Fill;
            this.textBox28.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox28.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox28.Location = new System.Drawing.Point(2, 59);
            this.textBox28.Margin = new Padding(2);
            this.textBox28.Multiline = true;
            this.textBox28.Name = "textBox28";
            this.textBox28.Size = new System.Drawing.Size(128, 34);
            this.textBox28.TabIndex = 4;
            this.textBox28.TextAlign = HorizontalAlignment.Center;
            this.textBox28.TextChanged += new EventHandler(this.textBox28_TextChanged);
            // 
            // button51
            // 
            this.button51.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button51.Dock = DockStyle.Fill;
            this.button51.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button51.FlatStyle = FlatStyle.Flat;
            this.button51.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button51.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button51.Location = new System.Drawing.Point(2, 97);
            this.button51.Margin = new Padding(2);
            this.button51.Name = "button51";
            this.button51.Size = new System.Drawing.Size(128, 53);
            this.button51.TabIndex = 7;
            this.button51.UseVisualStyleBackColor = false;
            this.button51.Click += new EventHandler(this.button51_Click);
            // 
            // button52
            // 
            this.button52.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button52.Dock = DockStyle.Fill;
            this.button52.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button52.FlatStyle = FlatStyle.Flat;
            this.button52.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button52.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button52.Location = new System.Drawing.Point(134, 97);
            this.button52.Margin = new Padding(2);
            this.button52.Name = "button52";
            this.button52.Size = new System.Drawing.Size(128, 53);
            this.button52.TabIndex = 8;
            this.button52.UseVisualStyleBackColor = false;
            this.button52.Click += new EventHandler(this.button52_Click);
            // 
            // button53
            // 
            this.button53.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button53.Dock = DockStyle.Fill;
            this.button53.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button53.FlatStyle = FlatStyle.Flat;
            this.button53.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button53.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button53.Location = new System.Drawing.Point(266, 97);
            this.button53.Margin = new Padding(2);
            this.button53.Name = "button53";
            this.button53.Size = new System.Drawing.Size(129, 53);
            this.button53.TabIndex = 9;
            this.button53.UseVisualStyleBackColor = false;
            this.button53.Click += new EventHandler(this.button53_Click);
            // 
            // button54
            // 
            this.button54.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button54.Dock = DockStyle.Fill;
            this.button54.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button54.FlatStyle = FlatStyle.Flat;
            this.button54.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button54.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button54.Location = new System.Drawing.Point(2, 192);
            this.button54.Margin = new Padding(2);
            this.button54.Name = "button54";
            this.button54.Size = new System.Drawing.Size(128, 53);
            this.button54.TabIndex = 10;
            this.button54.UseVisualStyleBackColor = false;
            this.button54.Click += new EventHandler(this.button54_Click);
            // 
            // button55
            // 
            this.button55.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button55.Dock = DockStyle.Fill;
            this.button55.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button55.FlatStyle = FlatStyle.Flat;
            this.button55.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button55.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button55.Location = new System.Drawing.Point(134, 192);
            this.button55.Margin = new Padding(2);
            this.button55.Name = "button55";
            this.button55.Size = new System.Drawing.Size(128, 53);
            this.button55.TabIndex = 11;
            this.button55.UseVisualStyleBackColor = false;
            this.button55.Click += new EventHandler(this.button55_Click);
            // 
            // button56
            // 
            this.button56.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button56.Dock = DockStyle.Fill;
            this.button56.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button56.FlatStyle = FlatStyle.Flat;
            this.button56.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button56.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button56.Location = new System.Drawing.Point(266, 192);
            this.button56.Margin = new Padding(2);
            this.button56.Name = "button56";
            this.button56.Size = new System.Drawing.Size(129, 53);
            this.button56.TabIndex = 12;
            this.button56.UseVisualStyleBackColor = false;
            this.button56.Click += new EventHandler(this.button56_Click);
            // 
            // TabPage7
            // 
            this.TabPage7.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.TabPage7.Controls.Add(this.tableLayoutPanel11);
            this.TabPage7.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.TabPage7.Location = new System.Drawing.Point(4, 4);
            this.TabPage7.Name = "TabPage7";
            this.TabPage7.Size = new System.Drawing.Size(403, 293);
            this.TabPage7.TabIndex = 2;
            this.TabPage7.Text = "2";
            // 
            // tableLayoutPanel11
            // 
            this.tableLayoutPanel11.ColumnCount = 3;
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel11.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.35335F));
            this.tableLayoutPanel11.Controls.Add(this.textBox58, 2, 5);
            this.tableLayoutPanel11.Controls.Add(this.textBox57, 1, 5);
            this.tableLayoutPanel11.Controls.Add(this.textBox56, 0, 5);
            this.tableLayoutPanel11.Controls.Add(this.button76, 2, 4);
            this.tableLayoutPanel11.Controls.Add(this.button75, 1, 4);
            this.tableLayoutPanel11.Controls.Add(this.button74, 0, 4);
            this.tableLayoutPanel11.Controls.Add(this.textBox55, 2, 3);
            this.tableLayoutPanel11.Controls.Add(this.textBox54, 1, 3);
            this.tableLayoutPanel11.Controls.Add(this.textBox53, 0, 3);
            this.tableLayoutPanel11.Controls.Add(this.button73, 2, 2);
            this.tableLayoutPanel11.Controls.Add(this.button72, 1, 2);
            this.tableLayoutPanel11.Controls.Add(this.button71, 0, 2);
            this.tableLayoutPanel11.Controls.Add(this.textBox52, 2, 1);
            this.tableLayoutPanel11.Controls.Add(this.textBox51, 1, 1);
            this.tableLayoutPanel11.Controls.Add(this.button70, 2, 0);
            this.tableLayoutPanel11.Controls.Add(this.button69, 1, 0);
            this.tableLayoutPanel11.Controls.Add(this.textBox41, 0, 1);
            this.tableLayoutPanel11.Controls.Add(this.button59, 0, 0);
            this.tableLayoutPanel11.Dock = DockStyle.Fill;
            this.tableLayoutPanel11.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel11.Name = "tableLayoutPanel11";
            this.tableLayoutPanel11.RowCount = 6;
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel11.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel11.Size = new System.Drawing.Size(403, 293);
            this.tableLayoutPanel11.TabIndex = 1;
            this.textBox58.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox58.BorderStyle = BorderStyle.None;
            this.textBox58.Dock = DockStyle.Fill;
            this.textBox58.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox58.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox58.Location = new System.Drawing.Point(270, 254);
            this.textBox58.Margin = new Padding(2);
            this.textBox58.Multiline = true;
            this.textBox58.Name = "textBox58";
            this.textBox58.Size = new System.Drawing.Size(131, 37);
            this.textBox58.TabIndex = 38;
            this.textBox58.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox57
            // 
            this.textBox57.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox57.BorderStyle = BorderStyle.None;
            this.textBox57.Dock = DockStyle.Fill;
            this.textBox57.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox57.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox57.Location = new System.Drawing.Point(136, 254);
            this.textBox57.Margin = new Padding(2);
            this.textBox57.Multiline = true;
            this.textBox57.Name = "textBox57";
            this.textBox57.Size = new System.Drawing.Size(130, 37);
            this.textBox57.TabIndex = 37;
            this.textBox57.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox56
            // 
            this.textBox56.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox56.BorderStyle = BorderStyle.None;
            this.textBox56.Dock = DockStyle.Fill;
            this.textBox56.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox56.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox56.Location = new System.Drawing.Point(2, 254);
            this.textBox56.Margin = new Padding(2);
            this.textBox56.Multiline = true;
            this.textBox56.Name = "textBox56";
            this.textBox56.Size = new System.Drawing.Size(130, 37);
            this.textBox56.TabIndex = 36;
            this.textBox56.TextAlign = HorizontalAlignment.Center;
            // 
            // button76
            // 
            this.button76.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button76.Dock = DockStyle.Fill;
            this.button76.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button76.FlatStyle = FlatStyle.Flat;
            this.button76.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button76.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button76.Location = new System.Drawing.Point(270, 196);
            this.button76.Margin = new Padding(2);
            this.button76.Name = "button76";
            this.button76.Size = new System.Drawing.Size(131, 54);
            this.button76.TabIndex = 35;
            this.button76.UseVisualStyleBackColor = false;
            this.button76.Click += new EventHandler(this.button76_Click);
            // 
            // button75
            // 
            this.button75.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button75.Dock = DockStyle.Fill;
            this.button75.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button75.FlatStyle = FlatStyle.Flat;
            this.button75.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button75.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button75.Location = new System.Drawing.Point(136, 196);
            this.button75.Margin = new Padding(2);
            this.button75.Name = "button75";
            this.button75.Size = new System.Drawing.Size(130, 54);
            this.button75.TabIndex = 34;
            this.button75.UseVisualStyleBackColor = false;
            this.button75.Click += new EventHandler(this.button75_Click);
            // 
            // button74
            // 
            this.button74.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button74.Dock = DockStyle.Fill;
            this.button74.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button74.FlatStyle = FlatStyle.Flat;
            this.button74.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button74.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button74.Location = new System.Drawing.Point(2, 196);
            this.button74.Margin = new Padding(2);
            this.button74.Name = "button74";
            this.button74.Size = new System.Drawing.Size(130, 54);
            this.button74.TabIndex = 33;
            this.button74.UseVisualStyleBackColor = false;
            this.button74.Click += new EventHandler(this.button74_Click);
            // 
            // textBox55
            // 
            this.textBox55.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox55.BorderStyle = BorderStyle.None;
            this.textBox55.Dock = DockStyle.Fill;
            this.textBox55.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox55.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox55.Location = new System.Drawing.Point(270, 157);
            this.textBox55.Margin = new Padding(2);
            this.textBox55.Multiline = true;
            this.textBox55.Name = "textBox55";
            this.textBox55.Size = new System.Drawing.Size(131, 35);
            this.textBox55.TabIndex = 32;
            this.textBox55.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox54
            // 
            this.textBox54.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox54.BorderStyle = BorderStyle.None;
            this.textBox54.Dock = DockStyle.Fill;
            this.textBox54.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox54.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox54.Location = new System.Drawing.Point(136, 157);
            this.textBox54.Margin = new Padding(2);
            this.textBox54.Multiline = true;
            this.textBox54.Name = "textBox54";
            this.textBox54.Size = new System.Drawing.Size(130, 35);
            this.textBox54.TabIndex = 31;
            this.textBox54.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox53
            // 
            this.textBox53.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox53.BorderStyle = BorderStyle.None;
            this.textBox53.Dock = DockStyle.Fill;
            this.textBox53.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox53.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox53.Location = new System.Drawing.Point(2, 157);
            this.textBox53.Margin = new Padding(2);
            this.textBox53.Multiline = true;
            this.textBox53.Name = "textBox53";
            this.textBox53.Size = new System.Drawing.Size(130, 35);
            this.textBox53.TabIndex = 30;
            this.textBox53.TextAlign = HorizontalAlignment.Center;
            // 
            // button73
            // 
            this.button73.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button73.Dock = DockStyle.Fill;
            this.button73.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button73.FlatStyle = FlatStyle.Flat;
            this.button73.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button73.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button73.Location = new System.Drawing.Point(270, 99);
            this.button73.Margin = new Padding(2);
            this.button73.Name = "button73";
            this.button73.Size = new System.Drawing.Size(131, 54);
            this.button73.TabIndex = 29;
            this.button73.UseVisualStyleBackColor = false;
            this.button73.Click += new EventHandler(this.button73_Click);
            // 
            // button72
            // 
            this.button72.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button72.Dock = DockStyle.Fill;
            this.button72.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button72.FlatStyle = FlatStyle.Flat;
            this.button72.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button72.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button72.Location = new System.Drawing.Point(136, 99);
            this.button72.Margin = new Padding(2);
            this.button72.Name = "button72";
            this.button72.Size = new System.Drawing.Size(130, 54);
            this.button72.TabIndex = 28;
            this.button72.UseVisualStyleBackColor = false;
            this.button72.Click += new EventHandler(this.button72_Click);
            // 
            // button71
            // 
            this.button71.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button71.Dock = DockStyle.Fill;
            this.button71.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button71.FlatStyle = FlatStyle.Flat;
            this.button71.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button71.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button71.Location = new System.Drawing.Point(2, 99);
            this.button71.Margin = new Padding(2);
            this.button71.Name = "button71";
            this.button71.Size = new System.Drawing.Size(130, 54);
            this.button71.TabIndex = 27;
            this.button71.UseVisualStyleBackColor = false;
            this.button71.Click += new EventHandler(this.button71_Click);
            // 
            // textBox52
            // 
            this.textBox52.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox52.BorderStyle = BorderStyle.None;
            this.textBox52.Dock = DockStyle.Fill;
            this.textBox52.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox52.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox52.Location = new System.Drawing.Point(270, 60);
            this.textBox52.Margin = new Padding(2);
            this.textBox52.Multiline = true;
            this.textBox52.Name = "textBox52";
            this.textBox52.Size = new System.Drawing.Size(131, 35);
            this.textBox52.TabIndex = 26;
            this.textBox52.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox51
            // 
            this.textBox51.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox51.BorderStyle = BorderStyle.None;
            this.textBox51.Dock = DockStyle.Fill;
            this.textBox51.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox51.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox51.Location = new System.Drawing.Point(136, 60);
            this.textBox51.Margin = new Padding(2);
            this.textBox51.Multiline = true;
            this.textBox51.Name = "textBox51";
            this.textBox51.Size = new System.Drawing.Size(130, 35);
            this.textBox51.TabIndex = 25;
            this.textBox51.TextAlign = HorizontalAlignment.Center;
            // 
            // button70
            // 
            this.button70.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button70.Dock = DockStyle.Fill;
            this.button70.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button70.FlatStyle = FlatStyle.Flat;
            this.button70.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button70.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button70.Location = new System.Drawing.Point(270, 2);
            this.button70.Margin = new Padding(2);
            this.button70.Name = "button70";
            this.button70.Size = new System.Drawing.Size(131, 54);
            this.button70.TabIndex = 24;
            this.button70.UseVisualStyleBackColor = false;
            this.button70.Click += new EventHandler(this.button70_Click);
            // 
            // button69
            // 
            this.button69.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button69.Dock = DockStyle.Fill;
            this.button69.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button69.FlatStyle = FlatStyle.Flat;
            this.button69.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button69.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button69.Location = new System.Drawing.Point(136, 2);
            this.button69.Margin = new Padding(2);
            this.button69.Name = "button69";
            this.button69.Size = new System.Drawing.Size(130, 54);
            this.button69.TabIndex = 23;
            this.button69.UseVisualStyleBackColor = false;
            this.button69.Click += new EventHandler(this.button69_Click);
            // 
            // textBox41
            // 
            this.textBox41.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox41.BorderStyle = BorderStyle.None;
            this.textBox41.Dock = DockStyle.Fill;
            this.textBox41.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox41.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox41.Location = new System.Drawing.Point(2, 60);
            this.textBox41.Margin = new Padding(2);
            this.textBox41.Multiline = true;
            this.textBox41.Name = "textBox41";
            this.textBox41.Size = new System.Drawing.Size(130, 35);
            this.textBox41.TabIndex = 22;
            this.textBox41.TextAlign = HorizontalAlignment.Center;
            // 
            // button59
            // 
            this.button59.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button59.Dock = DockStyle.Fill;
            this.button59.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button59.FlatStyle = FlatStyle.Flat;
            this.button59.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button59.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button59.Location = new System.Drawing.Point(2, 2);
            this.button59.Margin = new Padding(2);
            this.button59.Name = "button59";
            this.button59.Size = new System.Drawing.Size(130, 54);
            this.button59.TabIndex = 21;
            this.button59.UseVisualStyleBackColor = false;
            this.button59.Click += new EventHandler(this.button59_Click);
            // 
            // TabPage11
            // 
            this.TabPage11.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.TabPage11.Controls.Add(this.tableLayoutPanel12);
            this.TabPage11.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.TabPage11.Location = new System.Drawing.Point(4, 4);
            this.TabPage11.Name = "TabPage11";
            this.TabPage11.Size = new System.Drawing.Size(403, 293);
            this.TabPage11.TabIndex = 6;
            this.TabPage11.Text = "3";
            this.TabPage11.Click += new EventHandler(this.TabPage11_Click);
            // 
            // tableLayoutPanel12
            // 
            this.tableLayoutPanel12.ColumnCount = 3;
            this.tableLayoutPanel12.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel12.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel12.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.35335F));
            this.tableLayoutPanel12.Controls.Add(this.textBox74, 2, 5);
            this.tableLayoutPanel12.Controls.Add(this.textBox73, 1, 5);
            this.tableLayoutPanel12.Controls.Add(this.textBox72, 0, 5);
            this.tableLayoutPanel12.Controls.Add(this.button92, 2, 4);
            this.tableLayoutPanel12.Controls.Add(this.button91, 1, 4);
            this.tableLayoutPanel12.Controls.Add(this.button90, 0, 4);
            this.tableLayoutPanel12.Controls.Add(this.textBox71, 2, 3);
            this.tableLayoutPanel12.Controls.Add(this.textBox70, 1, 3);
            this.tableLayoutPanel12.Controls.Add(this.textBox69, 0, 3);
            this.tableLayoutPanel12.Controls.Add(this.button89, 2, 2);
            this.tableLayoutPanel12.Controls.Add(this.button88, 1, 2);
            this.tableLayoutPanel12.Controls.Add(this.button87, 0, 2);
            this.tableLayoutPanel12.Controls.Add(this.textBox68, 2, 1);
            this.tableLayoutPanel12.Controls.Add(this.textBox67, 1, 1);
            this.tableLayoutPanel12.Controls.Add(this.button86, 2, 0);
            this.tableLayoutPanel12.Controls.Add(this.button85, 1, 0);
            this.tableLayoutPanel12.Controls.Add(this.textBox42, 0, 1);
            this.tableLayoutPanel12.Controls.Add(this.button60, 0, 0);
            this.tableLayoutPanel12.Dock = DockStyle.Fill;
            this.tableLayoutPanel12.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel12.Name = "tableLayoutPanel12";
            this.tableLayoutPanel12.RowCount = 6;
            this.tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Percent, 20.002F));
            this.tableLayoutPanel12.RowStyles.Add(new RowStyle(SizeType.Percent, 13.33133F));
            this.tableLayoutPanel12.Size = new System.Drawing.Size(403, 293);
            this.tableLayoutPanel12.TabIndex = 1;
            // 
            // textBox74
            // 
            this.textBox74.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox74.BorderStyle = BorderStyle.None;
            this.textBox74.Dock = DockStyle.Fill;
            this.textBox74.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox74.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox74.Location = new System.Drawing.Point(270, 254);
            this.textBox74.Margin = new Padding(2);
            this.textBox74.Multiline = true;
            this.textBox74.Name = "textBox74";
            this.textBox74.Size = new System.Drawing.Size(131, 37);
            this.textBox74.TabIndex = 38;
            this.textBox74.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox73
            // 
            this.textBox73.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox73.BorderStyle = BorderStyle.None;
            this.textBox73.Dock = DockStyle.Fill;
            this.textBox73.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox73.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox73.Location = new System.Drawing.Point(136, 254);
            this.textBox73.Margin = new Padding(2);
            this.textBox73.Multiline = true;
            this.textBox73.Name = "textBox73";
            this.textBox73.Size = new System.Drawing.Size(130, 37);
            this.textBox73.TabIndex = 37;
            this.textBox73.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox72
            // 
            this.textBox72.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox72.BorderStyle = BorderStyle.None;
            this.textBox72.Dock = DockStyle.Fill;
            this.textBox72.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox72.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox72.Location = new System.Drawing.Point(2, 254);
            this.textBox72.Margin = new Padding(2);
            this.textBox72.Multiline = true;
            this.textBox72.Name = "textBox72";
            this.textBox72.Size = new System.Drawing.Size(130, 37);
            this.textBox72.TabIndex = 36;
            this.textBox72.TextAlign = HorizontalAlignment.Center;
            // 
            // button92
            // 
            this.button92.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button92.Dock = DockStyle.Fill;
            this.button92.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button92.FlatStyle = FlatStyle.Flat;
            this.button92.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button92.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button92.Location = new System.Drawing.Point(270, 196);
            this.button92.Margin = new Padding(2);
            this.button92.Name = "button92";
            this.button92.Size = new System.Drawing.Size(131, 54);
            this.button92.TabIndex = 35;
            this.button92.UseVisualStyleBackColor = false;
            this.button92.Click += new EventHandler(this.button92_Click);
            // 
            // button91
            // 
            this.button91.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button91.Dock = DockStyle.Fill;
            this.button91.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button91.FlatStyle = FlatStyle.Flat;
            this.button91.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button91.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button91.Location = new System.Drawing.Point(136, 196);
            this.button91.Margin = new Padding(2);
            this.button91.Name = "button91";
            this.button91.Size = new System.Drawing.Size(130, 54);
            this.button91.TabIndex = 34;
            this.button91.UseVisualStyleBackColor = false;
            this.button91.Click += new EventHandler(this.button91_Click);
            // 
            // button90
            // 
            this.button90.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button90.Dock = DockStyle.Fill;
            this.button90.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button90.FlatStyle = FlatStyle.Flat;
            this.button90.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button90.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button90.Location = new System.Drawing.Point(2, 196);
            this.button90.Margin = new Padding(2);
            this.button90.Name = "button90";
            this.button90.Size = new System.Drawing.Size(130, 54);
            this.button90.TabIndex = 33;
            this.button90.UseVisualStyleBackColor = false;
            this.button90.Click += new EventHandler(this.button90_Click);
            // 
            // textBox71
            // 
            this.textBox71.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox71.BorderStyle = BorderStyle.None;
            this.textBox71.Dock = DockStyle.Fill;
            this.textBox71.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox71.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox71.Location = new System.Drawing.Point(270, 157);
            this.textBox71.Margin = new Padding(2);
            this.textBox71.Multiline = true;
            this.textBox71.Name = "textBox71";
            this.textBox71.Size = new System.Drawing.Size(131, 35);
            this.textBox71.TabIndex = 32;
            this.textBox71.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox70
            // 
            this.textBox70.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox70.BorderStyle = BorderStyle.None;
            this.textBox70.Dock = DockStyle.Fill;
            this.textBox70.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox70.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox70.Location = new System.Drawing.Point(136, 157);
            this.textBox70.Margin = new Padding(2);
            this.textBox70.Multiline = true;
            this.textBox70.Name = "textBox70";
            this.textBox70.Size = new System.Drawing.Size(130, 35);
            this.textBox70.TabIndex = 31;
            this.textBox70.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox69
            // 
            this.textBox69.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox69.BorderStyle = BorderStyle.None;
            this.textBox69.Dock = DockStyle.Fill;
            this.textBox69.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox69.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox69.Location = new System.Drawing.Point(2, 157);
            this.textBox69.Margin = new Padding(2);
            this.textBox69.Multiline = true;
            this.textBox69.Name = "textBox69";
            this.textBox69.Size = new System.Drawing.Size(130, 35);
            this.textBox69.TabIndex = 30;
            this.textBox69.TextAlign = HorizontalAlignment.Center;
            // 
            // button89
            // 
            this.button89.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button89.Dock = DockStyle.Fill;
            this.button89.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button89.FlatStyle = FlatStyle.Flat;
            this.button89.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button89.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button89.Location = new System.Drawing.Point(270, 99);
            this.button89.Margin = new Padding(2);
            this.button89.Name = "button89";
            this.button89.Size = new System.Drawing.Size(131, 54);
            this.button89.TabIndex = 29;
            this.button89.UseVisualStyleBackColor = false;
            this.button89.Click += new EventHandler(this.button89_Click);
            // 
            // button88
            // 
            this.button88.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button88.Dock = DockStyle.Fill;
            this.button88.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button88.FlatStyle = FlatStyle.Flat;
            this.button88.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button88.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button88.Location = new System.Drawing.Point(136, 99);
            this.button88.Margin = new Padding(2);
            this.button88.Name = "button88";
            this.button88.Size = new System.Drawing.Size(130, 54);
            this.button88.TabIndex = 28;
            this.button88.UseVisualStyleBackColor = false;
            this.button88.Click += new EventHandler(this.button88_Click);
            // 
            // button87
            // 
            this.button87.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button87.Dock = DockStyle.Fill;
            this.button87.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button87.FlatStyle = FlatStyle.Flat;
            this.button87.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button87.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button87.Location = new System.Drawing.Point(2, 99);
            this.button87.Margin = new Padding(2);
            this.button87.Name = "button87";
            this.button87.Size = new System.Drawing.Size(130, 54);
            this.button87.TabIndex = 27;
            this.button87.UseVisualStyleBackColor = false;
            this.button87.Click += new EventHandler(this.button87_Click);
            // 
            // textBox68
            // 
            this.textBox68.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox68.BorderStyle = BorderStyle.None;
            this.textBox68.Dock = DockStyle.Fill;
            this.textBox68.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox68.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox68.Location = new System.Drawing.Point(270, 60);
            this.textBox68.Margin = new Padding(2);
            this.textBox68.Multiline = true;
            this.textBox68.Name = "textBox68";
            this.textBox68.Size = new System.Drawing.Size(131, 35);
            this.textBox68.TabIndex = 26;
            this.textBox68.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox67
            // 
            this.textBox67.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox67.BorderStyle = BorderStyle.None;
            this.textBox67.Dock = DockStyle.Fill;
            this.textBox67.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox67.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox67.Location = new System.Drawing.Point(136, 60);
            this.textBox67.Margin = new Padding(2);
            this.textBox67.Multiline = true;
            this.textBox67.Name = "textBox67";
            this.textBox67.Size = new System.Drawing.Size(130, 35);
            this.textBox67.TabIndex = 25;
            this.textBox67.TextAlign = HorizontalAlignment.Center;
            // 
            // button86
            // 
            this.button86.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button86.Dock = DockStyle.Fill;
            this.button86.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button86.FlatStyle = FlatStyle.Flat;
            this.button86.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button86.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button86.Location = new System.Drawing.Point(270, 2);
            this.button86.Margin = new Padding(2);
            this.button86.Name = "button86";
            this.button86.Size = new System.Drawing.Size(131, 54);
            this.button86.TabIndex = 24;
            this.button86.UseVisualStyleBackColor = false;
            this.button86.Click += new EventHandler(this.button86_Click);
            // 
            // button85
            // 
            this.button85.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button85.Dock = DockStyle.Fill;
            this.button85.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button85.FlatStyle = FlatStyle.Flat;
            this.button85.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button85.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button85.Location = new System.Drawing.Point(136, 2);
            this.button85.Margin = new Padding(2);
            this.button85.Name = "button85";
            this.button85.Size = new System.Drawing.Size(130, 54);
            this.button85.TabIndex = 23;
            this.button85.UseVisualStyleBackColor = false;
            this.button85.Click += new EventHandler(this.button85_Click);
            // 
            // textBox42
            // 
            this.textBox42.BackColor = System.Drawing.SystemColors.ControlText;
            this.textBox42.BorderStyle = BorderStyle.None;
            this.textBox42.Dock = DockStyle.Fill;
            this.textBox42.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.textBox42.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.textBox42.Location = new System.Drawing.Point(2, 60);
            this.textBox42.Margin = new Padding(2);
            this.textBox42.Multiline = true;
            this.textBox42.Name = "textBox42";
            this.textBox42.Size = new System.Drawing.Size(130, 35);
            this.textBox42.TabIndex = 22;
            this.textBox42.TextAlign = HorizontalAlignment.Center;
            // 
            // button60
            // 
            this.button60.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.button60.Dock = DockStyle.Fill;
            this.button60.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.button60.FlatStyle = FlatStyle.Flat;
            this.button60.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.button60.ForeColor = System.Drawing.Color.PaleTurquoise;
            this.button60.Location = new System.Drawing.Point(2, 2);
            this.button60.Margin = new Padding(2);
            this.button60.Name = "button60";
            this.button60.Size = new System.Drawing.Size(130, 54);
            this.button60.TabIndex = 21;
            this.button60.UseVisualStyleBackColor = false;
            this.button60.Click += new EventHandler(this.button60_Click);
            // 
            // TabPage9
            // 
            this.TabPage9.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.TabPage9.Controls.Add(this.tableLayoutPanel13);
            this.TabPage9.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.TabPage9.Location = new System.Drawing.Point(4, 4);
            this.TabPage9.Name = "TabPage9";
            this.TabPage9.Size = new System.Drawing.Size(403, 293);
            this.TabPage9.TabIndex = 4;
            this.TabPage9.Text = "4";
            // 
            // tableLayoutPanel13
            // 
            this.tableLayoutPanel13.ColumnCount = 3;
            this.tableLayoutPanel13.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel13.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.32333F));
            this.tableLayoutPanel13.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.35335F));
            this.tableLayoutPanel13.Controls.Add(this.textBox50, 2, 5);
            this.tableLayoutPanel13.Controls.Add(this.textBox49, 1, 5);
            this.tableLayoutPanel13.Controls.Add(this.textBox48, 0, 5);
            this.tableLayoutPanel13.Controls.Add(this.button68, 2, 4);
            this.tableLayoutPanel13.Controls.Add(this.button67, 1, 4);
            this.tableLayoutPanel13.Controls.Add(this.button66, 0, 4);
            this.tableLayoutPanel13.Controls.Add(this.textBox47, 2, 3);
            this.tableLayoutPanel13.Controls.Add(this.textBox46, 1, 3);
            this.tableLayoutPanel13.Controls.Add(this.textBox45, 0, 3);
            this.tableLayoutPanel13.Controls.Add(this.button65, 2, 2);
            this.tableLayoutPanel13.Controls.Add(this.button64, 1, 2);
            this.tableLayoutPanel13.Controls.Add(this.button63, 0, 2);
            this.tableLayoutPanel13.Controls.Add(this.textBox44, 2, 1);
            this.tableLayoutPanel13.Controls.Add(this.textBox43, 1, 1);
            this.tableLayoutPanel13.Controls.Add(this.button62, 2, 0);
            this.tableLayoutPanel13.Controls.Add(this.button61, 1, 0);
            this.tableLayoutPanel13.Controls.Add(this.textBox39, 0, 1);
            this.tableLayoutPanel13.Controls.Add(this.button57, 0, 0);
            this.tableLayoutPanel13.Dock = DockStyle.Fill;
            this.tableLayoutPanel13.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel13.Name = "tableLayoutPanel13";
            this.tableLayoutPanel13.RowCount = 6;
        }
    }
}
