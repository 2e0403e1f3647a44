/*
 * Turns GNSS fixes and total-station readings into local X/Y/H points, then uses them for
 * stakeout, a live AutoCAD map and point recording. ProcessGNSSAsync corrects the height, runs
 * stakeout, works out the heading, updates the map and averages a set number of accepted fixes
 * into one surveyed point. ProcessTSAsync keeps the latest angles, heights and station coordinates
 * from the instrument and turns each distance reading into coordinates through AngleDistCoord. Map
 * updates are queued on an AutoCADService. While a map command is in flight, mapflag stays false,
 * and the completion callback hands back the AutoCAD object handles for the next command. Heading
 * state (previousX/Y, angleRadians) and the flags are shared by both paths.
 */
using DotSpatial.Projections;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using MathNet.Numerics.Interpolation;
using MaxRev.Gdal.Core;
using Newtonsoft.Json;
using OSGeo.OSR;
using TelteVio.AutoCAD;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Speech.Synthesis;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

using ACAD = Autodesk.AutoCAD.Interop;
using ACAD_MODEL = Autodesk.AutoCAD.Interop.Common.AcadLine;
using AcApp = Autodesk.AutoCAD.Interop.AcadApplication;
using AcCm = Autodesk.AutoCAD.Interop.AcadMenuGroup;
using AcDb = Autodesk.AutoCAD.Interop.AcadDocument;
using Autodesk.AutoCAD.Interop.Common;


namespace TelteVio
{
    public partial class Survey
    {
        /// <summary>
        /// When true, incoming positions are recorded as points; in manual mode it is cleared after
        /// one point is saved.
        /// </summary>
        public bool SurvFlag { get; set; } = false;
        /// <summary>
        /// Auto mode leaves SurvFlag on and saves a point each time the position is at least
        /// autosurv_dist from previousSavePoint.
        /// </summary>
        public bool autosurv_ison = false;
        public double autosurv_dist = 0.0;
        public double dopuskstake_dist = 0.0;
        /// <summary>
        /// Gate for map updates and GNSS stakeout: cleared by mapAsync when a command is sent and
        /// set again by OnMapUpdateComplete.
        /// </summary>
        public bool mapflag { get; set; } = false;
        private TelteVio.AutoCAD.AutoCADService _autocadService;

        /// <summary>
        /// Buffers for averaging GNSS fixes; the three lists are always added to and cleared
        /// together, so they keep the same length.
        /// </summary>
        private List<double> localXValues = new List<double>();
        private List<double> localYValues = new List<double>();
        private List<double> localZValues = new List<double>();
        /// <summary>
        /// Static folderPath is initialised before these instance fields, so the block paths
        /// resolve under the Topolib folder.
        /// </summary>
        private string Blockfile = folderPath + "\\rc_target.dwg";
        private string BlockStakefile = folderPath + "\\rc_stake.dwg";
        private string Stationfile = folderPath + "\\rc_station.dwg";

        AcadLine _lineView;
        public double previousX = 0;
        public double previousY = 0;
        /// <summary>
        /// Last saved position for the auto-survey distance test; it starts at (0,0,0).
        /// </summary>
        public double[] previousSavePoint = new double[3];
        /// <summary>
        /// Heading passed to the map command; it is reset to 0 when the last step was below the
        /// movement threshold.
        /// </summary>
        public double angleRadians = 0.0;
        /// <summary>
        /// Target coordinates sent to the map as StakeCoords.
        /// </summary>
        public double[] stake_coord = new double[] { 0.0, 0.0, 0.0 };
        /// <summary>
        /// AutoCAD object handles returned by the map callback and fed into the next
        /// UpdateMapCommand; they stay null until the first callback.
        /// </summary>
        object blockRef;
        double[] circular_rover_pos; // camera position of the rover view (angleAsync)
        object textRef;
        object lineRef;
        object blockStakeRef;
        object lineStake;
        /// <summary>
        /// Latest angle and distance readings are kept between messages, because a message can
        /// carry NaN for fields it lacks, and the last known values get combined.
        /// </summary>
        public double ts_HZ = 0.0;
        public double ts_VA = 0.0;
        public double ts_dist = 0.0;
        /// <summary>
        /// Starts at DateTime.MinValue so the first mapAsync call is never throttled.
        /// </summary>
        private DateTime lastMapAsyncCallTime;
        /// <summary>
        /// Minimum number of seconds between two map commands.
        /// </summary>
        private const double mapAsyncDelay = 0.8;
        private readonly PointCache pointCache = new PointCache();
        private readonly LinearObjectsCache lineCache = new LinearObjectsCache();
        private readonly GeoCalc geoCalc = new GeoCalc();
        private ImuCalibrationSystem imuSystem = new ImuCalibrationSystem();
        public string[] previousElements = null;
        private Serial_GNSS serialGnss;
        private MainForm mainForm;
        private Serial_TS serialTS;
        private Station stationform;
        public acad acadInstance;
        private bool _is3DView = false;

        private AcadLine lineView;
        private AcadText textStakeRef;
        private object topolineRef;
        private object topolineRef3d;
        private object topoMlineRef;
        public List<double[]> line_Coordinates;
        public List<double[]> Plan_Coordinates;
        public string stake_Type;

        private List<CogoPointData> _pendingPoints = new List<CogoPointData>();
        private string _defaultPointGroup = "TelteVio";
        private int _pointCounter = 1;

        /// <summary>
        /// Resolves to the TelteVio\Topolib folder under the user's roaming AppData.
        /// </summary>
        public static string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteVio", "Topolib");

        public static string LOGfolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteVio", "logs");

        /// <summary>
        /// Sets the invariant culture as the default for threads without an explicit culture, so
        /// number formatting such as InstrumentHeight.ToString() uses '.' as the decimal separator.
        /// </summary>
        static Survey()
        {
            // Устанавливаем инвариантную культуру по умолчанию для всех потоков
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Stores the collaborators and starts the AutoCAD service; mapflag begins false, so no map
        /// update or GNSS stakeout runs until mapflag is set true.
        /// </summary>
        public Survey(Serial_GNSS serialGnss, Serial_TS serialTS, MainForm mainForm, acad acadInstance, Station stationform)
        {
            this.serialGnss = serialGnss;
            this.serialTS = serialTS;
            this.mainForm = mainForm;
            this.acadInstance = acadInstance;
            this.stationform = stationform;
            this.lastMapAsyncCallTime = DateTime.MinValue;
            SurvFlag = false;
            mapflag = false;

            // The service is started here, before any mapAsync call can put commands on its queue.
            _autocadService = new AutoCADService(acadInstance);
            _autocadService.Start();
        }

        /// <summary>
        /// Handles one GNSS message: sound on quality change, height correction, stakeout, heading,
        /// map update and averaged point recording, in that order.
        /// </summary>
        public async Task ProcessGNSSAsync(GpsData gpsData)
        {
            // The previous quality is compared with the new one, so a sound plays only on the
            // change into or out of quality 4, not on every message.
            int previousSolution = mainForm.gps_solution;
            int newQuality = gpsData.Quality;

            // Проверяем изменение Quality
            if (previousSolution == 4 && newQuality != 4)
            {
                // Quality упал с 4 до другого значения
                string fileName = "n_fix.wav";
                AudioPlayer.PlayAudioFile(fileName);
            }
            else if (previousSolution != 4 && newQuality == 4)
            {
                // Quality поднялся до 4
                string fileName = "y_fix.wav";
                AudioPlayer.PlayAudioFile(fileName);
            }

            // Сохраняем текущее значение для следующей проверки
            mainForm.gps_solution = newQuality;

            // Without the GNSS option selected, only the sound and the stored solution are
            // updated.
            if (mainForm.GNSS_rb.Checked)
            {

                // Horizontal error from the two component errors, e.g. 0.03 and 0.04 give 0.05,
                // checked later against the survey limit.
                double combinedError = Math.Sqrt(Math.Pow(gpsData.LatitudeError, 2) + Math.Pow(gpsData.LongitudeError, 2));
                double h_target = mainForm.GetTextBox14Value();
                double x_ = gpsData.LocalX;
                double y_ = gpsData.LocalY;
                // Subtracts the value from the height text box, e.g. LocalZ 105.20 with 2.00 gives
                // 103.20; with imuison the raw LocalZ is kept.
                double h_ = gpsData.LocalZ - h_target;
                if (mainForm.imuison)
                {
                    h_ = gpsData.LocalZ;
                }

                // Обновляем данные в объекте gpsData
                gpsData.LocalX = x_;
                gpsData.LocalY = y_;
                gpsData.LocalZ = h_;

                // The station form only receives fixes whose quality is 4.
                if (mainForm.stationform_flag && gpsData.Quality == 4)
                {
                    {
                        stationform.DataGridViewupdate(gpsData.LocalX, gpsData.LocalY, gpsData.LocalZ);
                    }

                }
                // GNSS stakeout runs only while mapflag is true, so it is skipped while a map
                // command is pending.
                if (mapflag)
                {

                    if (mainForm.stake_point_flag)
                    {
                        var h = gpsData.LocalZ;
                        var x = gpsData.LocalX;
                        var y = gpsData.LocalY;
                        {
                            stake_point(x, y, h);
                        }
                    }
                    if (mainForm.stake_line_flag)
                    {
                        var h = gpsData.LocalZ;
                        var x = gpsData.LocalX;
                        var y = gpsData.LocalY;
                        {
                            stake_line(x, y, h);
                        }
                    }
                    if (mainForm.stake_plan_flag)
                    {
                        var h = gpsData.LocalZ;
                        var x = gpsData.LocalX;
                        var y = gpsData.LocalY;
                        {
                            stake_plan(x, y, h);
                        }
                    }
                }
                // Heading is taken from the step since the previous fix.
                if (mapflag)
                {
                    double currentX = gpsData.LocalX;
                    double currentY = gpsData.LocalY;

                    // Steps of 0.1 or less give heading 0, e.g. (0,0) to (0.3,0.4) is 0.5 and
                    // gives a real angle, but a 0.05 jitter does not.
                    if (Dist(previousX, previousY, currentX, currentY) > 0.1)
                    {
                        angleRadians = CalculateAngle(previousX, previousY, currentX, currentY);
                        double angleRadians_compass = GeoCalc.CalculateAngle_Clock_2pi(previousX, previousY, currentX, currentY);
                        mainForm.way_angleRadians = angleRadians_compass;
                    }
                    else
                    {
                        angleRadians = 0.0;
                        mainForm.way_angleRadians = 0.0;
                    }
                    //если есть датчик наклона планшета
                    if (mainForm.radioButton1.Checked)
                    {
                        // A new sensor is created on every fix in this mode; whenever its event
                        // fires, the handler overwrites angleRadians.
                        var rotationSensor = new TabletRotationSensor();
                        rotationSensor.RotationAngleChanged += (angle) =>
                        {
                            angleRadians = angle;
                        };

                    }

                    // Stored before the map call so the next fix measures its step from here.
                    previousX = currentX;
                    previousY = currentY;

                    var h = gpsData.LocalZ;
                    var x = gpsData.LocalX;
                    var y = gpsData.LocalY;

                    // The GNSS quality is passed through so the map can show it.
                    await mapAsync(x, y, h, gpsData.Quality);
                }

                if (SurvFlag)
                {
                    // Reads the limits from the Qualit form: horizontal error limit, height error
                    // limit and number of fixes to average.
                    Qualit qualitForm = Qualit.GetInstance();
                    double textBox27Value = qualitForm.GetTextBox27Value();
                    double textBox28Value = qualitForm.GetTextBox28Value();
                    int textBox29Value = qualitForm.GetTextBox29Value();

                    // Fixes over either limit are dropped without clearing the buffer, so the
                    // count builds only from accepted fixes.
                    if (combinedError <= textBox27Value && gpsData.HeightError <= textBox28Value)
                    {
                        localXValues.Add(gpsData.LocalX);
                        localYValues.Add(gpsData.LocalY);
                        localZValues.Add(gpsData.LocalZ);
                        mainForm.LogEvent($"Измерение {localXValues.Count}");
                        // With a count of 5, the fifth accepted fix triggers the average; a count
                        // of 1 or less saves every accepted fix on its own.
                        if (localXValues.Count >= textBox29Value)
                        {
                            // Вычисляем среднее значение
                            double averageLocalX = localXValues.Average();
                            double averageLocalY = localYValues.Average();
                            double averageLocalZ = localZValues.Average();

                            // Очищаем списки перед следующим сбором данных
                            localXValues.Clear();
                            localYValues.Clear();
                            localZValues.Clear();

                            //автосъемка
                            if (autosurv_ison)
                            {
                                double currentX = gpsData.LocalX;
                                double currentY = gpsData.LocalY;
                                double currentH = gpsData.LocalZ;
                                // The distance test uses the current raw fix, not the average; if
                                // it is too close, the average is discarded and collection starts
                                // again with SurvFlag still on.
                                if (Distance3D(previousSavePoint[0], previousSavePoint[1], previousSavePoint[2], currentX, currentY, currentH) >= autosurv_dist)
                                {
                                    await gnss_survAsync(averageLocalX, averageLocalY, averageLocalZ, gpsData.Latitude, gpsData.Longitude, gpsData.Altitude, gpsData.Altitude_geoid, gpsData.Dist);
                                }
                                else
                                {
                                }
                            }
                            else  // ручная съемка
                            {
                                // Both flags are cleared before the await, so fixes that arrive
                                // during the save cannot record a second point.
                                mainForm.SurvFlag = false;
                                SurvFlag = false;
                                await gnss_survAsync(averageLocalX, averageLocalY, averageLocalZ, gpsData.Latitude, gpsData.Longitude, gpsData.Altitude, gpsData.Altitude_geoid, gpsData.Dist);
                            }
                        }
                    }
                }
                // Updated on every fix, even when mapflag is false, so the next heading reflects
                // only the most recent step.
                previousX = gpsData.LocalX;
                previousY = gpsData.LocalY;

            }

        }

        /// <summary>
        /// Handles one total-station message; fields that are NaN or absent leave the stored values
        /// unchanged.
        /// </summary>
        public async Task ProcessTSAsync(TSData tsData)
        {
            if (mainForm.TS_check.Checked)
            {
                // Target and instrument heights start from the UI values, and device values
                // override them below.
                mainForm.ts_ht = mainForm.GetTextBox32Value();
                mainForm.ts_hi = stationform.GetTextBox2Value();

                // Обработка высоты цели
                if (!double.IsNaN(tsData.TargetHeight))
                {
                    mainForm.ts_ht = tsData.TargetHeight;

                    mainForm.HT_text(tsData.TargetHeight);
                }

                // Обработка высоты инструмента
                if (!double.IsNaN(tsData.InstrumentHeight))
                {
                    mainForm.ts_hi = tsData.InstrumentHeight;
                    // The station form's text box may only be written on its UI thread, so writes
                    // from another thread are marshalled through Invoke.
                    if (stationform.TextBox2.InvokeRequired)
                    {
                        stationform.TextBox2.Invoke((MethodInvoker)delegate
                        {
                            stationform.TextBox2.Text = tsData.InstrumentHeight.ToString();
                        });
                    }
                    else
                    {
                        stationform.TextBox2.Text = tsData.InstrumentHeight.ToString();
                    }
                }

                // Обработка координат станции
                if (!double.IsNaN(tsData.StationX))
                {
                    // Station X and Y are stored silently; SetStation runs only when Z arrives.
                    mainForm.station[0] = tsData.StationX;
                }
                if (!double.IsNaN(tsData.StationY))
                {
                    mainForm.station[1] = tsData.StationY;
                }
                if (!double.IsNaN(tsData.StationZ))
                {
                    mainForm.station[2] = tsData.StationZ;
                    SetStation(mainForm.station);
                }

                // Обработка углов и расстояний
                if (!double.IsNaN(tsData.HorizontalAngle))
                {
                    ts_HZ = tsData.HorizontalAngle;
                }
                if (!double.IsNaN(tsData.VerticalAngle))
                {
                    // The vertical angle is stored with the mzero offset added, and this corrected
                    // value is used in every calculation below.
                    ts_VA = tsData.VerticalAngle + mainForm.mzero;
                }

                if (mainForm.zasech_angle_flag)
                {
                    if (!double.IsNaN(tsData.HorizontalAngle) && !double.IsNaN(tsData.VerticalAngle))
                    {
                        // Resection by angle is one-shot: it needs both angles in the same
                        // message, then clears its flag.
                        stationform.zasech_angle(ts_HZ, ts_VA);
                        mainForm.zasech_angle_flag = false;
                    }
                }
                // Only a non-zero distance starts the coordinate path; messages with angles only
                // just update the stored state.
                if (!double.IsNaN(tsData.Distance) && tsData.Distance != 0)
                {
                    Console.WriteLine($"расстояние: tsData.Distance={tsData.Distance}");
                    // AngleDistCoord combines the station, HZ, corrected VA, distance, instrument
                    // height and target height into x, y and h.
                    ts_dist = tsData.Distance;


                    // Обработка расстояний
                    double[] xyh = AngleDistCoord(
                        mainForm.station[0], mainForm.station[1], mainForm.station[2],
                        ts_HZ, ts_VA, ts_dist, mainForm.ts_hi, mainForm.ts_ht);

                    //если есть датчик наклона 
                    if (mainForm.imu_pole_chek.Checked)
                    {
                        // Tilt correction from the pole sensor, using the target height; all three
                        // coordinates are replaced.
                        double[] newCoordinates = imu_coord(
                            xyh[0], xyh[1], xyh[2], mainForm.ts_ht);

                        // Обновляем координаты после расчета наклона
                        xyh[0] = newCoordinates[0];
                        xyh[1] = newCoordinates[1];
                        xyh[2] = newCoordinates[2];
                    }

                    // Unlike the GNSS path, total-station stakeout is not gated by mapflag.
                    if (mainForm.stake_point_flag)
                    {
                        var h = xyh[2];
                        var x = xyh[0];
                        var y = xyh[1];
                        {
                            stake_point(x, y, h);
                        }
                    }
                    if (mainForm.stake_line_flag)
                    {
                        var h = xyh[2];
                        var x = xyh[0];
                        var y = xyh[1];
                        {
                            stake_line(x, y, h);
                        }
                    }
                    if (mainForm.stake_plan_flag)
                    {
                        var h = xyh[2];
                        var x = xyh[0];
                        var y = xyh[1];
                        {
                            stake_plan(x, y, h);
                        }
                    }
                    if (mainForm.orient_dist_flag)
                    {
                        // Horizontal distance and height difference to the orientation target;
                        // Prevish is given zero heights.
                        double orient_dist = DistHz(ts_VA, ts_dist);
                        double orient_dh = Prevish(ts_VA, ts_dist, 0, 0);
                        stationform.orient_ds_dh(orient_dist, orient_dh);
                    }

                    if (mainForm.zasech_dist_flag)
                    {
                        // The distance resection flag is not cleared here, so every distance
                        // reading is passed on while it is set.
                        stationform.zasech_dist(ts_HZ, ts_VA, ts_dist);

                    }

                    //засечка imu
                    if (mainForm.survimu_flag != 0)
                    {

                    }

                    // A single measurement is saved, with no averaging as on the GNSS path.
                    if (SurvFlag)
                    {

                        //если съемка автоматическая
                        if (autosurv_ison)
                        {
                            // Auto mode tests the computed point against the last saved point.
                            double currentX = xyh[0];
                            double currentY = xyh[1];
                            double currentH = xyh[2];

                            // Проверяем расстояние
                            if (Distance3D(previousSavePoint[0], previousSavePoint[1],
                                         previousSavePoint[2], currentX, currentY, currentH) >= autosurv_dist)
                            {
                                await ts_survAsync(
                                    xyh[0], xyh[1], xyh[2],
                                    ts_HZ, ts_VA, ts_dist, mainForm.ts_ht
                                );
                            }

                        }
                        else // если съемка ручная
                        {
                            // Flags are cleared before the await, as on the GNSS path.
                            mainForm.SurvFlag = false;
                            SurvFlag = false;
                            await ts_survAsync(
                            xyh[0], xyh[1], xyh[2],
                            ts_HZ, ts_VA, ts_dist, mainForm.ts_ht);
                        }
                    }

                    if (mapflag)
                    {
                        double currentX = xyh[0];
                        double currentY = xyh[1];
                        // The heading threshold here is 0.05, half the GNSS value.
                        if (Dist(previousX, previousY, currentX, currentY) > 0.05)
                        {
                            angleRadians = CalculateAngle(previousX, previousY, currentX, currentY);
                            double angleRadians_compass = GeoCalc.CalculateAngle_Clock_2pi(previousX, previousY, currentX, currentY);
                            mainForm.way_angleRadians = angleRadians_compass;
                        }
                        else
                        {
                            angleRadians = 0.0;
                            mainForm.way_angleRadians = 0.0;
                        }

                        previousX = currentX;
                        previousY = currentY;

                        // A fixed quality of 5 is sent for total-station positions.
                        await mapAsync(xyh[0], xyh[1], xyh[2], 5);
                    }

                    // Если включен режим трека, отправляем запрос на получение данных
                    string mode = mainForm.TS_mode.Text;
                    // In track mode each distance reading requests the next measurement, keeping
                    // the instrument measuring; a failed request is ignored.
                    if (mode == "Трек")
                    {
                        if (mainForm.TS_check.Checked && mainForm.IsTacheometerAvailable)
                        {
                            try
                            {
                                await mainForm.CurrentTacheometer.MeasureGetSurvAsync();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // Обработка данных об уровне батареи
                if (!double.IsNaN(tsData.BatteryLevel))
                {
                    // Battery, mode and prism fields are handled for every message, with or
                    // without a distance.
                    mainForm.Battery_text(tsData.BatteryLevel);
                }

                // Обработка режима EDM
                if (!string.IsNullOrEmpty(tsData.EDM))
                {

                }

                // Обработка режима измерения
                if (tsData.MeasurementMode.HasValue)
                {
                    mainForm.Measure_text(tsData.MeasurementMode.Value);
                }

                // Обработка типа призмы
                if (tsData.PrismType.HasValue)
                {
                    mainForm.Prism_text(tsData.PrismType.Value);
                }

                // Обработка констант призмы
                if (!double.IsNaN(tsData.PrismConstant))
                {
                    mainForm.Prism_Const(tsData.PrismConstant);
                }

                tsData = new TSData(true);
            }

        }

        /// <summary>
        /// Stops the AutoCAD service if it was created.
        /// </summary>
        public void Dispose()
        {
            _autocadService?.Dispose();
        }

        /// <summary>
        /// Throttles calls, e.g. with the last call at t, a call at t+0.5s returns at once and one
        /// at t+0.8s goes through; a throttled call leaves mapflag true.
        /// </summary>
        private async Task mapAsync(double x, double y, double h, double quality)
        {
            // Ограничиваем частоту обновления карты
            if ((DateTime.Now - lastMapAsyncCallTime).TotalSeconds < mapAsyncDelay)
            {
                return;
            }
            lastMapAsyncCallTime = DateTime.Now;
            // Closes the gate until OnMapUpdateComplete runs, so at most one map command from
            // these paths is queued at a time.
            mapflag = false;

            // The callback receives the handles the service produced, and they become the
            // references for the next command.
            var command = new UpdateMapCommand((block, text, line, stakeBlock, stakeLine) =>
            {
                OnMapUpdateComplete(block, text, line, stakeBlock, stakeLine);
            })
            {
                // The command carries the new position together with the current object handles,
                // the view options and the stake state.
                X = x,
                Y = y,
                Z = h,
                Quality = quality,
                BlockRef = blockRef,
                TextRef = textRef,
                AngleRadians = angleRadians,
                Is3DView = mainForm.checkBox4.Checked,
                ResetAngle = mainForm.RadioButton6.Checked,
                ShowTSLine = mainForm.TS_check.Checked,
                StationCoords = mainForm.station,
                LineRef = lineRef,
                IsStakeMode = mainForm.stake_point_flag || mainForm.stake_line_flag,
                StakeCoords = stake_coord,
                StakeType = stake_Type,
                StakeBlockRef = blockStakeRef,
                StakeLineRef = lineStake,
                CenterView = mainForm.checkBox2.Checked,
                BlockFilePath = Blockfile,
                StakeBlockFilePath = BlockStakefile
            };

            // An enqueue failure is written to the console and not rethrown.
            try
            {
                await _autocadService._queue.EnqueueCommandAsync(command);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка отправки команды: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the returned handles first, then reopens mapflag so the next fix can send a
        /// command that uses them.
        /// </summary>
        private void OnMapUpdateComplete(object updatedBlockRef, object updatedTextRef, object updatedLineRef, object updatedStakeBlockRef, object updatedStakeLineRef)
        {
            blockRef = updatedBlockRef;
            textRef = updatedTextRef;
            lineRef = updatedLineRef;
            blockStakeRef = updatedStakeBlockRef;
            lineStake = updatedStakeLineRef;
            Console.WriteLine($"Callback: Объекты обновлены, blockRef={blockRef != null}");
            mapflag = true;
        }

    }

}
