/*
 * Part of the Survey class that links GPS readings, survey geometry and CAD drawing control. GPS
 * fix data is turned into status text and error figures on the main form. Pure math helpers turn
 * coordinate pairs or station observations into distances, directions and new points. The view
 * methods drive _autocadService and keep the _is3DView flag and the form's 3D checkbox in step.
 * Most drawing and file commands first call kill_map while mapflag is set, so map objects, local
 * point lists and stake-out flags are cleared before the drawing changes.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace TelteVio
{
    public partial class Survey
    {
        /// <summary>
        /// Builds the status text from the fix quality code and satellite count, and shows
        /// horizontal and height errors to three decimals. Any code not listed, such as 0 or 3,
        /// gives "Unknown" with no count.
        /// </summary>
        private void UpdateStatusLabel(GpsData gpsData)
        {
            string statusText = string.Empty;
            switch (gpsData.Quality)
            {
                case 1:
                    statusText = "GPS: " + gpsData.Sats.ToString();
                    break;
                case 2:
                    statusText = "DGPS: " + gpsData.Sats.ToString();
                    break;
                case 4:
                    statusText = "FIX: " + gpsData.Sats.ToString();
                    break;
                case 5:
                    statusText = "Float: " + gpsData.Sats.ToString();
                    break;
                case 6:
                    statusText = "Estimated" + gpsData.Sats.ToString();
                    break;
                case 7:
                    statusText = "Manual Input Mode" + gpsData.Sats.ToString();
                    break;
                case 8:
                    statusText = "Simulation" + gpsData.Sats.ToString();
                    break;
                case 9:
                    statusText = "WAAS" + gpsData.Sats.ToString();
                    break;
                case 16:
                    statusText = "PConv" + gpsData.Sats.ToString();
                    break;
                case 15:
                    statusText = "PFix" + gpsData.Sats.ToString();
                    break;
                default:
                    statusText = "Unknown";
                    break;
            }

            string heightErrorString = gpsData.HeightError.ToString("F3");
            // Horizontal error is the root of the summed squared latitude and longitude errors;
            // for example 0.003 and 0.004 give 0.005, shown as "0.005".
            double combinedError = Math.Sqrt(Math.Pow(gpsData.LatitudeError, 2) + Math.Pow(gpsData.LongitudeError, 2));
            string combinedErrorString = combinedError.ToString("F3");

            // The strings are built on the calling thread, and Invoke then sets the labels on the
            // form's UI thread, waiting until that is done.
            this.mainForm.Invoke((MethodInvoker)(() =>
            {
                this.mainForm.lblStatus.Text = statusText;
                this.mainForm.label19.Text = combinedErrorString;
                this.mainForm.label20.Text = heightErrorString;
            }));
        }
        /// <summary>
        /// Resets the stake-out and distance flags on the form and in Survey and empties the local
        /// X/Y/Z lists, but does not remove drawing objects or coordinate lists as kill_map does.
        /// </summary>
        public async Task kill_map1()
        {
            mainForm.coomand_dist = 0;
            mainForm.mapflag = false;
            SurvFlag = false;
            mapflag = false;
            mainForm.stake_point_flag = false;
            mainForm.stake_line_flag = false;
            mainForm.stake_plan_flag = false;
            mainForm.stake_plan3point_flag = false;

            localXValues.Clear();
            localYValues.Clear();
            localZValues.Clear();

            await Task.Run(() =>
            {
                // Both distance labels get double.MaxValue, and then the stake-out labels are
                // hidden.
                mainForm.Label10_update(double.MaxValue);
                mainForm.Label18_update(double.MaxValue);

                mainForm.label3_Visible(false);
                mainForm.label7_Visible(false);
                mainForm.Label18_Visible(false);
                mainForm.Label10_Visible(false);
                mainForm.label21_Visible(false);
                mainForm.label22_Visible(false);
                mainForm.label23_Visible(false);
            });
        }
        /// <summary>
        /// Full reset of the map: drawing objects, local lists, coordinate lists, stake point,
        /// previous position and angle, then the form's flags and labels.
        /// </summary>
        public async Task kill_map()
        {
            Console.WriteLine("=== ПОЛНАЯ ОЧИСТКА КАРТЫ ===");

            // Сбрасываем состояние Survey
            mapflag = false;

            // Удаляем ВСЕ графические объекты из чертежа
            await ClearAllMapObjects();

            // Очищаем локальные данные в Survey
            localXValues.Clear();
            localYValues.Clear();
            localZValues.Clear();

            // Очищаем списки координат
            if (line_Coordinates != null) line_Coordinates.Clear();
            if (Plan_Coordinates != null) Plan_Coordinates.Clear();

            // Сбрасываем переменные состояния
            stake_coord = new double[3];
            previousX = 0;
            previousY = 0;
            angleRadians = 0;

            // Обновляем интерфейс
            if (mainForm != null && !mainForm.IsDisposed)
            {
                await Task.Run(() =>
                {
                    mainForm.coomand_dist = 0;
                    mainForm.mapflag = false;
                    mainForm.stake_point_flag = false;
                    mainForm.stake_line_flag = false;
                    mainForm.stake_plan_flag = false;
                    mainForm.stake_plan3point_flag = false;

                    mainForm.Label10_update(double.MaxValue);
                    mainForm.Label18_update(double.MaxValue);

                    mainForm.label3_Visible(false);
                    mainForm.label7_Visible(false);
                    mainForm.Label18_Visible(false);
                    mainForm.Label10_Visible(false);
                    mainForm.label21_Visible(false);
                    mainForm.label22_Visible(false);
                    mainForm.label23_Visible(false);
                });
            }

            Console.WriteLine("Карта полностью очищена");
        }
        /// <summary>
        /// Planar distance between two points, for example (0,0) and (3,4) give 5. NaN or infinite
        /// input throws ArgumentException.
        /// </summary>
        public double CalcDistance(double x1, double y1, double x2, double y2)
        {
            if (double.IsNaN(x1) || double.IsNaN(y1) || double.IsNaN(x2) || double.IsNaN(y2))
            {
                throw new ArgumentException("Входные данные содержат нечисловые значения (NaN).");
            }

            if (double.IsInfinity(x1) || double.IsInfinity(y1) || double.IsInfinity(x2) || double.IsInfinity(y2))
            {
                throw new ArgumentException("Входные данные содержат бесконечные значения (Infinity).");
            }

            double deltaX = x2 - x1;
            double deltaY = y2 - y1;
            double distance = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);

            // Finite input can still overflow: deltas near 1e200 square to Infinity, and this
            // raises InvalidOperationException and returns nothing.
            if (double.IsNaN(distance) || double.IsInfinity(distance))
            {
                throw new InvalidOperationException("Результат вычисления расстояния не является допустимым числом.");
            }

            return distance;
        }

        /// <summary>
        /// Direction from the first point to the second, in radians, with the same NaN and Infinity
        /// checks as CalcDistance.
        /// </summary>
        public double CalculateAngle(double x1, double y1, double x2, double y2)
        {
            if (double.IsNaN(x1) || double.IsNaN(y1) || double.IsNaN(x2) || double.IsNaN(y2))
            {
                throw new ArgumentException("Входные данные содержат нечисловые значения (NaN).");
            }

            if (double.IsInfinity(x1) || double.IsInfinity(y1) || double.IsInfinity(x2) || double.IsInfinity(y2))
            {
                throw new ArgumentException("Входные данные содержат бесконечные значения (Infinity).");
            }
            
            double deltaX = x2 - x1;
            double deltaY = y2 - y1;
            double angle = Math.Atan2(deltaY, deltaX);

            if (double.IsNaN(angle) || double.IsInfinity(angle))
            {
                throw new InvalidOperationException("Результат вычисления угла не является допустимым числом.");
            }
            // Atan2 counts counter-clockwise from +X; taking off π/2 counts from +Y instead. A
            // target straight up, (0,0) to (0,1), gives 0, and one to the right, (1,0), gives
            // -π/2. The result lies in (-3π/2, π/2] and is not normalized.
            angle -= Math.PI / 2;
            return angle;
        }

        /// <summary>
        /// Only a three-element array with no NaN value is used: the station grid is updated first,
        /// then the station block is inserted at that point with the added argument 0.5. Any other
        /// array does nothing, and a null array throws.
        /// </summary>
        public async Task SetStation(double[] coordinates)
        {
            if (coordinates.Length == 3 &&
                !double.IsNaN(coordinates[0]) &&
                !double.IsNaN(coordinates[1]) &&
                !double.IsNaN(coordinates[2]))
            {
                stationform.dataGridView6_update(coordinates[0], coordinates[1], coordinates[2]);
                await _autocadService.InsertBlockAsync(Stationfile, coordinates[0], coordinates[1], coordinates[2], 0.5);
            }
        }

        /// <summary>
        /// Computes the point seen from a station at (x0, y0, h0) along direction angDir, vertical
        /// angle angv and slope distance distSlope, correcting height by hst and hi. X is moved by
        /// the sine share of the horizontal distance and Y by the cosine share, both subtracted.
        /// </summary>
        public double[] AngleDistCoord(double x0, double y0, double h0, double angDir, double angv, double distSlope, double hst, double hi)
        {
            double[] array = new double[3];
            // Example: x0=100, y0=200, h0=10, angDir=0, angv=-π/2, distSlope=50, hst=1.5, hi=1.8
            // gives a horizontal distance of 50, so X stays 100, Y becomes 150 and height 10 + 0 +
            // 1.5 - 1.8 = 9.7.
            double num = Math.Cos(angDir) * DistHz(angv, distSlope);
            double num2 = Math.Sin(angDir) * DistHz(angv, distSlope);
            array[0] = x0 - num2;
            array[1] = y0 - num;
            array[2] = h0 + Prevish(angv, distSlope, hst, hi);
            return array;
        }

        public double DistHz(double angv, double distSlope)
        {
            // cos(angv + π/2) equals -sin(angv), so the horizontal distance is
            // -distSlope·sin(angv); it is full length at angv = -π/2 and zero at angv = 0.
            double result = distSlope * Math.Cos(angv + Math.PI / 2.0);
            return result;
        }

        public double Prevish(double angv, double distSlope, double hst, double hi)
        {
            // sin(angv + π/2) equals cos(angv), so the height difference is distSlope·cos(angv)
            // plus hst minus hi.
            double result = distSlope * Math.Sin(angv + Math.PI / 2.0) + hst - hi;
            return result;
        }

        /// <summary>
        /// Same planar distance as CalcDistance but with no checks, so NaN or Infinity pass through
        /// to the result.
        /// </summary>
        public double Dist(double x1, double y1, double x2, double y2)
        {
            double result = Math.Sqrt(Math.Pow(x2 - x1, 2.0) + Math.Pow(y2 - y1, 2.0));
            return result;
        }
        public double Distance3D(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double dz = z2 - z1;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
        /// <summary>
        /// _is3DView becomes false only when the service reports success; a false result leaves the
        /// flag as it was and shows no message, and the checkbox is not updated here.
        /// </summary>
        public async Task SetTopView()
        {
            try
            {

                // Устанавливаем вид сверху (в плане)
                bool success = await _autocadService.SetTopViewAsync();
                if (success)
                {
                    _is3DView = false;
                }

            }
            catch (Exception ex)
            {
                ShowErrorMessage("Ошибка установки вида сверху: " + ex.Message);
            }
        }
        public async Task Set3DView()
        {
            try
            {

                // Устанавливаем 3D вид (изометрия)
                bool success = await _autocadService.SetIsometricViewAsync();
                if (success)
                {
                    _is3DView = true;
                    Console.WriteLine("Установлен 3D вид");

                    // Обновляем UI чекбокса на форме
                    UpdateViewModeUI();
                }
                else
                {
                    ShowErrorMessage("Не удалось установить 3D вид");
                }

            }
            catch (Exception ex)
            {
                ShowErrorMessage("Ошибка установки 3D вида: " + ex.Message);
            }
        }
        public async Task Toggle2D3DView()
        {
            try
            {

                // The requested state is the opposite of the current flag; the flag is flipped
                // only after the awaited call returns, so an exception leaves it as it was. The
                // call's result is not checked.
                await _autocadService.Toggle2D3DViewAsync(!_is3DView);
                _is3DView = !_is3DView;
                Console.WriteLine(_is3DView ? "Переключено на 3D вид" : "Переключено на 2D вид");

                // Обновляем UI чекбокса на форме
                UpdateViewModeUI();

            }
            catch (Exception ex)
            {
                ShowErrorMessage("Ошибка переключения вида: " + ex.Message);
            }
        }
        public async Task SetFrontView()
        {
            try
            {

                await _autocadService.SetFrontViewAsync();
                // Any return from the service marks 3D mode; only an exception leaves the flag
                // unchanged.
                _is3DView = true;
                Console.WriteLine("Установлен вид спереди");

                // Обновляем UI чекбокса на форме
                UpdateViewModeUI();


            }
            catch (Exception ex)
            {
                ShowErrorMessage("Ошибка установки вида спереди: " + ex.Message);
            }
        }
        public async Task SetRightView()
        {
            try
            {

                await _autocadService.SetRightViewAsync();
                // Any return from the service marks 3D mode, as for the front view.
                _is3DView = true;
                Console.WriteLine("Установлен вид сбоку");

                // Обновляем UI чекбокса на форме
                UpdateViewModeUI();


            }
            catch (Exception ex)
            {
                ShowErrorMessage("Ошибка установки вида сбоку: " + ex.Message);
            }
        }
        public bool Is3DViewMode()
        {
            return _is3DView;
        }
        public async Task SetViewByDirection(double dirX, double dirY, double dirZ)
        {
            try
            {

                await _autocadService.SetViewDirectionAsync(dirX, dirY, dirZ);
                // Any direction counts as 3D mode, including straight down; the checkbox is not
                // updated here.
                _is3DView = true;
                Console.WriteLine($"Установлен вид по направлению [{dirX}, {dirY}, {dirZ}]");
            }
            catch (Exception ex)
            {
                ShowErrorMessage("Ошибка установки вида: " + ex.Message);
            }
        }
        /// <summary>
        /// Always writes to the console, and shows a dialog only while the form exists.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            Console.WriteLine("Ошибка: " + message);

            // Если есть ссылка на главную форму - показываем MessageBox
            if (mainForm != null && !mainForm.IsDisposed)
            {
                // BeginInvoke queues the dialog on the UI thread without waiting, so the calling
                // view method does not block until the user closes it.
                mainForm.BeginInvoke((Action)(() =>
                {
                    MessageBox.Show(mainForm, message, "Ошибка вида",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
        }
        private void UpdateViewModeUI()
        {
            if (mainForm != null && !mainForm.IsDisposed)
            {
                // _is3DView is read when the queued delegate runs, so the checkbox shows the
                // flag's value at that moment.
                mainForm.BeginInvoke((Action)(() =>
                {
                    // Обновляем чекбокс "3D вид" на форме
                    if (mainForm.checkBox4 != null)
                    {
                        mainForm.checkBox4.Checked = _is3DView;
                    }
                }));
            }
        }
        public async Task command_Update()
        {
            await _autocadService.UpdateAsync();
        }
        public async Task command_in()
        {
            // A factor of 2.0 here and 0.5 in command_out act as a matched pair.
            await _autocadService.ZoomScaledAsync(2.0);
        }
        public async Task ZoomExtents()
        {
            await _autocadService.ZoomExtentsAsync();
        }
        public async Task InteractivePanWithCommand()
        {
            await _autocadService.InteractivePanAsync();
        }
        public async Task command_out()
        {
            await _autocadService.ZoomScaledAsync(0.5);
        }
        public async Task command_center(double x,double y)
        {
            // A point with an X or Y of exactly zero is taken as no point and does not move the
            // view.
            if (x == 0 || y == 0) return;
            await _autocadService.CenterViewAutoAsync(x, y, false);
        }
        public async Task Get_point(string text, int ms)
        {
            await _autocadService.GetPointAsync(text,ms);
            
        }
        public async Task command_InteractiveZoomPoint()
        {
            await _autocadService.InteractiveZoomPointAsync();
        }
        /// <summary>
        /// The four move commands differ only in the direction string passed to MoveViewAsync.
        /// </summary>
        public async Task command_right()
        {
            await _autocadService.MoveViewAsync("right");
        }

        public async Task command_left()
        {
            await _autocadService.MoveViewAsync("left");
        }

        public async Task command_up()
        {
            await _autocadService.MoveViewAsync("up");
        }

        public async Task command_down()
        {
            await _autocadService.MoveViewAsync("down");
        }
        public async Task command_new()
        {
            // Clears the map first, so old map objects and stake-out state are gone before a new
            // drawing is created.
            if (mapflag) await kill_map();
            await _autocadService.CreateNewDrawingAsync();            
        }

        public async Task command_OpenDrawingDialog()
        {
            if (mapflag) await kill_map();
            await _autocadService.OpenDrawingDialogAsync();
        }
        public async Task command_CloseDrawing()
        {
            if (mapflag) await kill_map();
            await _autocadService.CloseDrawingAsync();
        }
        public async Task command_qsave()
        {
            if (mapflag) await kill_map();
            await _autocadService.QuickSaveAsync();
        }
        public async Task command_SaveDrawingDialog()
        {
            if (mapflag) await kill_map();
            await _autocadService.SaveDrawingDialogAsync();
        }
        public async Task command_Deactivate()
        {
            if (mapflag) await kill_map();
            await _autocadService.DeactivateAsync();
        }
        public async Task command_Enter()
        {
            // Needs a connected acadInstance; only then is the map cleared and Enter sent.
            // Otherwise a modal error box is shown and nothing else changes.
            if (acadInstance != null && acadInstance.IsConnected)
            {
                if (mapflag) await kill_map();
                acadInstance.Enter();
            }
            else
            {
                MessageBox.Show("Сначала подключите CAD-систему на вкладке Связь.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public async Task command_ShowSnapDialog()
        {
            if (mapflag) await kill_map();
            await _autocadService.ShowSnapDialogAsync();
        }
        public async Task command_DeleteSelectedObjects()
        {
            if (mapflag) await kill_map();
            await _autocadService.DeleteSelectedObjectsAsync();
        }
        public async Task command_undo()
        {
            if (mapflag) await kill_map();
            await _autocadService.UndoAsync();
        }
        public async Task command_redo()
        {
            if (mapflag) await kill_map();
            await _autocadService.RedoAsync();
        }
        public async Task command_connetacad()
        {
            if (mapflag) await kill_map();
            await _autocadService.ConnectAutoCADAsync();
        }
        /// <summary>
        /// The undo group calls and command_add_layer do not clear the map, so they can run while a
        /// map is active.
        /// </summary>
        public async Task command_StartUndo()
        {
            await _autocadService.StartUndoAsync();
        }
        public async Task command_EndUndo()
            {
            await _autocadService.EndUndoAsync();
            }
        public async Task command_SaveDrawing_Name(string fullFileName)
        {
            if (mapflag) await kill_map();
            await _autocadService.SaveDrawingWithNameAsync(fullFileName);
        }
        public async Task command_OpenDrawing_filename(string fullfilename)
        {
            if (mapflag) await kill_map();
            await _autocadService.OpenDrawingWithFilenameAsync(fullfilename);
        
        }
        public async Task command_add_layer(string name, int color)
        {
            await _autocadService.AddLayerAsync(name, color);
        }
        /// <summary>
        /// Always returns 1.0, whatever the current view or drawing.
        /// </summary>
        private double GetCurrentScale()
        {
            double scale = 1.0;
            return scale;
        }

    }
}
