/*
 * Collects control points that pair a WGS84 latitude, longitude and height with local X, Y, Z,
 * typed into the form or imported from a log file, and fits transformation parameters to them by
 * least squares. _controlPoints is the working set: the grid is rebuilt from it in list order,
 * cell edits write back by row index, and SaveLocalCoordinates and the correction display match
 * rows to points by name. BtnCalculate_Click either fits a seven-parameter model on earth-centred
 * coordinates and writes a helmert PROJ string, or projects every point through the base string in
 * the PROJ text box, fits a weighted affine plan model and a quadratic height model, refines them
 * and appends them to that string. The same text box is therefore both input and output, and its
 * text is what the save button writes to a .proj4 file. Adding or editing a point clears
 * _affineParams and _heightParams, so any later result has to be recalculated.
 */
using DotSpatial.Projections;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TelteVio
{
    /// <summary>
    /// Holds all input, fitted parameters and grid state in the private fields below; the nested
    /// parameter classes are plain containers filled by the fitting methods.
    /// </summary>
    public class CoordinateTransformation : Form
    {
        #region Поля и свойства
        /// <summary>
        /// Columns come from InitializeDataGridView and are not sortable, so after a rebuild row i
        /// shows _controlPoints[i], the pairing DataGridViewPoints_CellValueChanged relies on.
        /// </summary>
        private DataGridView _dataGridViewPoints;
        /// <summary>
        /// Each of these boxes starts out holding its placeholder text through
        /// SetManualPlaceholder, and that text stays in Text until the box gets focus.
        /// </summary>
        private TextBox _txtName, _txtLatitude, _txtLongitude, _txtAltitude;
        /// <summary>
        /// _txtProjString is read as the base projection by the fitting methods and overwritten
        /// with their generated string or a status message.
        /// </summary>
        private TextBox _txtLocalX, _txtLocalY, _txtLocalZ, _txtProjString;
        private Button _btnAddPoint, _btnCalculate, _btnCopy;
        private ComboBox _cmbTransformationType;
        private DataGridViewCheckBoxColumn _colUseXY, _colUseZ;
        private string _localProjString = "";
        /// <summary>
        /// Every fit, RMSE and grid rebuild reads this list; its order decides which grid row a
        /// point occupies.
        /// </summary>
        private List<ControlPoint> _controlPoints = new List<ControlPoint>();
        /// <summary>
        /// Filled by ParseHelmertParamsFromProjString or CalculateHelmertTransformation and read
        /// only by the two Apply methods, which throw while it is null.
        /// </summary>
        private HelmertTransformParams _helmertParams;
        /// <summary>
        /// Null means "no plan fit"; RecalculateCoordinates then passes projected coordinates
        /// through unchanged and the correction helpers return 0.
        /// </summary>
        private AffineTransformParams _affineParams;
        /// <summary>
        /// Null means "no height fit"; RecalculateCoordinates then keeps the projected height
        /// returned by Wgs84ToLocalProjection.
        /// </summary>
        private HeightTransformParams _heightParams;

        // Параметры преобразования
        public class AffineTransformParams
        {
            /// <summary>
            /// Coefficients of X' = A·x + B·y + C and Y' = D·x + E·y + F as used by
            /// RecalculateCoordinates and the correction methods; C and F are the offsets, the
            /// other four scale, shear and rotate.
            /// </summary>
            public double A { get; set; }
            public double B { get; set; }
            public double C { get; set; }
            public double D { get; set; }
            public double E { get; set; }
            public double F { get; set; }
        }

        /// <summary>
        /// Height model Z' = K2·h² + K·h + M as applied in RecalculateCoordinates, with h the WGS84
        /// altitude.
        /// </summary>
        public class HeightTransformParams
        {
            public double K { get; set; }
            public double M { get; set; }
            /// <summary>
            /// Set only by CalculateEnhancedHeightTransformation; CalculateHeightTransformation
            /// leaves it 0, which makes the model linear, and GenerateEnhancedProjString writes it
            /// only when non-zero.
            /// </summary>
            public double K2 { get; set; } // Дополнительный коэффициент
        }

        // Методы получения параметров
        private string GenerateFullProjString()
        {
            // Appends the fitted values as extra keys to the base string typed in the box; with no
            // points a message is returned instead, and callers put that message into the text box
            // unchanged.
            if (_controlPoints.Count == 0) return "Недостаточно данных для расчета";

            string projString = _txtProjString.Text; // Базовая проекция

            // Добавляем параметры аффинного преобразования
            if (_affineParams != null)
            {
                // Offsets get three decimals and scale terms six, so C = 1234.56789 is written as
                // +xoff=1234.568.
                projString += $" +xoff={_affineParams.C:F3} +yoff={_affineParams.F:F3}";
                projString += $" +sxx={_affineParams.A:F6} +sxy={_affineParams.B:F6}";
                projString += $" +syx={_affineParams.D:F6} +syy={_affineParams.E:F6}";
            }

            // Добавляем параметры высотного преобразования
            if (_heightParams != null)
            {
                // Of the height model only K is written; M and K2 do not appear in this string.
                projString += $" +geoidgrids=egm08_25.gtx +vto_meter={_heightParams.K:F6}";
            }

            return projString;
        }

        private (double, double) CalculateGeometricCenter()
        {
            // Mean of LocalX and LocalY over all points, (0, 0) when the list is empty; for points
            // at (0, 0) and (2000, 0) the result is (1000, 0).
            if (_controlPoints.Count == 0)
                return (0, 0);

            double sumX = 0, sumY = 0;
            foreach (var point in _controlPoints)
            {
                sumX += point.LocalX;
                sumY += point.LocalY;
            }

            return (sumX / _controlPoints.Count, sumY / _controlPoints.Count);
        }

        private StringBuilder RemoveExistingParams(StringBuilder sb)
        {
            // Strips the first occurrence of each key together with its value, up to the next
            // space or the end of the text; GenerateEnhancedProjString calls it so that repeated
            // calculations do not pile up duplicate keys.
            string[] paramsToRemove = {
                  "+xoff=", "+yoff=", "+sxx=", "+sxy=",
                    "+syx=", "+syy=", "+vto_meter=", "+vto_meter2=",
                    "+geoidgrids="
                };

            foreach (string param in paramsToRemove)
            {
                // The text is rebuilt for every key because each earlier removal shifts the
                // positions of what follows.
                int start = sb.ToString().IndexOf(param);
                if (start >= 0)
                {
                    // For "+proj=tmerc +xoff=5.0 +units=m", start is at "+xoff=" and end is at the
                    // following space, so "+xoff=5.0" is cut out and "+proj=tmerc  +units=m"
                    // remains with its two spaces.
                    int end = sb.ToString().IndexOf(" ", start);
                    if (end < 0) end = sb.Length;
                    sb.Remove(start, end - start);
                }
            }
            return sb;
        }

        private double CalculateRMSE()
        {
            // Root mean square of all X, Y and Z corrections taken together; UseInXY, UseInZ and
            // IsOutlier are not consulted, and an empty list gives 0.
            if (_controlPoints.Count == 0) return 0;

            double sumSquaredErrors = 0;
            foreach (var point in _controlPoints)
            {
                sumSquaredErrors +=
                    Math.Pow(point.CorrectionX, 2) +
                    Math.Pow(point.CorrectionY, 2) +
                    Math.Pow(point.CorrectionZ, 2);
            }

            // Divides by 3n because each point contributes three residuals; one point with
            // corrections 0.03, 0.04 and 0 gives sqrt(0.0025 / 3) ≈ 0.0289.
            return Math.Sqrt(sumSquaredErrors / (_controlPoints.Count * 3));
        }

        private AffineTransformParams CalculateAffineTransformationWithDotSpatial()
        {
            // Fits local X, Y against coordinates obtained by projecting each point through the
            // base string, so the coefficients map projected metres to local metres; three
            // non-collinear points give six equations for six unknowns and an exact fit.
            if (_controlPoints.Count < 3)
                throw new Exception("Для аффинной трансформации нужно минимум 3 точки");

            // Получаем исходную проекционную систему
            string sourceProjString = _txtProjString.Text;

            // Создаем матрицы A (из локальных координат) и B (из WGS84, преобразованных в проекцию)
            var A = Matrix<double>.Build.Dense(_controlPoints.Count * 2, 6);
            // Built dense and zero-filled, so the three columns each row does not set stay 0 and
            // the X and Y equations use separate unknowns.
            var B = Vector<double>.Build.Dense(_controlPoints.Count * 2);

            for (int i = 0; i < _controlPoints.Count; i++)
            {
                var point = _controlPoints[i];

                // Преобразуем WGS84 в локальную проекцию
                var (projX, projY, _) = Wgs84ToLocalProjection(
                    point.Latitude,
                    point.Longitude,
                    point.Altitude,
                    sourceProjString);

                // Заполняем матрицу A
                A[2 * i, 0] = projX;
                A[2 * i, 1] = projY;
                A[2 * i, 2] = 1;

                // Заполняем вектор B
                B[2 * i] = point.LocalX;

                // Odd rows hold the Y equation with unknowns D, E, F in columns 3 to 5; solving
                // the normal equations (AᵀA)⁻¹AᵀB then yields A to F in order.
                A[2 * i + 1, 3] = projX;
                A[2 * i + 1, 4] = projY;
                A[2 * i + 1, 5] = 1;

                B[2 * i + 1] = point.LocalY;
            }

            // Решаем систему методом наименьших квадратов
            var X = A.Transpose().Multiply(A).Inverse().Multiply(A.Transpose()).Multiply(B);

            // The solution order X[0..5] matches the field meaning A, B, C (X equation) and D, E,
            // F (Y equation).
            return new AffineTransformParams
            {
                A = X[0],
                B = X[1],
                C = X[2],
                D = X[3],
                E = X[4],
                F = X[5]
            };
        }

        // Функции преобразования
        public (double x, double y, double z) LocalProjectionToWgs84(double x, double y, double z, string projString)
        {
            // Создаем исходную систему (из локальной проекции)
            var sourceProj = ProjectionInfo.FromProj4String(projString);

            // Создаем целевую систему (WGS84)
            var targetProj = ProjectionInfo.FromProj4String("+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs");

            // Преобразуем координаты
            double[] points = { x, y };
            // The x, y pair and the height are passed in separate arrays because ReprojectPoints
            // takes planar coordinates and heights apart.
            double[] alts = { z };

            // Converts one point in place from index 0, so after the call the arrays hold
            // longitude and latitude in degrees and the converted height.
            Reproject.ReprojectPoints(points, alts, sourceProj, targetProj, 0, 1);

            // The output array is longitude first, so the elements are swapped to return latitude,
            // longitude, height.
            return (points[1], points[0], alts[0]); // lat, lon, alt
        }

        /// <summary>
        /// Projects one WGS84 point into the system described by projString and returns the
        /// easting-like value first; inputs are checked before any projection object is built, and
        /// projection errors are rethrown as a plain Exception that keeps only the message text.
        /// </summary>
        public (double x, double y, double z) Wgs84ToLocalProjection(double lat, double lon, double alt, string projString)
        {
            if (string.IsNullOrWhiteSpace(projString))
                throw new ArgumentException("PROJ-строка не может быть пустой");

            // Bounds are inclusive: latitude 90 passes, 90.0001 throws.
            if (lat < -90 || lat > 90 || lon < -180 || lon > 180)
                throw new ArgumentException("Некорректные географические координаты");

            // Source is EPSG 4326, i.e. geographic WGS84 in degrees.
            var sourceProj = ProjectionInfo.FromEpsgCode(4326); // WGS84
            var targetProj = ProjectionInfo.FromProj4String(projString);

            // DotSpatial expects x before y, so longitude goes first even though the method takes
            // latitude first.
            double[] points = { lon, lat };
            double[] alts = { alt };

            try
            {
                Reproject.ReprojectPoints(points, alts, sourceProj, targetProj, 0, 1);
                return (points[0], points[1], alts[0]);
            }
            catch (Exception ex)
            {
                // The new exception keeps only the message, not the original exception type or
                // stack.
                throw new Exception($"Ошибка преобразования: {ex.Message}");
            }
        }
        #endregion

        #region Конструктор
        /// <summary>
        /// InitializeComponent sets the window and attaches the Load handler; CreateFormElements
        /// then builds every control, so _txtProjString exists by the time Load fills it with the
        /// default projection.
        /// </summary>
        public CoordinateTransformation()
        {
            InitializeComponent();
            CreateFormElements();
        }

        /// <summary>
        /// Sets the initial title and client size; CreateFormElements later overrides both title
        /// and size.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(850, 600);
            this.Name = "CoordinateTransformation";
            this.Text = "Генератор PROJ-строки";
            this.Load += new EventHandler(this.CoordinateTransformation_Load);
            this.ResumeLayout(false);
        }
        #endregion

        #region Инициализация формы
        /// <summary>
        /// Controls are placed at fixed positions; the grid, input group, PROJ box, buttons and
        /// combo box are created here and their Click handlers wired.
        /// </summary>
        private void CreateFormElements()
        {
            this.Text = "Генератор PROJ-строки для трансформации координат";
            this.Size = new Size(850, 600);
            this.StartPosition = FormStartPosition.CenterScreen;

            // DataGridView для точек
            _dataGridViewPoints = new DataGridView()
            {
                Location = new Point(20, 150),
                Size = new Size(800, 200),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                ScrollBars = ScrollBars.Vertical
            };
            this.Controls.Add(_dataGridViewPoints);
            // Must follow the grid's creation because it adds columns and the CellValueChanged
            // handler to _dataGridViewPoints.
            InitializeDataGridView();

            // Группа для ввода точки
            GroupBox groupInput = new GroupBox()
            {
                Text = "Ввод контрольной точки",
                Location = new Point(20, 20),
                Size = new Size(800, 120),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };

            // Поля ввода
            _txtName = new TextBox()
            {
                Location = new Point(10, 20),
                Width = 100
            };
            // The placeholder text is the box's real Text until the user focuses it, so code that
            // reads Text before then sees the placeholder string itself.
            SetManualPlaceholder(_txtName, "Название");

            _txtLatitude = new TextBox()
            {
                Location = new Point(120, 20),
                Width = 100
            };
            // TryParseCoordinate accepts both shapes shown: a decimal number, or degrees, minutes
            // and seconds followed by a hemisphere letter.
            SetManualPlaceholder(_txtLatitude, "Ш 55.7558 или 55°45'21\"N");

            _txtLongitude = new TextBox()
            {
                Location = new Point(230, 20),
                Width = 100
            };
            SetManualPlaceholder(_txtLongitude, "Д 37.6176 или 37°37'3\"E");

            _txtAltitude = new TextBox()
            {
                Location = new Point(340, 20),
                Width = 100
            };
            SetManualPlaceholder(_txtAltitude, "Высота (м)");

            _txtLocalX = new TextBox()
            {
                Location = new Point(450, 20),
                Width = 100
            };
            SetManualPlaceholder(_txtLocalX, "X (м)");

            _txtLocalY = new TextBox()
            {
                Location = new Point(560, 20),
                Width = 100
            };
            SetManualPlaceholder(_txtLocalY, "Y (м)");

            _txtLocalZ = new TextBox()
            {
                Location = new Point(670, 20),
                Width = 100
            };
            SetManualPlaceholder(_txtLocalZ, "Z (м)");

            // Кнопка добавления точки
            _btnAddPoint = new Button()
            {
                Text = "Добавить точку",
                Location = new Point(10, 50),
                Size = new Size(120, 30)
            };
            _btnAddPoint.Click += BtnAddPoint_Click;

            groupInput.Controls.AddRange(new Control[] {
                _txtName, _txtLatitude, _txtLongitude, _txtAltitude,
                _txtLocalX, _txtLocalY, _txtLocalZ, _btnAddPoint
            });
            this.Controls.Add(groupInput);

            // Поле для PROJ-строки
            _txtProjString = new TextBox()
            {
                Multiline = true,
                Location = new Point(20, 370),
                Size = new Size(800, 100),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                ScrollBars = ScrollBars.Vertical
            };
            this.Controls.Add(_txtProjString);

            // Кнопка расчета
            _btnCalculate = new Button()
            {
                Text = "Рассчитать PROJ-строку",
                Location = new Point(20, 480),
                Size = new Size(180, 30)
            };
            // The calculate button runs BtnCalculate_Click.
            _btnCalculate.Click += BtnCalculate_Click;
            this.Controls.Add(_btnCalculate);

            // Кнопка сохранения в файл
            _btnCopy = new Button()
            {
                Text = "Сохранить в файл",
                Location = new Point(220, 480),
                Size = new Size(180, 30)
            };
            // Despite the field name, this button saves the PROJ text to a file through
            // BtnSaveToFile_Click.
            _btnCopy.Click += BtnSaveToFile_Click;
            this.Controls.Add(_btnCopy);

            // Кнопка импорта
            Button _btnImportWGS = new Button()
            {
                Text = "Импорт WGS из файла",
                Location = new Point(420, 50),
                Size = new Size(150, 30)
            };
            _btnImportWGS.Click += BtnImportWgs_Click;
            groupInput.Controls.Add(_btnImportWGS);
            // Выбор типа преобразования
            _cmbTransformationType = new ComboBox()
            {
                Location = new Point(420, 480),
                Size = new Size(200, 30),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // BtnCalculate_Click checks only for index 2 (seven-parameter fit); indices 0 and 1
            // both take its affine and height path.
            _cmbTransformationType.Items.AddRange(new[] { "UTM (упрощенная)", "Аффинная 2D", "Хелмерт 3D" });
            _cmbTransformationType.SelectedIndex = 0;
            this.Controls.Add(_cmbTransformationType);

            Button _btnDeletePoint = new Button()
            {
                Text = "Удалить точку",
                Location = new Point(340, 50),
                Size = new Size(120, 30)
            };
            _btnDeletePoint.Click += BtnDeletePoint_Click;
            groupInput.Controls.Add(_btnDeletePoint);
        }
        private void BtnDeletePoint_Click(object sender, EventArgs e)
        {
            // Rows are selected whole because InitializeDataGridView sets FullRowSelect, so
            // SelectedRows covers every highlighted point.
            if (_dataGridViewPoints.SelectedRows.Count == 0)
            {
                MessageBox.Show("Выберите точки для удаления!", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Собираем имена выбранных точек
            var selectedPoints = _dataGridViewPoints.SelectedRows.Cast<DataGridViewRow>()
                .Where(row => !row.IsNewRow && row.Cells["Name"].Value != null)
                .Select(row => row.Cells["Name"].Value.ToString())
                .ToList();

            // Selected rows without a name yield nothing to delete and the method returns without
            // a message.
            if (selectedPoints.Count == 0) return;

            var result = MessageBox.Show(
                $"Удалить {selectedPoints.Count} выбранных точек?",
                "Подтверждение удаления",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Points are removed by name, so every point sharing a selected name goes, including
            // ones on unselected rows; the grid is then rebuilt from the list.
            if (result == DialogResult.Yes)
            {
                // Удаляем точки из основного списка
                _controlPoints.RemoveAll(p => selectedPoints.Contains(p.Name));

                // Обновляем таблицу
                UpdateDataGridView();
            }
        }
        #endregion

        #region Методы обработки событий

        private void BtnAddPoint_Click(object sender, EventArgs e)
        {
            // Only the name is checked up front; parse errors in the other fields surface as
            // exceptions caught below.
            if (!ValidateInputs()) return;

            try
            {
                // Latitude and longitude go through ParseCoordinate, which accepts comma or dot;
                // altitude and local values use double.Parse with the current culture. If any
                // parse throws, nothing is added, because Add runs only after the object is built.
                var point = new ControlPoint
                {
                    Name = _txtName.Text,
                    Latitude = ParseCoordinate(_txtLatitude.Text, "широты"),
                    Longitude = ParseCoordinate(_txtLongitude.Text, "долготы"),
                    Altitude = double.Parse(_txtAltitude.Text),
                    LocalX = double.Parse(_txtLocalX.Text),
                    LocalY = double.Parse(_txtLocalY.Text),
                    LocalZ = double.Parse(_txtLocalZ.Text)
                };

                // The new point goes to the end of the list and so to the last grid row after the
                // rebuild.
                _controlPoints.Add(point);
                UpdateDataGridView();
                ClearInputFields();

                // Сбрасываем предыдущие расчеты
                _affineParams = null;
                _heightParams = null;
                // This replaces the base projection text in the same box that the fits later read.
                _txtProjString.Text = "Добавлена новая точка. Выполните расчет заново.";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка: {ex.Message}", "Ошибка ввода",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns false and shows a warning when the name box is empty or whitespace; no other
        /// field is checked here.
        /// </summary>
        private bool ValidateInputs()
        {
            if (string.IsNullOrWhiteSpace(_txtName.Text))
            {
                MessageBox.Show("Введите название точки", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;

            }

            return true;
        }

        /// <summary>
        /// The range check is picked by searching coordinateName for a fixed word stem, so
        /// ParseCoordinate("95", "широты") throws the latitude error, while ParseCoordinate("95",
        /// "долготы") returns 95.
        /// </summary>
        private double ParseCoordinate(string input, string coordinateName)
        {
            if (TryParseCoordinate(input, out double result))
            {
                // A latitude of exactly -90 or 90 is accepted.
                if (coordinateName.Contains("широт") && (result < -90 || result > 90))
                {
                    throw new ArgumentException("Широта должна быть между -90 и 90 градусами");
                }
                if (coordinateName.Contains("долгот") && (result < -180 || result > 180))
                {
                    throw new ArgumentException("Долгота должна быть между -180 и 180 градусами");
                }
                return result;
            }

            throw new ArgumentException($"Некорректный формат {coordinateName}");
        }

        /// <summary>
        /// Degree, minute and second marks become spaces and commas become dots, then the text is
        /// tried first as a decimal number and then as "degrees minutes seconds [hemisphere]".
        /// </summary>
        private bool TryParseCoordinate(string input, out double decimalDegrees)
        {
            input = input?.Trim()
                .Replace("°", " ")
                .Replace("'", " ")
                .Replace("\"", " ")
                .Replace(",", ".");

            // NumberStyles.Any with the invariant culture accepts signs and exponents, and
            // succeeds on inputs such as "55.7558".
            if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out decimalDegrees))
                return true;

            // A decimal value followed by a hemisphere letter, e.g. "55.7558 N", fails both
            // branches, because it has only two tokens.
            var parts = input.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 3 &&
                int.TryParse(parts[0], out int degrees) &&
                int.TryParse(parts[1], out int minutes) &&
                double.TryParse(parts[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double seconds))
            {
                // Example: 55°45'21"N becomes "55 45 21 N" and gives 55 + 45/60 + 21/3600 =
                // 55.7558333. The sign comes from the text of the degrees token, so "-0 30 0"
                // gives -0.5 even though the integer is 0.
                decimalDegrees = (Math.Abs(degrees) + minutes / 60.0 + seconds / 3600.0) * (parts[0].StartsWith("-") ? -1 : 1);

                // S or W negates the result; a leading minus together with S or W flips it twice,
                // so "-10 0 0 S" gives 10.
                if (parts.Length > 3 && (parts[3].Equals("S", StringComparison.OrdinalIgnoreCase) ||
                                        parts[3].Equals("W", StringComparison.OrdinalIgnoreCase)))
                {
                    decimalDegrees = -decimalDegrees;
                }

                return true;
            }

            decimalDegrees = 0;
            return false;
        }

        /// <summary>
        /// Rebuilds every row from _controlPoints in list order; the positional values must follow
        /// the column order from InitializeDataGridView, with the two check boxes after LocalZ.
        /// </summary>
        private void UpdateDataGridView()
        {
            _dataGridViewPoints.Rows.Clear();
            foreach (var p in _controlPoints)
            {
                // Numbers go in as already-formatted strings, so SaveLocalCoordinates later parses
                // them back at this precision (eight decimals for angles, three for metres).
                int rowIndex = _dataGridViewPoints.Rows.Add(
                   p.Name,
                   p.Latitude.ToString("F8"),
                   p.Longitude.ToString("F8"),
                   p.Altitude.ToString("F3"),
                   p.LocalX.ToString("F3"),
                   p.LocalY.ToString("F3"),
                   p.LocalZ.ToString("F3"),
                   p.UseInXY,
                   p.UseInZ,
                   p.CalculatedX.ToString("F3"),
                   p.CalculatedY.ToString("F3"),
                   p.CalculatedZ.ToString("F3"),
                   p.CorrectionX.ToString("F4"),
                   p.CorrectionY.ToString("F4"),
                   p.CorrectionZ.ToString("F4")
                );

                // The check box cells are assigned once more by column name after the positional
                // Add.
                _dataGridViewPoints.Rows[rowIndex].Cells["UseXY"].Value = p.UseInXY;
                _dataGridViewPoints.Rows[rowIndex].Cells["UseZ"].Value = p.UseInZ;
            }
        }

        /// <summary>
        /// Rebuilds the rows with corrected values in place of check box states and then switches
        /// both check boxes on regardless of UseInXY and UseInZ.
        /// </summary>
        private void UpdateDataGridView1()
        {
            _dataGridViewPoints.Rows.Clear();
            foreach (var p in _controlPoints)
            {
                int rowIndex = _dataGridViewPoints.Rows.Add(
                    p.Name,
                    p.Latitude.ToString("F8"),
                    p.Longitude.ToString("F8"),
                    p.Altitude.ToString("F3"),
                    p.LocalX.ToString("F3"),
                    p.LocalY.ToString("F3"),
                    p.LocalZ.ToString("F3"),
                    p.CorrectedX.ToString("F3"),
                    p.CorrectedY.ToString("F3"),
                    p.CorrectedZ.ToString("F3"),
                    p.CorrectionX.ToString("F4"),
                    p.CorrectionY.ToString("F4"),
                    p.CorrectionZ.ToString("F4")
                );

                // Чекбоксы UseInXY и UseInZ по умолчанию выбраны
                _dataGridViewPoints.Rows[rowIndex].Cells["UseXY"].Value = true;
                _dataGridViewPoints.Rows[rowIndex].Cells["UseZ"].Value = true;
            }
        }

        /// <summary>
        /// Default base projection: a transverse Mercator definition on the Krassovsky ellipsoid
        /// with a seven-value datum shift to WGS84, used as the starting point for fitting.
        /// </summary>
        private void CoordinateTransformation_Load(object sender, EventArgs e)
        {
            _txtProjString.Text = "+proj=tmerc +lat_0=0 +lon_0=40.98333333333 +k=1 " +
                              "+x_0=2300000 +y_0=-4511057.628 +ellps=krass " +
                              "+towgs84=23.57,-140.95,-79.8,0,0.35,0.79,-0.22 +units=m +no_defs";
        }

        /// <summary>
        /// Clears the inputs without restoring placeholders; a placeholder comes back only when an
        /// empty box loses focus.
        /// </summary>
        private void ClearInputFields()
        {
            _txtName.Clear();
            _txtLatitude.Clear();
            _txtLongitude.Clear();
            _txtAltitude.Clear();
            _txtLocalX.Clear();
            _txtLocalY.Clear();
            _txtLocalZ.Clear();
        }

        /// <summary>
        /// Rebuilds the grid with raw double values in the first seven columns and both check boxes
        /// on; when both parameter sets exist, per-point corrections are evaluated, each axis only
        /// when its check box is set.
        /// </summary>
        private void ApplyCorrectionsAndShowResults()
        {
            _dataGridViewPoints.Rows.Clear();

            foreach (var point in _controlPoints)
            {
                // Отображаем исходные данные
                int rowIndex = _dataGridViewPoints.Rows.Add(
                    point.Name,
                    point.Latitude,
                    point.Longitude,
                    point.Altitude,
                    point.LocalX,
                    point.LocalY,
                    point.LocalZ
                );

                _dataGridViewPoints.Rows[rowIndex].Cells["UseXY"].Value = true;
                _dataGridViewPoints.Rows[rowIndex].Cells["UseZ"].Value = true;

                // Рассчитываем поправки
                if (_affineParams != null && _heightParams != null)
                {
                    // A null or non-boolean cell value counts as checked because of the ?? true
                    // fallback.
                    bool useXY = (_dataGridViewPoints.Rows[rowIndex].Cells["UseXY"].Value as bool? ?? true);
                    bool useZ = (_dataGridViewPoints.Rows[rowIndex].Cells["UseZ"].Value as bool? ?? true);

                    double correctionX = useXY ? CalculateCorrectionX(point) : 0;
                    double correctionY = useXY ? CalculateCorrectionY(point) : 0;
                    double correctionZ = useZ ? CalculateCorrectionZ(point) : 0;
                }
            }
        }


        /// <summary>
        /// Fits local X, Y directly against longitude and latitude in degrees, with no projection
        /// step, and formats the six coefficients as a +proj=affine parameter list.
        /// </summary>
        private string CalculateAffine2DTransformation()
        {
            // Реализация аффинного 2D преобразования
            if (_controlPoints.Count < 3)
                throw new InvalidOperationException("Для аффинной трансформации нужно минимум 3 точки");

            // Формируем матрицы для решения методом наименьших квадратов
            var A = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(_controlPoints.Count * 2, 6);
            var B = MathNet.Numerics.LinearAlgebra.Vector<double>.Build.Dense(_controlPoints.Count * 2);

            for (int i = 0; i < _controlPoints.Count; i++)
            {
                var point = _controlPoints[i];

                // Even rows carry the X equation (longitude, latitude, 1 in columns 0 to 2); odd
                // rows carry the Y equation in columns 3 to 5.
                A[2 * i, 0] = point.Longitude;
                A[2 * i, 1] = point.Latitude;
                A[2 * i, 2] = 1;
                A[2 * i, 3] = 0;
                A[2 * i, 4] = 0;
                A[2 * i, 5] = 0;

                A[2 * i + 1, 0] = 0;
                A[2 * i + 1, 1] = 0;
                A[2 * i + 1, 2] = 0;
                A[2 * i + 1, 3] = point.Longitude;
                A[2 * i + 1, 4] = point.Latitude;
                A[2 * i + 1, 5] = 1;

                B[2 * i] = point.LocalX;
                B[2 * i + 1] = point.LocalY;
            }

            // Решаем систему методом наименьших квадратов
            var X = A.TransposeThisAndMultiply(A).Inverse() * A.Transpose() * B;

            // X[2] and X[5] are the offsets, X[0], X[1] the X-row factors and X[3], X[4] the Y-row
            // factors, mapped to the xoff, yoff, sxx, sxy, syx, syy keys.
            return $"+proj=affine +xoff={X[2]} +yoff={X[5]} " +
                   $"+sxx={X[0]} +sxy={X[1]} +syx={X[3]} +syy={X[4]}";
        }

        /// <summary>
        /// Builds the linearised seven-parameter system on earth-centred coordinates, unknowns
        /// ordered Tx, Ty, Tz, Rx, Ry, Rz and scale, and returns it as a helmert string; three
        /// points give nine equations for seven unknowns.
        /// </summary>
        private string CalculateHelmert7Transformation()
        {
            if (_controlPoints.Count < 3)
                throw new InvalidOperationException("Для 3D преобразования нужно минимум 3 точки");

            // Each point contributes three rows, one per axis, so row 3i+k belongs to point i and
            // axis k.
            var A = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(_controlPoints.Count * 3, 7); // 7 параметров
            var B = MathNet.Numerics.LinearAlgebra.Vector<double>.Build.Dense(_controlPoints.Count * 3);

            for (int i = 0; i < _controlPoints.Count; i++)
            {
                var point = _controlPoints[i];

                // Преобразование WGS84 → ECEF
                var (X, Y, Z) = Wgs84ToEcef(point.Latitude, point.Longitude, point.Altitude);

                // The X row is Tx − Z·Ry + Y·Rz + X·s, with small rotation angles entering
                // linearly; the Y and Z rows below follow the same pattern.
                A[3 * i, 0] = 1;
                A[3 * i, 1] = 0;
                A[3 * i, 2] = 0;
                A[3 * i, 3] = 0;
                A[3 * i, 4] = -Z;
                A[3 * i, 5] = Y;
                A[3 * i, 6] = X;

                A[3 * i + 1, 0] = 0;
                A[3 * i + 1, 1] = 1;
                A[3 * i + 1, 2] = 0;
                A[3 * i + 1, 3] = Z;
                A[3 * i + 1, 4] = 0;
                A[3 * i + 1, 5] = -X;
                A[3 * i + 1, 6] = Y;

                A[3 * i + 2, 0] = 0;
                A[3 * i + 2, 1] = 0;
                A[3 * i + 2, 2] = 1;
                A[3 * i + 2, 3] = -Y;
                A[3 * i + 2, 4] = X;
                A[3 * i + 2, 5] = 0;
                A[3 * i + 2, 6] = Z;

                B[3 * i] = point.LocalX;
                B[3 * i + 1] = point.LocalY;
                B[3 * i + 2] = point.LocalZ;
            }

            // Normal-equation least squares solution, one value per column of A.
            var X_params = (A.Transpose() * A).Inverse() * A.Transpose() * B;

            // The scale is written as the solved coefficient times 1e6, whereas
            // CalculateFull7ParamTransformation subtracts 1 before multiplying.
            return $"+proj=helmert +x={X_params[0]} +y={X_params[1]} +z={X_params[2]} " +
                   $"+rx={X_params[3]} +ry={X_params[4]} +rz={X_params[5]} +s={X_params[6] * 1e6}";
        }

        /// <summary>
        /// Converts geodetic latitude, longitude (degrees) and ellipsoidal height into
        /// earth-centred X, Y, Z in metres on the WGS84 ellipsoid.
        /// </summary>
        private (double X, double Y, double Z) Wgs84ToEcef(double lat, double lon, double alt)
        {
            double sinLat = Math.Sin(lat * Math.PI / 180);
            double cosLat = Math.Cos(lat * Math.PI / 180);
            double sinLon = Math.Sin(lon * Math.PI / 180);
            double cosLon = Math.Cos(lon * Math.PI / 180);

            double e2 = 0.00669437999014; // Квадрат эксцентриситета
            double a = 6378137; // Полуось WGS84

            // N is the prime-vertical radius of curvature, equal to a at the equator and growing
            // toward the poles.
            double N = a / Math.Sqrt(1 - e2 * sinLat * sinLat);

            double X = (N + alt) * cosLat * cosLon;
            double Y = (N + alt) * cosLat * sinLon;
            // Check: at latitude 0, longitude 0, height 0 the result is (6378137, 0, 0); at
            // latitude 90 it is (0, 0, a·sqrt(1 − e2)) ≈ (0, 0, 6356752.3).
            double Z = (N * (1 - e2) + alt) * sinLat;

            return (X, Y, Z);
        }

        private int GetUtmZone(double longitude)
        {
            // Six-degree zones counted from 180° west: longitude -180 gives zone 1 and 37.6 gives
            // floor(217.6 / 6) + 1 = 37.
            return (int)Math.Floor((longitude + 180) / 6) + 1;
        }

        // Обработчик для кнопки копирования
        private void BtnCopy_Click(object sender, EventArgs e)
        {
            // Copies the PROJ text to the clipboard with a confirmation; an empty box does
            // nothing.
            if (!string.IsNullOrEmpty(_txtProjString.Text))
            {
                Clipboard.SetText(_txtProjString.Text);
                MessageBox.Show("PROJ-строка скопирована!", "Успех",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Emulates a placeholder with grey text plus focus handlers; the lambdas capture textBox
        /// and placeholder, so each call wires its own pair of handlers.
        /// </summary>
        private void SetManualPlaceholder(TextBox textBox, string placeholder)
        {
            textBox.Text = placeholder;
            textBox.ForeColor = SystemColors.GrayText;

            // On focus the text is cleared only if it still equals the placeholder, so typed
            // content that happens to match the placeholder is cleared too.
            textBox.GotFocus += (sender, e) => {
                if (textBox.Text == placeholder)
                {
                    textBox.Text = "";
                    textBox.ForeColor = SystemColors.WindowText;
                }
            };

            // On leaving focus, empty or whitespace-only content is replaced by the placeholder
            // again.
            textBox.LostFocus += (sender, e) => {
                if (string.IsNullOrWhiteSpace(textBox.Text))
                {
                    textBox.Text = placeholder;
                    textBox.ForeColor = SystemColors.GrayText;
                }
            };
        }

        /// <summary>
        /// Same degree-based affine fit as CalculateAffine2DTransformation, but on the given list
        /// and returning the coefficients instead of a string.
        /// </summary>
        private AffineTransformParams CalculatePlanarTransformation(List<ControlPoint> points)
        {
            if (points.Count < 2)
                throw new ArgumentException("Для планового преобразования нужно минимум 2 точки");

            Matrix<double> A = Matrix<double>.Build.Dense(points.Count * 2, 6);
            Vector<double> B = Vector<double>.Build.Dense(points.Count * 2);

            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];

                A[2 * i, 0] = p.Longitude;
                A[2 * i, 1] = p.Latitude;
                A[2 * i, 2] = 1;
                B[2 * i] = p.LocalX;

                A[2 * i + 1, 3] = p.Longitude;
                A[2 * i + 1, 4] = p.Latitude;
                A[2 * i + 1, 5] = 1;
                B[2 * i + 1] = p.LocalY;
            }

            // Solves the normal equations (AᵀA)⁻¹AᵀB; the result order is A, B, C, D, E, F.
            var X = (A.Transpose() * A).Inverse() * A.Transpose() * B;

            return new AffineTransformParams
            {
                A = X[0],
                B = X[1],
                C = X[2],
                D = X[3],
                E = X[4],
                F = X[5]
            };
        }

        /// <summary>
        /// Closed-form linear regression LocalZ = K·Altitude + M; here sumZ and sumH2 sum the
        /// altitude and its square, sumH sums LocalZ.
        /// </summary>
        private HeightTransformParams CalculateHeightTransformation(List<ControlPoint> points)
        {
            if (points == null || points.Count < 1)
                throw new ArgumentException("Нужна минимум 1 точка для расчета высот");

            // Example: altitudes 100 and 200 with local Z 90 and 190 give n = 2, sumZ = 300, sumH
            // = 280, sumZH = 47000 and sumH2 = 50000.
            double sumZ = 0, sumH = 0, sumZH = 0, sumH2 = 0;

            foreach (var p in points)
            {
                sumZ += p.Altitude;
                sumH += p.LocalZ;
                sumZH += p.Altitude * p.LocalZ;
                sumH2 += p.Altitude * p.Altitude;
            }

            double n = points.Count;
            // Continuing the example: denominator = 2·50000 − 300² = 10000, K = (94000 − 84000) /
            // 10000 = 1 and M = (14000000 − 14100000) / 10000 = -10. When all altitudes are equal
            // the denominator is 0 and the double division yields infinity or NaN rather than an
            // exception.
            double denominator = n * sumH2 - sumZ * sumZ;

            return new HeightTransformParams
            {
                K = (n * sumZH - sumZ * sumH) / denominator,
                M = (sumH2 * sumH - sumZ * sumZH) / denominator
            };
        }

        /// <summary>
        /// Residual of the affine model applied to raw longitude and latitude minus the measured
        /// LocalX; positive when the model lands east of the measurement. With A = 1000, B = 0, C =
        /// 5, longitude 2 and LocalX 2004 it returns 1.
        /// </summary>
        private double CalculateCorrectionX(ControlPoint point)
        {
            if (_affineParams == null) return 0;
            return _affineParams.A * point.Longitude + _affineParams.B * point.Latitude +
                   _affineParams.C - point.LocalX;
        }

        /// <summary>
        /// Same residual for Y using D, E, F; 0 when no plan fit exists.
        /// </summary>
        private double CalculateCorrectionY(ControlPoint point)
        {
            if (_affineParams == null) return 0;
            return _affineParams.D * point.Longitude + _affineParams.E * point.Latitude +
                   _affineParams.F - point.LocalY;
        }

        /// <summary>
        /// Linear height residual K·h + M − LocalZ; K2 is not included, and the result is 0 when no
        /// height fit exists.
        /// </summary>
        private double CalculateCorrectionZ(ControlPoint point)
        {
            if (_heightParams == null) return 0;
            return _heightParams.K * point.Altitude + _heightParams.M - point.LocalZ;
        }

        /// <summary>
        /// Assembles a PROJ pipeline: a degree-to-radian step, then an affine step and a vertical
        /// step, each only when the matching parameters exist.
        /// </summary>
        private string GetProjString()
        {
            if (_controlPoints.Count == 0)
                return "Недостаточно данных";

            var sb = new StringBuilder();
            // The pipeline header and the unit conversion step are always present once there is at
            // least one point.
            sb.Append("+proj=pipeline ");

            // 1. Переводим в радианы
            sb.Append("+step +proj=unitconvert +xy_in=deg +xy_out=rad ");

            // 2. Аффинное преобразование (если параметры есть)
            if (_affineParams != null)
            {
                sb.Append($"+step +proj=affine " +
                         $"+xoff={_affineParams.C:F6} +yoff={_affineParams.F:F6} " +
                         $"+sxx={_affineParams.A:F6} +sxy={_affineParams.B:F6} " +
                         $"+syx={_affineParams.D:F6} +syy={_affineParams.E:F6} ");
            }

            // 3. Высотное преобразование (если параметры есть)
            if (_heightParams != null)
            {
                // The offset comes from M and the scale from K; K2 is not represented.
                sb.Append($"+step +proj=vgridshift +z_offset={_heightParams.M:F3} " +
                         $"+z_scale={_heightParams.K:F6}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Opens a file dialog in the logs folder under MainForm.appDataPath, creating the folder
        /// first, then replaces the point list with the file's contents.
        /// </summary>
        private void BtnImportWgs_Click(object sender, EventArgs e)
        {
            // Получаем папку logs из AppDataPath
            string initialFolder = Path.Combine(MainForm.appDataPath, "logs");

            // Проверяем существование папки (создаем если нет)
            if (!Directory.Exists(initialFolder))
            {
                // CreateDirectory runs only when the folder is missing.
                Directory.CreateDirectory(initialFolder);
            }

            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.InitialDirectory = initialFolder;
                openFileDialog.Filter = "Text files (*.log)|*.log|All files (*.*)|*.*";
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The import clears the list before reading, so an exception partway
                        // through leaves the list empty or partly filled.
                        ImportGnssPointsFromFile(openFileDialog.FileName);
                        UpdateDataGridView();
                        // The count is the whole list, which equals the imported count because the
                        // list was cleared first.
                        MessageBox.Show($"Успешно импортировано {_controlPoints.Count} точек",
                                      "Импорт завершен", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Ошибка при импорте файла: {ex.Message}",
                                      "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the log line by line and keeps lines containing "GNSS" with at least nine
        /// comma-separated fields; a bad line is written to the console and skipped without
        /// stopping the import.
        /// </summary>
        private void ImportGnssPointsFromFile(string filePath)
        {
            // Any points entered by hand are discarded here.
            _controlPoints.Clear();
            foreach (var line in File.ReadLines(filePath))
            {
                try
                {
                    if (line.Contains("GNSS"))
                    {
                        // Empty fields are dropped by RemoveEmptyEntries, so a blank column shifts
                        // all later fields one position left.
                        var parts = line.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Columns used: 1 name, 2 to 4 local X, Y, Z, 5 to 7 latitude, longitude,
                        // altitude. For "GNSS,P1,1000.5,2000.25,150.0,55.75,37.62,165.3,FIX" the
                        // point is P1 with local (1000.5, 2000.25, 150.0) at 55.75, 37.62, height
                        // 165.3.
                        if (parts.Length >= 9)
                        {
                            var point = new ControlPoint
                            {
                                // Имя точки во второй колонке (Name_); в десятой колонке код
                                Name = parts[1].Trim(),

                                // Координаты из существующих колонок
                                Latitude = double.Parse(parts[5], CultureInfo.InvariantCulture),
                                Longitude = double.Parse(parts[6], CultureInfo.InvariantCulture),
                                Altitude = double.Parse(parts[7], CultureInfo.InvariantCulture),
                                LocalX = double.Parse(parts[2], CultureInfo.InvariantCulture),
                                LocalY = double.Parse(parts[3], CultureInfo.InvariantCulture),
                                LocalZ = double.Parse(parts[4], CultureInfo.InvariantCulture)
                            };

                            // Если имя не заполнено, создаем временное
                            if (string.IsNullOrWhiteSpace(point.Name))
                            {
                                // A whitespace-only name field survives the split, becomes empty
                                // after Trim, and is replaced by a name built from the raw X text.
                                point.Name = $"Точка {parts[2]}";
                            }

                            _controlPoints.Add(point);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Логируем ошибку, но продолжаем обработку
                    Console.WriteLine($"Error processing line: {line}. Error: {ex.Message}");
                    // Parsing errors affect only the current line.
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes the text box content as is into a file chosen in the Coord_Systems folder; only
        /// an empty box is refused, so a status message in the box would be saved too.
        /// </summary>
        private void BtnSaveToFile_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_txtProjString.Text))
            {
                MessageBox.Show("Нет данных для сохранения!", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The folder is created under MainForm.appDataPath when missing, so the dialog always
            // opens on an existing directory.
            string coordSysDir = Path.Combine(MainForm.appDataPath, "Coord_Systems");

            // Создаем папку Coord_Systems, если ее нет
            if (!Directory.Exists(coordSysDir))
            {
                Directory.CreateDirectory(coordSysDir);
            }

            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                // Устанавливаем начальную директорию
                saveFileDialog.InitialDirectory = coordSysDir;
                saveFileDialog.Filter = "PROJ4 files (*.proj4)|*.proj4|All files (*.*)|*.*";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.DefaultExt = "proj4";
                saveFileDialog.AddExtension = true;
                saveFileDialog.Title = "Сохранить PROJ-строку как...";

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // WriteAllText overwrites an existing file of the same name; I/O errors
                        // are reported in a message box.
                        File.WriteAllText(saveFileDialog.FileName, _txtProjString.Text);
                        MessageBox.Show("Файл успешно сохранён!", "Успех",
                                      MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Ошибка при сохранении: {ex.Message}", "Ошибка",
                                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Defines the fifteen columns by name; other methods address cells by these names, so
        /// renaming a column here means changing every Cells["..."] lookup.
        /// </summary>
        private void InitializeDataGridView()
        {
            _dataGridViewPoints.Columns.Clear();

            AddColumn("Name", "Название", 120);
            AddColumn("Latitude", "Широта (°)", 100, "F8");
            AddColumn("Longitude", "Долгота (°)", 100, "F8");
            AddColumn("Altitude", "Высота (м)", 80, "F3");
            AddColumn("LocalX", "X (лок.)", 80, "F3");
            AddColumn("LocalY", "Y (лок.)", 80, "F3");
            AddColumn("LocalZ", "Z (лок.)", 80, "F3");

            // Чекбоксы
            _colUseXY = new DataGridViewCheckBoxColumn
            {
                HeaderText = "Исп. XY",
                Name = "UseXY",
                TrueValue = true,
                FalseValue = false,
                Width = 70,

            };
            _dataGridViewPoints.Columns.Add(_colUseXY);

            _colUseZ = new DataGridViewCheckBoxColumn
            {
                HeaderText = "Исп. Z",
                Name = "UseZ",
                TrueValue = true,
                FalseValue = false,
                Width = 70,

            };
            _dataGridViewPoints.Columns.Add(_colUseZ);

            // Результаты
            AddColumn("CalculatedX", "X пересч.", 90, "F3");
            AddColumn("CalculatedY", "Y пересч.", 90, "F3");
            AddColumn("CalculatedZ", "Z пересч.", 90, "F3");

            AddColumn("CorrectionX", "Поправка X", 90, "F4");
            AddColumn("CorrectionY", "Поправка Y", 90, "F4");
            AddColumn("CorrectionZ", "Поправка Z", 90, "F4");

            _dataGridViewPoints.ScrollBars = ScrollBars.Both;
            _dataGridViewPoints.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            _dataGridViewPoints.AllowUserToResizeColumns = true;
            // Full-row selection is what BtnDeletePoint_Click relies on when it reads
            // SelectedRows.
            _dataGridViewPoints.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            // The handler is attached here, after all columns exist.
            _dataGridViewPoints.CellValueChanged += DataGridViewPoints_CellValueChanged;
        }

        /// <summary>
        /// Sorting is turned off for every text column so that row order keeps matching list order.
        /// </summary>
        private void AddColumn(string name, string header, int width, string format = null)
        {
            var col = new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                Width = width,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            // The format affects only cells whose value is numeric; UpdateDataGridView passes
            // pre-formatted strings.
            if (!string.IsNullOrEmpty(format))
            {
                col.DefaultCellStyle.Format = format;

            }

            _dataGridViewPoints.Columns.Add(col);
        }

        /// <summary>
        /// Alternative layout with separate correction and corrected-value columns under the names
        /// dX, dY, dZ, X_corr, Y_corr, Z_corr.
        /// </summary>
        private void InitializeDataGridView1()
        {
            _dataGridViewPoints.Columns.Clear();
            _dataGridViewPoints.Columns.Add("Name", "Название");
            _dataGridViewPoints.Columns.Add("Latitude", "Широта (°)");
            _dataGridViewPoints.Columns.Add("Longitude", "Долгота (°)");
            _dataGridViewPoints.Columns.Add("Altitude", "Высота (м)");
            _dataGridViewPoints.Columns.Add("LocalX", "X (лок.)");
            _dataGridViewPoints.Columns.Add("LocalY", "Y (лок.)");
            _dataGridViewPoints.Columns.Add("LocalZ", "Z (лок.)");

            _colUseXY = new DataGridViewCheckBoxColumn { HeaderText = "Исп. XY", Name = "UseXY", TrueValue = true, FalseValue = false, Width = 60 };
            _dataGridViewPoints.Columns.Add(_colUseXY);

            _colUseZ = new DataGridViewCheckBoxColumn { HeaderText = "Исп. Z", Name = "UseZ", TrueValue = true, FalseValue = false, Width = 60 };
            _dataGridViewPoints.Columns.Add(_colUseZ);

            _dataGridViewPoints.Columns.Add("dX", "Поправка X (м)");
            _dataGridViewPoints.Columns.Add("dY", "Поправка Y (м)");
            _dataGridViewPoints.Columns.Add("dZ", "Поправка Z (м)");

            _dataGridViewPoints.ScrollBars = ScrollBars.Both;
            _dataGridViewPoints.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            _dataGridViewPoints.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            _dataGridViewPoints.Columns.Add("X_corr", "X (скорр.)");
            _dataGridViewPoints.Columns.Add("Y_corr", "Y (скорр.)");
            _dataGridViewPoints.Columns.Add("Z_corr", "Z (скорр.)");
            _dataGridViewPoints.Columns.Add("dX", "Поправка X");
            _dataGridViewPoints.Columns.Add("dY", "Поправка Y");
            _dataGridViewPoints.Columns.Add("dZ", "Поправка Z");

            _dataGridViewPoints.CellValueChanged += DataGridViewPoints_CellValueChanged;
        }

        /// <summary>
        /// Writes a single edited cell back into the point at the same index, parsing as manual
        /// input does, and then drops any fitted parameters.
        /// </summary>
        private void DataGridViewPoints_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header edits (row -1) and rows beyond the list, such as the new-row placeholder, are
            // ignored.
            if (e.RowIndex < 0 || e.RowIndex >= _controlPoints.Count) return;

            var row = _dataGridViewPoints.Rows[e.RowIndex];
            var point = _controlPoints[e.RowIndex];

            try
            {
                // Any column not named in the switch still reaches the reset below; a parse error
                // skips the reset and leaves the point's old value.
                switch (_dataGridViewPoints.Columns[e.ColumnIndex].Name)
                {
                    case "Name":
                        point.Name = row.Cells["Name"].Value?.ToString() ?? "";
                        break;
                    case "Latitude":
                        point.Latitude = ParseCoordinate(row.Cells["Latitude"].Value?.ToString() ?? "", "широты");
                        break;
                    case "Longitude":
                        point.Longitude = ParseCoordinate(row.Cells["Longitude"].Value?.ToString() ?? "", "долготы");
                        break;
                    case "Altitude":
                        point.Altitude = double.Parse(row.Cells["Altitude"].Value?.ToString() ?? "0");
                        break;
                    case "LocalX":
                        point.LocalX = double.Parse(row.Cells["LocalX"].Value?.ToString() ?? "0");
                        break;
                    case "LocalY":
                        point.LocalY = double.Parse(row.Cells["LocalY"].Value?.ToString() ?? "0");
                        break;
                    case "LocalZ":
                        point.LocalZ = double.Parse(row.Cells["LocalZ"].Value?.ToString() ?? "0");
                        break;
                    case "UseXY":
                        // The cell value is cast from a boxed bool; a null cell counts as checked.
                        point.UseInXY = (bool)(row.Cells["UseXY"].Value ?? true);
                        break;
                    case "UseZ":
                        point.UseInZ = (bool)(row.Cells["UseZ"].Value ?? true);
                        break;
                }

                // Сбрасываем предыдущие расчеты при изменении данных
                _affineParams = null;
                _heightParams = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка обновления точки: {ex.Message}", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Reads the seven helmert values back from a PROJ string into _helmertParams; a key that
        /// is absent gives 0.
        /// </summary>
        private void ParseHelmertParamsFromProjString(string projString)
        {
            // Splits on single spaces only, so values must not contain spaces.
            var parts = projString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            _helmertParams = new HelmertTransformParams
            {
                Tx = GetParamValue(parts, "+x="),
                Ty = GetParamValue(parts, "+y="),
                Tz = GetParamValue(parts, "+z="),
                Rx = GetParamValue(parts, "+rx="),
                Ry = GetParamValue(parts, "+ry="),
                Rz = GetParamValue(parts, "+rz="),
                Scale = GetParamValue(parts, "+s=")
            };
        }

        private double GetParamValue(string[] parts, string prefix)
        {
            // "+x=" matches only a token that begins with those three characters, so "+xoff=..."
            // does not match it.
            var param = parts.FirstOrDefault(p => p.StartsWith(prefix));
            if (param == null) return 0;

            // Parsed with the invariant culture, matching the format used by
            // CalculateFull7ParamTransformation; "+rx=0.00000123" gives 1.23e-6.
            return double.Parse(param.Substring(prefix.Length), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Main calculation: grid edits are saved into the list, then either the seven-parameter
        /// branch or the affine and height branch fills the PROJ box and the grid; any exception
        /// ends the whole run with one message box.
        /// </summary>
        private void BtnCalculate_Click(object sender, EventArgs e)
        {
            try
            {
                // 1. Сначала сохраняем все введенные вручную решения
                SaveLocalCoordinates();

                // Fewer than three points stop here; with exactly three the affine branch
                // continues, but CalculateEnhancedAffineTransformation throws and the catch below
                // reports it.
                if (_controlPoints.Count < 3)
                {
                    MessageBox.Show("Для точного расчета нужно минимум 4 точки", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // After the Helmert block runs, the method returns, so the affine and height steps
                // do not overwrite the text box with their own result.
                if (_cmbTransformationType.SelectedIndex == 2) // 7-параметра
                {
                    // Clearing the plan and height fits makes RecalculateCoordinates use the
                    // projected values unchanged.
                    _affineParams = null;
                    _heightParams = null;
                    _txtProjString.Text = CalculateFull7ParamTransformation();
                    // _helmertParams is taken back from the formatted text, so it carries the
                    // rounded values (F4 shifts, F8 rotations, F2 scale).
                    ParseHelmertParamsFromProjString(_txtProjString.Text);
                    RecalculateCoordinates();
                    UpdateDataGridViewWithCorrections();
                    return;
                }
                // 2. Улучшенные алгоритмы расчета
                _affineParams = CalculateEnhancedAffineTransformation();
                // Both fits project points through the current text box string, so the base
                // projection must be in the box at this point.
                _heightParams = CalculateEnhancedHeightTransformation();

                // 3. Итеративное уточнение
                RecalculateCoordinates();
                // AnalyzeControlPoints reads the corrections produced by the
                // RecalculateCoordinates call just before it.
                AnalyzeControlPoints();
                IterativeRefinement();

                // 4. Генерация улучшенной PROJ-строки
                _txtProjString.Text = GenerateEnhancedProjString();

                // 5. Финишная проверка
                RecalculateCoordinates();
                // This runs after the box holds the generated string, so the final calculated
                // values come from projecting through that string, not the one used for fitting.
                UpdateDataGridViewWithCorrections();

                // 6. Вывод результатов
                double rmse = CalculateRMSE();
                MessageBox.Show($"Преобразование успешно рассчитано\nСреднеквадратичная ошибка: {rmse:F3} м",
                               "Результат", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка расчета: {ex.Message}", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Same linearised seven-parameter system as CalculateHelmertTransformation, written to an
        /// invariant-culture helmert string with fixed decimals.
        /// </summary>
        private string CalculateFull7ParamTransformation()
        {
            if (_controlPoints.Count < 3)
                throw new Exception("Для 7-параметрического преобразования нужно минимум 3 точки");

            // Преобразуем все точки в ECEF
            var ecefPoints = _controlPoints.Select(p =>
            {
                // Each local point is kept together with its ECEF coordinates so row i of the
                // system and point i stay aligned.
                var ecef = Wgs84ToEcef(p.Latitude, p.Longitude, p.Altitude);
                return new { ECEF = ecef, Local = p };
            }).ToList();

            // Формируем систему линейных уравнений
            var A = Matrix<double>.Build.Dense(ecefPoints.Count * 3, 7);
            var L = Vector<double>.Build.Dense(ecefPoints.Count * 3);

            for (int i = 0; i < ecefPoints.Count; i++)
            {
                // Rows are filled in the same pattern as CalculateHelmertTransformation: three per
                // point, seven unknowns.
                var (X, Y, Z) = ecefPoints[i].ECEF;
                var point = ecefPoints[i].Local;

                // Уравнения для X
                A[3 * i, 0] = 1;     // Tx
                A[3 * i, 1] = 0;     // Ty
                A[3 * i, 2] = 0;     // Tz
                A[3 * i, 3] = 0;     // Rx (малые углы)
                A[3 * i, 4] = -Z;    // Ry
                A[3 * i, 5] = Y;     // Rz
                A[3 * i, 6] = X;     // Scale
                L[3 * i] = point.LocalX;

                // Уравнения для Y
                A[3 * i + 1, 0] = 0;
                A[3 * i + 1, 1] = 1;
                A[3 * i + 1, 2] = 0;
                A[3 * i + 1, 3] = Z;
                A[3 * i + 1, 4] = 0;
                A[3 * i + 1, 5] = -X;
                A[3 * i + 1, 6] = Y;
                L[3 * i + 1] = point.LocalY;

                // Уравнения для Z
                A[3 * i + 2, 0] = 0;
                A[3 * i + 2, 1] = 0;
                A[3 * i + 2, 2] = 1;
                A[3 * i + 2, 3] = -Y;
                A[3 * i + 2, 4] = X;
                A[3 * i + 2, 5] = 0;
                A[3 * i + 2, 6] = Z;
                L[3 * i + 2] = point.LocalZ;
            }

            // Решаем систему методом наименьших квадратов
            var parameters = (A.Transpose() * A).Inverse() * A.Transpose() * L;

            // Формируем PROJ-строку
            return string.Format(CultureInfo.InvariantCulture,
                  "+proj=helmert " +
                  "+ellps=WGS84 " +
                  "+x={0:F4} " +
                  "+y={1:F4} " +
                  "+z={2:F4} " +
                  "+rx={3:F8} " +
                  "+ry={4:F8} " +
                  "+rz={5:F8} " +
                  "+s={6:F2}",
                  parameters[0], parameters[1], parameters[2],
                  parameters[3], parameters[4], parameters[5],
                  (parameters[6] - 1) * 1e6);
        }

        /// <summary>
        /// Applies the stored parameters: WGS84 to ECEF, then translation plus scale times rotated
        /// coordinates, with the rotation terms matching the coefficients used in fitting. Scale is
        /// in parts per million, so Scale = 2.5 gives a factor of 1.0000025.
        /// </summary>
        public (double x, double y, double z) Apply7ParamTransformation(double lat, double lon, double alt)
        {
            if (_helmertParams == null)
                throw new InvalidOperationException("Параметры преобразования не рассчитаны");

            // The same conversion used when fitting, so fit and apply work in one coordinate
            // frame.
            var (X, Y, Z) = Wgs84ToEcef(lat, lon, alt);

            // Применяем 7-параметрическое преобразование
            double x = _helmertParams.Tx + (1 + _helmertParams.Scale * 1e-6) *
                      (X + _helmertParams.Rz * Y - _helmertParams.Ry * Z);

            double y = _helmertParams.Ty + (1 + _helmertParams.Scale * 1e-6) *
                      (-_helmertParams.Rz * X + Y + _helmertParams.Rx * Z);

            double z = _helmertParams.Tz + (1 + _helmertParams.Scale * 1e-6) *
                      (_helmertParams.Ry * X - _helmertParams.Rx * Y + Z);

            return (x, y, z);
        }
        /// <summary>
        /// Alternative calculate handler: needs two points and a PROJ string that passes
        /// ValidateProjString, then fits according to the selected transformation type.
        /// </summary>
        private void BtnCalculate_Click3(object sender, EventArgs e)
        {
            try
            {
                if (_controlPoints.Count < 2)
                {
                    MessageBox.Show("Для расчета нужно минимум 2 точки", "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Проверяем целевую PROJ-строку
                if (!ValidateProjString(_txtProjString.Text))
                {
                    MessageBox.Show("Некорректная PROJ-строка целевой проекции", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Index 2 fits the Helmert parameters and replaces the box with their string.
                if (_cmbTransformationType.SelectedIndex == 2) // Хелмерт 3D
                {
                    _helmertParams = CalculateHelmertTransformation(_controlPoints);
                    _txtProjString.Text = GenerateHelmertProjString(_helmertParams);
                }
                else if (_cmbTransformationType.SelectedIndex == 1) // Аффинная 2D
                {
                }
                else // UTM (упрощенная)
                {
                    // Index 0 fits the affine model on projected coordinates and the linear height
                    // model, then writes the base string with appended keys.
                    _affineParams = CalculateAffineTransformationWithDotSpatial();
                    _heightParams = CalculateHeightTransformation(_controlPoints);
                    _txtProjString.Text = GenerateFullProjString();
                    RecalculateCoordinates();
                    UpdateDataGridViewWithCorrections();

                    MessageBox.Show("Преобразование успешно рассчитано!", "Готово",
                                  MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                UpdateDataGridViewWithCorrections();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка расчета: {ex.Message}", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same computation as Apply7ParamTransformation: ECEF conversion, then translation plus
        /// ppm scale times the small-angle rotated coordinates.
        /// </summary>
        public (double x, double y, double z) ApplyHelmertTransformation(double lat, double lon, double alt)
        {
            if (_helmertParams == null)
                throw new InvalidOperationException("Параметры преобразования не рассчитаны");

            // Преобразуем WGS84 в ECEF
            var (X, Y, Z) = Wgs84ToEcef(lat, lon, alt);

            // Применяем 7-параметрическое преобразование
            double x = _helmertParams.Tx + (1 + _helmertParams.Scale * 1e-6) *
                      (X + _helmertParams.Rz * Y - _helmertParams.Ry * Z);

            double y = _helmertParams.Ty + (1 + _helmertParams.Scale * 1e-6) *
                      (-_helmertParams.Rz * X + Y + _helmertParams.Rx * Z);

            double z = _helmertParams.Tz + (1 + _helmertParams.Scale * 1e-6) *
                      (_helmertParams.Ry * X - _helmertParams.Rx * Y + Z);

            return (x, y, z);
        }
        private void SaveLocalCoordinates1()
        {
            foreach (DataGridViewRow row in _dataGridViewPoints.Rows)
            {
                if (row.IsNewRow || row.Cells["Name"].Value == null) continue;

                string name = row.Cells["Name"].Value.ToString();
                var point = _controlPoints.FirstOrDefault(p => p.Name == name);
                if (point != null)
                {
                    point.LocalX = Convert.ToDouble(row.Cells["LocalX"].Value);
                    point.LocalY = Convert.ToDouble(row.Cells["LocalY"].Value);
                    point.LocalZ = Convert.ToDouble(row.Cells["LocalZ"].Value);
                }
            }
        }

        /// <summary>
        /// Pushes every named grid row back into the list, matched by name; a name with no point
        /// creates one, and rows with duplicate names all write into the first matching point.
        /// </summary>
        private void SaveLocalCoordinates()
        {
            foreach (DataGridViewRow row in _dataGridViewPoints.Rows)
            {
                if (row.IsNewRow || row.Cells["Name"].Value == null) continue;

                string name = row.Cells["Name"].Value.ToString();
                var point = _controlPoints.FirstOrDefault(p => p.Name == name);

                // A point created here is appended to the list, so list order and grid order can
                // diverge until the next rebuild.
                if (point == null)
                {
                    // Создаем новую точку, если не найдена
                    point = new ControlPoint { Name = name };
                    _controlPoints.Add(point);
                }

                // Fields are assigned one by one, so a failing field leaves the earlier ones
                // updated; the error is shown and the loop goes on. Re-parsing displayed strings
                // rounds values, e.g. local X 12.34567 shown as "12.346" comes back as 12.346.
                try
                {
                    // Обновляем координаты точки
                    point.Latitude = ParseCoordinate(row.Cells["Latitude"].Value?.ToString() ?? "", "широты");
                    point.Longitude = ParseCoordinate(row.Cells["Longitude"].Value?.ToString() ?? "", "долготы");
                    point.Altitude = double.Parse(row.Cells["Altitude"].Value?.ToString() ?? "0");
                    point.LocalX = double.Parse(row.Cells["LocalX"].Value?.ToString() ?? "0");
                    point.LocalY = double.Parse(row.Cells["LocalY"].Value?.ToString() ?? "0");
                    point.LocalZ = double.Parse(row.Cells["LocalZ"].Value?.ToString() ?? "0");
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Ошибка в данных точки {name}: {ex.Message}", "Ошибка",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Pairs rows and points by index and writes residuals of the affine model applied to
        /// projected coordinates into the dX, dY, dZ columns that InitializeDataGridView1 creates.
        /// </summary>
        private void UpdateDataGridViewWithCorrections1()
        {
            if (_affineParams == null || _heightParams == null) return;

            for (int i = 0; i < _controlPoints.Count && i < _dataGridViewPoints.Rows.Count; i++)
            {
                var point = _controlPoints[i];
                var row = _dataGridViewPoints.Rows[i];

                // Рассчитываем прогнозные координаты
                var (calcX, calcY, _) = Wgs84ToLocalProjection(point.Latitude, point.Longitude, point.Altitude, _txtProjString.Text);

                // Вычисляем расхождения
                double dX = _affineParams.A * calcX + _affineParams.B * calcY + _affineParams.C - point.LocalX;
                // Residuals are model minus measurement, in the same sense as
                // CalculateCorrectionX.
                double dY = _affineParams.D * calcX + _affineParams.E * calcY + _affineParams.F - point.LocalY;
                double dZ = _heightParams.K * point.Altitude + _heightParams.M - point.LocalZ;

                // Отображаем
                row.Cells["dX"].Value = dX.ToString("F4");
                row.Cells["dY"].Value = dY.ToString("F4");
                row.Cells["dZ"].Value = dZ.ToString("F4");
            }
        }

        /// <summary>
        /// Refreshes the calculated and correction cells of each named row from the matching point
        /// and marks rows with large plan residuals.
        /// </summary>
        private void UpdateDataGridViewWithCorrections()
        {
            foreach (DataGridViewRow row in _dataGridViewPoints.Rows)
            {
                if (row.IsNewRow || row.Cells["Name"].Value == null) continue;

                // Matching is by name, so rows whose name was changed without saving back find no
                // point and are skipped.
                var point = _controlPoints.FirstOrDefault(p => p.Name == row.Cells["Name"].Value.ToString());
                if (point == null) continue;

                // Обновляем отображение всех данных
                row.Cells["CalculatedX"].Value = point.CalculatedX.ToString("F3");
                row.Cells["CalculatedY"].Value = point.CalculatedY.ToString("F3");
                row.Cells["CalculatedZ"].Value = point.CalculatedZ.ToString("F3");
                row.Cells["CorrectionX"].Value = point.CorrectionX.ToString("F4");
                row.Cells["CorrectionY"].Value = point.CorrectionY.ToString("F4");
                row.Cells["CorrectionZ"].Value = point.CorrectionZ.ToString("F4");

                // Выделяем выбросы
                if (Math.Abs(point.CorrectionX) > 0.1 || Math.Abs(point.CorrectionY) > 0.1)
                {
                    // Highlighted when |CorrectionX| or |CorrectionY| exceeds 0.1; 0.12 and 0.0
                    // turns yellow, 0.08 and 0.05 resets to the default colour. Height is not
                    // checked.
                    row.DefaultCellStyle.BackColor = Color.LightYellow;
                }
                else
                {
                    row.DefaultCellStyle.BackColor = Color.Empty;
                }
            }
        }

        /// <summary>
        /// Rebuilds all rows in one pass with calculated and correction values, highlighting points
        /// above the same 0.1 plan limit; the rows are new, so no colour needs resetting.
        /// </summary>
        private void UpdateDataGridViewWithCorrections2()
        {
            _dataGridViewPoints.Rows.Clear();

            foreach (var point in _controlPoints)
            {
                int rowIndex = _dataGridViewPoints.Rows.Add(
                    point.Name,
                    point.Latitude.ToString("F8"),
                    point.Longitude.ToString("F8"),
                    point.Altitude.ToString("F3"),
                    point.LocalX.ToString("F3"),
                    point.LocalY.ToString("F3"),
                    point.LocalZ.ToString("F3"),
                    point.CalculatedX.ToString("F3"),
                    point.CalculatedY.ToString("F3"),
                    point.CalculatedZ.ToString("F3"),
                    point.CorrectionX.ToString("F4"),
                    point.CorrectionY.ToString("F4"),
                    point.CorrectionZ.ToString("F4")
                );

                // Выделяем точки с большими расхождениями
                if (Math.Abs(point.CorrectionX) > 0.1 || Math.Abs(point.CorrectionY) > 0.1)
                    _dataGridViewPoints.Rows[rowIndex].DefaultCellStyle.BackColor = Color.LightYellow;
            }
        }

        /// <summary>
        /// Projects each named point through the text box string and stores local minus projected
        /// as the point's correction, then shows it in the dX, dY, dZ columns.
        /// </summary>
        private void UpdateDataGridViewWithCorrections3()
        {
            if (string.IsNullOrEmpty(_txtProjString.Text))
            {
                MessageBox.Show("Не задана целевая система координат", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                var projString = _txtProjString.Text;

                foreach (DataGridViewRow row in _dataGridViewPoints.Rows)
                {
                    if (row.IsNewRow || row.Cells["Name"].Value == null) continue;

                    var point = _controlPoints.FirstOrDefault(p => p.Name == row.Cells["Name"].Value.ToString());
                    if (point == null) continue;

                    var (calcX, calcY, calcZ) = Wgs84ToLocalProjection(point.Latitude, point.Longitude, point.Altitude, projString);

                    // The sign here is measurement minus projection, the reverse of
                    // CalculateCorrectionX.
                    point.CorrectionX = point.LocalX - calcX;
                    point.CorrectionY = point.LocalY - calcY;
                    point.CorrectionZ = point.LocalZ - calcZ;

                    row.Cells["dX"].Value = point.CorrectionX.ToString("F4");
                    row.Cells["dY"].Value = point.CorrectionY.ToString("F4");
                    row.Cells["dZ"].Value = point.CorrectionZ.ToString("F4");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка при расчете поправок: {ex.Message}", "Ошибка",
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Accepts a PROJ string when it parses and sends three fixed longitude/latitude test pairs
        /// (the middle one is 0, 0) to coordinates no larger than 20,000,000 in absolute value; any
        /// exception counts as invalid.
        /// </summary>
        private bool ValidateProjString(string projString)
        {
            if (string.IsNullOrWhiteSpace(projString))
                return false;

            try
            {
                var wgs84 = ProjectionInfo.FromEpsgCode(4326);
                var testProj = ProjectionInfo.FromProj4String(projString);

                // Проверяем преобразование в нескольких контрольных точках
                double[][] testPoints = new[] {
                  new[] {39.764361, 43.594515},
                  new double[2],
                  new[] {-73.935242, 40.73061}
                  };

                // Each test pair is copied into a fresh array, so the reprojection never alters
                // testPoints.
                foreach (var testPoint in testPoints)
                {
                    double[] points = { testPoint[0], testPoint[1] };
                    double[] alts = { 0 };

                    // The test uses height 0 and converts in place.
                    Reproject.ReprojectPoints(points, alts, wgs84, testProj, 0, 1);

                    // Проверяем разумность координат
                    if (Math.Abs(points[0]) > 20000000 || Math.Abs(points[1]) > 20000000)
                        return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the grid with formatted source values and both check boxes on; when both
        /// parameter sets exist, per-point corrections are evaluated according to those check
        /// boxes.
        /// </summary>
        private void UpdateResultsTable()
        {
            _dataGridViewPoints.Rows.Clear();

            foreach (var point in _controlPoints)
            {
                int rowIndex = _dataGridViewPoints.Rows.Add(
                    point.Name,
                    point.Latitude.ToString("F8"),
                    point.Longitude.ToString("F8"),
                    point.Altitude.ToString("F3"),
                    point.LocalX.ToString("F3"),
                    point.LocalY.ToString("F3"),
                    point.LocalZ.ToString("F3")
                );

                _dataGridViewPoints.Rows[rowIndex].Cells["UseXY"].Value = true;
                _dataGridViewPoints.Rows[rowIndex].Cells["UseZ"].Value = true;

                // Рассчитываем поправки
                if (_affineParams != null && _heightParams != null)
                {
                    // As in ApplyCorrectionsAndShowResults, a missing or non-bool check value
                    // counts as true.
                    bool useXY = (_dataGridViewPoints.Rows[rowIndex].Cells["UseXY"].Value as bool? ?? true);
                    bool useZ = (_dataGridViewPoints.Rows[rowIndex].Cells["UseZ"].Value as bool? ?? true);

                    double correctionX = useXY ? CalculateCorrectionX(point) : 0;
                    double correctionY = useXY ? CalculateCorrectionY(point) : 0;
                    double correctionZ = useZ ? CalculateCorrectionZ(point) : 0;
                }
            }
        }

        /// <summary>
        /// Fits the linearised seven-parameter model on ECEF coordinates of the given points and
        /// returns the values as a parameter object instead of a string.
        /// </summary>
        private HelmertTransformParams CalculateHelmertTransformation(List<ControlPoint> points)
        {
            if (points.Count < 3)
                throw new Exception("Для 3D преобразования нужно минимум 3 точки");

            // Преобразуем все точки в ECEF (геоцентрические координаты)
            var ecefPoints = points.Select(p => Wgs84ToEcef(p.Latitude, p.Longitude, p.Altitude)).ToList();

            // Формируем систему линейных уравнений
            var A = Matrix<double>.Build.Dense(points.Count * 3, 7);
            var B = Vector<double>.Build.Dense(points.Count * 3);

            for (int i = 0; i < points.Count; i++)
            {
                var (X, Y, Z) = ecefPoints[i];
                var point = points[i];

                // Уравнения для X
                A[3 * i, 0] = 1;     // Tx
                A[3 * i, 1] = 0;     // Ty
                A[3 * i, 2] = 0;     // Tz
                A[3 * i, 3] = 0;     // Rx (малые углы)
                A[3 * i, 4] = -Z;    // Ry
                A[3 * i, 5] = Y;     // Rz
                A[3 * i, 6] = X;     // Scale
                B[3 * i] = point.LocalX;

                // Уравнения для Y
                A[3 * i + 1, 0] = 0;
                A[3 * i + 1, 1] = 1;
                A[3 * i + 1, 2] = 0;
                A[3 * i + 1, 3] = Z;
                A[3 * i + 1, 4] = 0;
                A[3 * i + 1, 5] = -X;
                A[3 * i + 1, 6] = Y;
                B[3 * i + 1] = point.LocalY;

                // Уравнения для Z
                A[3 * i + 2, 0] = 0;
                A[3 * i + 2, 1] = 0;
                A[3 * i + 2, 2] = 1;
                A[3 * i + 2, 3] = -Y;
                A[3 * i + 2, 4] = X;
                A[3 * i + 2, 5] = 0;
                A[3 * i + 2, 6] = Z;
                B[3 * i + 2] = point.LocalZ;
            }

            // Решаем систему методом наименьших квадратов
            var X_params = (A.Transpose() * A).Inverse() * A.Transpose() * B;

            // Scale is stored as the solved coefficient times 1e6, and the Apply methods multiply
            // it back by 1e-6.
            return new HelmertTransformParams
            {
                Tx = X_params[0],
                Ty = X_params[1],
                Tz = X_params[2],
                Rx = X_params[3], // В радианах
                Ry = X_params[4],
                Rz = X_params[5],
                Scale = X_params[6] * 1e6 // Масштабный фактор
            };
        }

        /// <summary>
        /// Writes the seven values with fixed decimals: four for shifts, eight for rotations, two
        /// for scale.
        /// </summary>
        private string GenerateHelmertProjString(HelmertTransformParams p)
        {
            return $"+proj=helmert +x={p.Tx:F4} +y={p.Ty:F4} +z={p.Tz:F4} " +
                   $"+rx={p.Rx:F8} +ry={p.Ry:F8} +rz={p.Rz:F8} +s={p.Scale:F2}";
        }

        /// <summary>
        /// Projects every point through the text box string and stores the modelled local
        /// coordinates, then lets the point refresh its corrections; an exception from projection
        /// stops the loop at that point.
        /// </summary>
        private void RecalculateCoordinates()
        {
            // An empty box leaves all points untouched.
            if (string.IsNullOrEmpty(_txtProjString.Text)) return;

            string projString = _txtProjString.Text;

            foreach (var point in _controlPoints)
            {
                // Рассчитываем прогнозные координаты
                var (calcX, calcY, calcZ) = Wgs84ToLocalProjection(
                    point.Latitude, point.Longitude, point.Altitude, projString);

                // Example: A = 1, B = 0, C = 10, D = 0, E = 1, F = -5 and projected (1000, 2000)
                // give calculated (1010, 1995).
                point.CalculatedX = _affineParams != null ? _affineParams.A * calcX + _affineParams.B * calcY + _affineParams.C : calcX;
                // The calculated values are the base projection of the GNSS point with the fitted
                // affine and height parameters applied when they are present.
                point.CalculatedY = _affineParams != null ? _affineParams.D * calcX + _affineParams.E * calcY + _affineParams.F : calcY;
                // With height parameters the projected height is ignored and the quadratic in
                // altitude is used; K2 = 0, K = 1, M = -10 and altitude 150 give 140.
                point.CalculatedZ = _heightParams != null ? _heightParams.K2 * point.Altitude * point.Altitude + _heightParams.K * point.Altitude + _heightParams.M : calcZ;

                // Calculated values are set before this call.
                point.UpdateCorrections();
            }
        }

        #region ИНТЕГРИРОВАННЫЕ УЛУЧШЕНИЯ В СУЩЕСТВУЮЩИЙ КОД
        /// <summary>
        /// Weighted least-squares affine fit on projected coordinates: X = (AᵀPA)⁻¹AᵀPL with P
        /// diagonal, both rows of a point sharing one weight from CalculatePointWeights. Needs at
        /// least four points.
        /// </summary>
        private AffineTransformParams CalculateEnhancedAffineTransformation()
        {
            if (_controlPoints.Count < 4)
                throw new Exception("Для точной трансформации нужно минимум 4 точки");

            // Весовые коэффициенты (учет расстояния между точками)
            double[] weights = CalculatePointWeights();

            // Матрицы для взвешенного МНК
            var A = Matrix<double>.Build.Dense(_controlPoints.Count * 2, 6);
            var L = Vector<double>.Build.Dense(_controlPoints.Count * 2);
            // The diagonal starts at 0 and every entry is then set in the loop, since each point
            // fills both of its rows.
            var P = Matrix<double>.Build.DenseDiagonal(_controlPoints.Count * 2, _controlPoints.Count * 2, 0);

            for (int i = 0; i < _controlPoints.Count; i++)
            {
                var point = _controlPoints[i];
                var (projX, projY, _) = Wgs84ToLocalProjection(
                    point.Latitude, point.Longitude, point.Altitude,
                    _txtProjString.Text);

                // Заполняем матрицу A и вектор L
                A[2 * i, 0] = projX;
                A[2 * i, 1] = projY;
                A[2 * i, 2] = 1;
                L[2 * i] = point.LocalX;
                P[2 * i, 2 * i] = weights[i];

                A[2 * i + 1, 3] = projX;
                A[2 * i + 1, 4] = projY;
                A[2 * i + 1, 5] = 1;
                L[2 * i + 1] = point.LocalY;
                P[2 * i + 1, 2 * i + 1] = weights[i];
            }

            // Решаем взвешенную систему
            var At = A.Transpose() * P;
            // At already holds AᵀP, so this is the weighted normal-equation solution.
            var X = (At * A).Inverse() * At * L;

            return new AffineTransformParams
            {
                A = X[0], B = X[1], C = X[2],
                D = X[3], E = X[4], F = X[5]
            };
        }

        /// <summary>
        /// Weight 1 / (1 + d / 1000), with d the plan distance of the local XY from the mean local
        /// position: d = 0 gives 1, 1000 gives 0.5 and 3000 gives 0.25.
        /// </summary>
        private double[] CalculatePointWeights()
        {
            double[] weights = new double[_controlPoints.Count];
            var (centerX, centerY) = CalculateGeometricCenter();

            for (int i = 0; i < _controlPoints.Count; i++)
            {
                var point = _controlPoints[i];
                double distance = Math.Sqrt(
                    Math.Pow(point.LocalX - centerX, 2) +
                    Math.Pow(point.LocalY - centerY, 2));

                // Обратная зависимость от расстояния
                weights[i] = 1 / (1 + distance / 1000); // 1км - базовое расстояние
            }

            return weights;
        }

        /// <summary>
        /// Fits LocalZ = K2·h² + K·h + M by least squares on altitude h; three points give an exact
        /// fit. Example: h = 0, 10, 20 with Z = 5, 15, 25 gives K2 = 0, K = 1, M = 5.
        /// </summary>
        private HeightTransformParams CalculateEnhancedHeightTransformation()
        {
            if (_controlPoints.Count < 3)
                throw new ArgumentException("Для точного расчета высот нужно минимум 3 точки");

            // Улучшенная модель высот с нелинейной составляющей
            var A = Matrix<double>.Build.Dense(_controlPoints.Count, 3);
            var B = Vector<double>.Build.Dense(_controlPoints.Count);

            for (int i = 0; i < _controlPoints.Count; i++)
            {
                var point = _controlPoints[i];
                // Column order is h², h, 1, so the solution comes back as K2, K, M and is mapped
                // accordingly below.
                A[i, 0] = point.Altitude * point.Altitude;
                A[i, 1] = point.Altitude;
                A[i, 2] = 1;
                B[i] = point.LocalZ;
            }

            // Normal-equation solution with one unknown per column.
            var X = (A.Transpose() * A).Inverse() * A.Transpose() * B;

            return new HeightTransformParams
            {
                K = X[1],
                M = X[2],
                K2 = X[0]
            };
        }

        /// <summary>
        /// Starts from the text box content, removes keys written by earlier runs and appends the
        /// current values in invariant culture; the output feeds back into the box and into later
        /// projections.
        /// </summary>
        private string GenerateEnhancedProjString()
        {
            var sb = new StringBuilder(_txtProjString.Text);

            // Удаляем старые параметры трансформации
            sb = RemoveExistingParams(sb);

            // Добавляем аффинные параметры
            if (_affineParams != null)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, " +xoff={0:F6} +yoff={1:F6}", _affineParams.C, _affineParams.F));
                sb.Append(string.Format(CultureInfo.InvariantCulture, " +sxx={0:F9} +sxy={1:F9}", _affineParams.A, _affineParams.B));
                sb.Append(string.Format(CultureInfo.InvariantCulture, " +syx={0:F9} +syy={1:F9}", _affineParams.D, _affineParams.E));
            }

            // Добавляем высотные параметры
            if (_heightParams != null)
            {
                sb.Append($" +geoidgrids=egm08_25.gtx");
                sb.Append(string.Format(CultureInfo.InvariantCulture, " +vto_meter={0:F8}", _heightParams.K));
                // K2 is appended only when non-zero, while the height offset M is not written.
                if (_heightParams.K2 != 0)
                    sb.Append(string.Format(CultureInfo.InvariantCulture, " +vto_meter2={0:F12}", _heightParams.K2));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Flags each point as an outlier when its X or Y correction lies more than three standard
        /// deviations from the mean, using corrections from the last RecalculateCoordinates. The
        /// deviation is computed from X corrections only and applied to both axes.
        /// </summary>
        public void AnalyzeControlPoints()
        {
            if (_controlPoints.Count < 2) return;

            double avgDx = _controlPoints.Average(p => p.CorrectionX);
            double avgDy = _controlPoints.Average(p => p.CorrectionY);
            // Population standard deviation of X; if all X corrections are equal it is 0, and any
            // point with a Y correction off the mean is flagged.
            double stdDev = Math.Sqrt(_controlPoints.Average(p => Math.Pow(p.CorrectionX - avgDx, 2)));

            foreach (var point in _controlPoints)
            {
                // Example: mean X correction 0.01 and stdDev 0.02 flag a point with X correction
                // 0.08, since 0.07 > 0.06.
                point.IsOutlier = Math.Abs(point.CorrectionX - avgDx) > 3 * stdDev ||
                                 Math.Abs(point.CorrectionY - avgDy) > 3 * stdDev;
            }
        }

        /// <summary>
        /// Refits both models up to maxIterations times, recomputing coordinates and RMSE each
        /// time; the parameters left in the fields are those of the last fit.
        /// </summary>
        public void IterativeRefinement(int maxIterations = 5)
        {
            double prevRMSE = double.MaxValue;

            for (int iter = 0; iter < maxIterations; iter++)
            {
                // Пересчитываем параметры
                _affineParams = CalculateEnhancedAffineTransformation();
                _heightParams = CalculateEnhancedHeightTransformation();

                // Проверяем сходимость
                RecalculateCoordinates();
                double currentRMSE = CalculateRMSE();

                // Stops when RMSE improves by less than 0.01 (for example 0.050 then 0.045); the
                // first pass never stops here, because prevRMSE starts at double.MaxValue.
                if (prevRMSE - currentRMSE < 0.01) // 1 см
                    break;

                prevRMSE = currentRMSE;
            }
        }


        #endregion
    }
    #endregion
}
