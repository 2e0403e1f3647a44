using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TelteVio
{
    /// <summary>
    /// Установка станции тахеометра: координаты станции и высота инструмента (TextBox2), станция
    /// по ГНСС (stationform_flag → DataGridViewupdate), ориентирование на ориентир с контролем
    /// расстояния (orient_dist_flag → orient_ds_dh) и обратная засечка (zasech_angle_flag /
    /// zasech_dist_flag → zasech_angle / zasech_dist). Углы в радианах, как у Survey: Hz — дирекционное
    /// направление по часовой от +Y (x = x0 + d·sin Hz, y = y0 + d·cos Hz), V — зенитное расстояние.
    /// Survey держит один экземпляр, поэтому закрытие окна только прячет его.
    /// </summary>
    public class Station : Form
    {
        private const double RadToSec = 180.0 / Math.PI * 3600.0;

        private MainForm mainForm;

        private TextBox textBoxX;
        private TextBox textBoxY;
        private TextBox textBoxH;
        public TextBox TextBox2;
        private TextBox textBoxMzero;
        private TextBox textBoxBsX;
        private TextBox textBoxBsY;
        private TextBox textBoxBsH;
        private CheckBox gnssCheckBox;
        private DataGridView dataGridView1;
        private DataGridView dataGridView2;
        private DataGridView dataGridView6;
        private Label statusLabel;

        /// <summary>
        /// Поправка ориентирования из засечки: дирекционный угол = Hz + resectionOmega.
        /// </summary>
        private double resectionOmega;

        public Station(MainForm mainForm)
        {
            this.mainForm = mainForm;

            Text = "Станция";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 600);
            Font = new Font("Microsoft Sans Serif", 10F);

            // Станция
            textBoxX = AddField("X", 10, 10);
            textBoxY = AddField("Y", 220, 10);
            textBoxH = AddField("H", 430, 10);
            TextBox2 = AddField("Hi", 10, 45);
            textBoxMzero = AddField("МЗ, ″", 220, 45);
            textBoxMzero.Text = (mainForm.mzero * RadToSec).ToString("F1", CultureInfo.InvariantCulture);
            textBoxMzero.TextChanged += (s, e) =>
            {
                if (TryParse(textBoxMzero.Text, out double sec)) mainForm.mzero = sec / RadToSec;
            };

            // Ориентир
            textBoxBsX = AddField("Ор. X", 10, 80);
            textBoxBsY = AddField("Ор. Y", 220, 80);
            textBoxBsH = AddField("Ор. H", 430, 80);

            AddButton("Установить станцию", 10, 115, 200, SetStationButton_Click);
            AddButton("Контроль ориентира", 220, 115, 200, OrientButton_Click);

            dataGridView6 = AddGrid(10, 155, 620, 80, "X", "Y", "H");

            // Станция по ГНСС
            gnssCheckBox = new CheckBox { Text = "Станция по ГНСС", Location = new Point(10, 245), Size = new Size(200, 26) };
            gnssCheckBox.CheckedChanged += (s, e) => mainForm.stationform_flag = gnssCheckBox.Checked;
            Controls.Add(gnssCheckBox);
            AddButton("Среднее в станцию", 220, 242, 200, GnssAverageButton_Click);
            AddButton("Очистить", 430, 242, 200, (s, e) => dataGridView1.Rows.Clear());
            dataGridView1 = AddGrid(10, 277, 620, 90, "X", "Y", "H");

            // Обратная засечка: измерение добавляет строку, координаты пункта вводятся в нее.
            AddButton("Засечка: угол", 10, 377, 200, async (s, e) =>
            {
                if (!CheckTacheometer()) return;
                mainForm.zasech_angle_flag = true;
                await mainForm.CurrentTacheometer.MeasureAnglesAsync();
            });
            AddButton("Засечка: расстояние", 220, 377, 200, async (s, e) =>
            {
                if (!CheckTacheometer()) return;
                mainForm.zasech_dist_flag = true;
                await mainForm.CurrentTacheometer.MeasureDistanceAsync();
            });
            AddButton("Вычислить", 430, 377, 200, ResectionButton_Click);
            dataGridView2 = AddGrid(10, 415, 620, 140, "X", "Y", "H", "Hz, °", "V, °", "S");
            dataGridView2.ReadOnly = false;
            for (int i = 3; i < 6; i++) dataGridView2.Columns[i].ReadOnly = true;
            dataGridView2.Columns[3].DefaultCellStyle.Format = "F4";
            dataGridView2.Columns[4].DefaultCellStyle.Format = "F4";

            statusLabel = new Label { Location = new Point(10, 562), Size = new Size(620, 34) };
            Controls.Add(statusLabel);

            Load += (s, e) =>
            {
                textBoxX.Text = mainForm.station[0].ToString(CultureInfo.InvariantCulture);
                textBoxY.Text = mainForm.station[1].ToString(CultureInfo.InvariantCulture);
                textBoxH.Text = mainForm.station[2].ToString(CultureInfo.InvariantCulture);
                double hi = mainForm.ts_hi;
                if (TextBox2.Text == "") TextBox2.Text = hi.ToString(CultureInfo.InvariantCulture);
            };
            FormClosing += (s, e) =>
            {
                if (e.CloseReason != CloseReason.UserClosing) return;
                e.Cancel = true;
                gnssCheckBox.Checked = false;
                Hide();
            };
        }

        private TextBox AddField(string caption, int left, int top)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(left, top + 3), Size = new Size(60, 22) });
            var box = new TextBox { Location = new Point(left + 60, top), Size = new Size(140, 24) };
            Controls.Add(box);
            return box;
        }

        private void AddButton(string text, int left, int top, int width, EventHandler click)
        {
            var button = new Button { Text = text, Location = new Point(left, top), Size = new Size(width, 30) };
            button.Click += click;
            Controls.Add(button);
        }

        private DataGridView AddGrid(int left, int top, int width, int height, params string[] columns)
        {
            var grid = new DataGridView
            {
                Location = new Point(left, top),
                Size = new Size(width, height),
                AllowUserToAddRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            foreach (string column in columns)
            {
                int index = grid.Columns.Add(column, column);
                grid.Columns[index].DefaultCellStyle.Format = "F3";
            }
            Controls.Add(grid);
            return grid;
        }

        private static bool TryParse(string text, out double value)
        {
            return double.TryParse((text ?? "").Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        private static bool TryCell(DataGridViewCell cell, out double value)
        {
            if (cell.Value is double d)
            {
                value = d;
                return true;
            }
            return TryParse(cell.Value?.ToString(), out value);
        }

        /// <summary>
        /// Дирекционный угол с (x0, y0) на (x1, y1), 0..2π, по часовой от +Y.
        /// </summary>
        private static double Azimuth(double x0, double y0, double x1, double y1)
        {
            double a = Math.Atan2(x1 - x0, y1 - y0);
            return a < 0 ? a + 2 * Math.PI : a;
        }

        private bool CheckTacheometer()
        {
            if (mainForm.IsTacheometerAvailable) return true;
            statusLabel.Text = "Тахеометр не подключен";
            return false;
        }

        /// <summary>
        /// Высота инструмента; пока поле пусто (окно еще не открывалось), та, что в MainForm.
        /// </summary>
        public double GetTextBox2Value()
        {
            return TryParse(TextBox2.Text, out double hi) ? hi : mainForm.ts_hi;
        }

        /// <summary>
        /// Решение ГНСС (Q = 4) для станции по ГНСС.
        /// </summary>
        public void DataGridViewupdate(double x, double y, double z)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => DataGridViewupdate(x, y, z)));
                return;
            }
            dataGridView1.Rows.Add(x, y, z);
        }

        /// <summary>
        /// Установленная станция (Survey.SetStation).
        /// </summary>
        public void dataGridView6_update(double x, double y, double z)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => dataGridView6_update(x, y, z)));
                return;
            }
            dataGridView6.Rows.Add(x, y, z);
        }

        public void zasech_angle(double hz, double va)
        {
            AddResectionRow(hz, va, double.NaN);
        }

        public void zasech_dist(double hz, double va, double sd)
        {
            mainForm.zasech_dist_flag = false;
            AddResectionRow(hz, va, sd);
        }

        private void AddResectionRow(double hz, double va, double sd)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => AddResectionRow(hz, va, sd)));
                return;
            }
            int index = dataGridView2.Rows.Add(null, null, null, hz * 180 / Math.PI, va * 180 / Math.PI, double.IsNaN(sd) ? null : (object)sd);
            dataGridView2.Rows[index].Tag = new[] { hz, va, sd };
            statusLabel.Text = "Введите X, Y, H пункта в добавленную строку";
        }

        /// <summary>
        /// Контроль ориентира: hd и dh — горизонтальное проложение и превышение (без высот
        /// инструмента и цели), как их считает Survey.
        /// </summary>
        public void orient_ds_dh(double hd, double dh)
        {
            mainForm.orient_dist_flag = false;
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => orient_ds_dh(hd, dh)));
                return;
            }
            if (!TryParse(textBoxX.Text, out double x) || !TryParse(textBoxY.Text, out double y) ||
                !TryParse(textBoxBsX.Text, out double bx) || !TryParse(textBoxBsY.Text, out double by))
            {
                statusLabel.Text = $"Ориентир: S = {Math.Abs(hd):F3} м, h = {dh:F3} м";
                return;
            }
            double dS = Math.Abs(hd) - Math.Sqrt((bx - x) * (bx - x) + (by - y) * (by - y));
            string text = $"Ориентир: ΔS = {dS:F3} м";
            if (TryParse(textBoxH.Text, out double h) && TryParse(textBoxBsH.Text, out double bh))
            {
                double dH = h + dh + GetTextBox2Value() - mainForm.GetTextBox32Value() - bh;
                text += $", ΔH = {dH:F3} м";
            }
            statusLabel.Text = text;
        }

        private async void OrientButton_Click(object sender, EventArgs e)
        {
            if (!CheckTacheometer()) return;
            mainForm.orient_dist_flag = true;
            await mainForm.CurrentTacheometer.MeasureDistanceAsync();
        }

        private void GnssAverageButton_Click(object sender, EventArgs e)
        {
            if (dataGridView1.Rows.Count == 0)
            {
                statusLabel.Text = "Нет измерений ГНСС";
                return;
            }
            var rows = dataGridView1.Rows.Cast<DataGridViewRow>().ToList();
            textBoxX.Text = rows.Average(r => (double)r.Cells[0].Value).ToString("F3", CultureInfo.InvariantCulture);
            textBoxY.Text = rows.Average(r => (double)r.Cells[1].Value).ToString("F3", CultureInfo.InvariantCulture);
            textBoxH.Text = rows.Average(r => (double)r.Cells[2].Value).ToString("F3", CultureInfo.InvariantCulture);
            statusLabel.Text = $"Станция по ГНСС: среднее из {rows.Count}";
        }

        /// <summary>
        /// Обратная засечка: по двум и более пунктам с расстояниями — совмещение (поворот и сдвиг)
        /// по МНК; по трем пунктам только с углами — формула Тинстры.
        /// </summary>
        private void ResectionButton_Click(object sender, EventArgs e)
        {
            var known = new List<(double X, double Y, DataGridViewRow Row)>();
            foreach (DataGridViewRow row in dataGridView2.Rows)
            {
                if (row.Tag is double[] && TryCell(row.Cells[0], out double px) && TryCell(row.Cells[1], out double py))
                    known.Add((px, py, row));
            }
            var withDist = known.Where(p => !double.IsNaN(((double[])p.Row.Tag)[2])).ToList();

            double x, y;
            if (withDist.Count >= 2)
            {
                // Точка в системе инструмента: (d·sin Hz, d·cos Hz), d = S·sin V.
                var local = withDist.Select(p =>
                {
                    var m = (double[])p.Row.Tag;
                    double d = m[2] * Math.Sin(m[1]);
                    return (X: d * Math.Sin(m[0]), Y: d * Math.Cos(m[0]));
                }).ToList();
                double lx = local.Average(l => l.X), ly = local.Average(l => l.Y);
                double gx = withDist.Average(p => p.X), gy = withDist.Average(p => p.Y);
                double a = 0, b = 0;
                for (int i = 0; i < local.Count; i++)
                {
                    double ux = local[i].X - lx, uy = local[i].Y - ly;
                    double vx = withDist[i].X - gx, vy = withDist[i].Y - gy;
                    a += vx * uy - vy * ux;
                    b += vx * ux + vy * uy;
                }
                double w = Math.Atan2(a, b);
                x = gx - (lx * Math.Cos(w) + ly * Math.Sin(w));
                y = gy - (ly * Math.Cos(w) - lx * Math.Sin(w));
            }
            else if (known.Count >= 3)
            {
                var p = known.Take(3).ToList();
                double[] r = p.Select(k => ((double[])k.Row.Tag)[0]).ToArray();
                // Пункты по часовой стрелке, иначе знаки углов меняются.
                double cross = (p[1].X - p[0].X) * (p[2].Y - p[0].Y) - (p[1].Y - p[0].Y) * (p[2].X - p[0].X);
                if (cross > 0)
                {
                    (p[1], p[2]) = (p[2], p[1]);
                    (r[1], r[2]) = (r[2], r[1]);
                }
                double k1 = 1 / (Cot(Angle(p[0], p[1], p[2])) - Cot(r[2] - r[1]));
                double k2 = 1 / (Cot(Angle(p[1], p[2], p[0])) - Cot(r[0] - r[2]));
                double k3 = 1 / (Cot(Angle(p[2], p[0], p[1])) - Cot(r[1] - r[0]));
                double sum = k1 + k2 + k3;
                x = (k1 * p[0].X + k2 * p[1].X + k3 * p[2].X) / sum;
                y = (k1 * p[0].Y + k2 * p[1].Y + k3 * p[2].Y) / sum;
            }
            else
            {
                statusLabel.Text = "Нужно 2 пункта с расстоянием или 3 пункта с углами";
                return;
            }

            // Поправка ориентирования — среднее по всем пунктам.
            double sinSum = 0, cosSum = 0;
            foreach (var p in known)
            {
                double w = Azimuth(x, y, p.X, p.Y) - ((double[])p.Row.Tag)[0];
                sinSum += Math.Sin(w);
                cosSum += Math.Cos(w);
            }
            resectionOmega = Math.Atan2(sinSum, cosSum);

            textBoxX.Text = x.ToString("F3", CultureInfo.InvariantCulture);
            textBoxY.Text = y.ToString("F3", CultureInfo.InvariantCulture);

            // H = Hпункта − S·cos V − Hi + Hцели, по пунктам с расстоянием и высотой.
            var heights = new List<double>();
            foreach (var p in withDist)
            {
                var m = (double[])p.Row.Tag;
                if (TryCell(p.Row.Cells[2], out double ph))
                    heights.Add(ph - m[2] * Math.Cos(m[1]) - GetTextBox2Value() + mainForm.GetTextBox32Value());
            }
            if (heights.Count > 0) textBoxH.Text = heights.Average().ToString("F3", CultureInfo.InvariantCulture);

            statusLabel.Text = $"Засечка: X = {x:F3}, Y = {y:F3}" + (heights.Count > 0 ? $", H = {heights.Average():F3}" : "");
        }

        private static double Cot(double a) => 1 / Math.Tan(a);

        /// <summary>
        /// Внутренний угол треугольника при вершине u.
        /// </summary>
        private static double Angle((double X, double Y, DataGridViewRow Row) u, (double X, double Y, DataGridViewRow Row) v, (double X, double Y, DataGridViewRow Row) w)
        {
            double d = Math.Abs(Math.Atan2(v.Y - u.Y, v.X - u.X) - Math.Atan2(w.Y - u.Y, w.X - u.X)) % (2 * Math.PI);
            return Math.Min(d, 2 * Math.PI - d);
        }

        /// <summary>
        /// Задает станцию: MainForm.station и ts_hi, тахеометру (SetStationAsync: последний
        /// параметр — отсчет Hz для текущего наведения) и Survey.SetStation (строка в таблице и
        /// блок станции в CAD). Отсчет — дирекционный угол на ориентир, если он задан, иначе
        /// текущий Hz с поправкой засечки.
        /// </summary>
        private async void SetStationButton_Click(object sender, EventArgs e)
        {
            if (!TryParse(textBoxX.Text, out double x) || !TryParse(textBoxY.Text, out double y) || !TryParse(textBoxH.Text, out double h))
            {
                statusLabel.Text = "Неверные координаты станции";
                return;
            }
            double hi = GetTextBox2Value();
            double orient = mainForm.survey.ts_HZ + resectionOmega;
            if (TryParse(textBoxBsX.Text, out double bx) && TryParse(textBoxBsY.Text, out double by))
            {
                orient = Azimuth(x, y, bx, by);
            }
            orient = (orient % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);

            mainForm.station[0] = x;
            mainForm.station[1] = y;
            mainForm.station[2] = h;
            mainForm.ts_hi = hi;

            try
            {
                if (mainForm.IsTacheometerAvailable)
                {
                    await mainForm.CurrentTacheometer.SetStationAsync(x, y, h, hi, mainForm.GetTextBox32Value(), orient);
                    resectionOmega = 0;
                }
                await mainForm.survey.SetStation(mainForm.station);
                statusLabel.Text = "Станция установлена";
            }
            catch (Exception ex)
            {
                statusLabel.Text = "Ошибка установки станции: " + ex.Message;
            }
        }
    }
}
