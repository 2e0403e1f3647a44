/*
 * Turns NMEA-style text lines from a GNSS receiver, an inertial unit and a laser rangefinder into
 * one shared GpsData record, and pushes finished positions into the survey. ParseNmeaSentence
 * picks a parser by the sentence prefix. Each parser writes its fields into currentGpsData, and
 * some also refresh MainForm labels through Invoke. CheckAndProcessCompleteData then uses the
 * form's imuison and laserison switches to decide whether to pass a position to pre_survey.
 * pre_survey runs at most once per 900 ms, projects the position with the form's ProjString into
 * LocalX/Y/Z and calls the survey's ProcessGNSSAsync.
 */
#nullable disable
using DotSpatial.Projections;
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelteVio
{
    public class NmeaDataProcessor
    {
        /// <summary>
        /// Single record shared by every parser and overwritten field by field, so at any moment it
        /// can mix values taken from different sentences.
        /// </summary>
        private GpsData currentGpsData;
        private readonly MainForm mainForm;

        /// <summary>
        /// Raw GGA time field of the latest parsed GGA. CheckAndProcessCompleteData compares it
        /// with mainForm.gga_time to detect a new epoch.
        /// </summary>
        public string GGA_time = "";

        /// <summary>
        /// Starts at MinValue so the first pre_survey call always passes the interval check.
        /// </summary>
        private DateTime _lastExecutionTime = DateTime.MinValue;
        private readonly TimeSpan _minInterval = TimeSpan.FromMilliseconds(900);

        public NmeaDataProcessor()
        {
            // The processor binds to the form instance that exists at construction time, so it has
            // to be created after MainForm is up; otherwise the constructor throws.
            mainForm = MainForm.CurrentInstance;
            if (mainForm == null)
            {
                throw new InvalidOperationException("MainForm не инициализирован");
            }
        }

        public async Task ParseNmeaSentence(string sentence)
        {
            try
            {
                // The two letters after $ accept any talker, so $GPGGA and $GNGGA both match. The
                // dot in the INS pattern matches any single character.
                if (Regex.IsMatch(sentence, @"^\$[A-Z]{2}GGA"))
                {
                    await ParseGgaMessage(sentence);
                    // With IMU mode on but no valid IMU solution, GGA quality 4 is shown as 5 and
                    // 15 as 16. UpdateGGALabel then prints Float and PConv instead of FIX and
                    // PFix.
                    if (mainForm.imuison && currentGpsData.Quality_imu == 0 && currentGpsData.Quality == 4)
                    {
                        currentGpsData.Quality = 5;
                    }
                    if (mainForm.imuison && currentGpsData.Quality_imu == 0 && currentGpsData.Quality == 15)
                    {
                        currentGpsData.Quality = 16;
                    }

                    UpdateGGALabel();
                }
                else if (Regex.IsMatch(sentence, @"^\$[A-Z]{2}RMC"))
                {
                    await ParseRmcMessage(sentence);
                    
                }
                else if (Regex.IsMatch(sentence, @"^\$[A-Z]{2}GST"))
                {
                    await ParseGstMessage(sentence);
                    UpdateGSTLabel();
                }

                else if (Regex.IsMatch(sentence, @"^\$SYDL"))
                {
                    await ParseBATMessage(sentence);
                    UpdateBATLabel();
                }
                else if (Regex.IsMatch(sentence, @"^\$INS.NAVI"))
                {
                    await ParseINSNAVIMessage(sentence);
                }
                else if (Regex.IsMatch(sentence, @"^\$laser"))
                {
                    await ParseLaserMessage(sentence);
                }
                else if (Regex.IsMatch(sentence, @"^\$get_antenna"))
                {
                    await ParseGet_antenna(sentence);
                }
                else if (Regex.IsMatch(sentence, @"^\$GPSver"))
                {
                    await ParseGPSver(sentence);
                }
                else if (Regex.IsMatch(sentence, @"^\$gps,ver"))
                {
                    await ParseGps_ver(sentence);
                    
                }

                // Runs after every sentence, including ones no branch recognized. Any exception
                // from parsing or processing is swallowed, so a bad sentence is simply dropped.
                await CheckAndProcessCompleteData();
            }
            catch (Exception)
            {
                
            }
        }

        private async Task ParseGgaMessage(string sentence)
        {
            string[] parts = sentence.Split(',');
            // Quality is read from field 6 and satellites from field 7. Latitude and hemisphere
            // come from fields 2 and 3, longitude and hemisphere from 4 and 5, and altitude from
            // field 9.
            if (parts.Length < 15)
                return;

            // Quality and satellite count are stored before the position fields are checked, so
            // the status label updates even when the position fields are empty.
            currentGpsData.Quality = int.TryParse(parts[6], out int quality) ? quality : 0;
            currentGpsData.Sats = int.TryParse(parts[7], out int sats) ? sats : 0;

            // Parsing uses the invariant culture, so dotted NMEA numbers parse on any locale.
            if (double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude) && double.TryParse(parts[4], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude) &&
                double.TryParse(parts[9], NumberStyles.Float, CultureInfo.InvariantCulture, out double altitude) && double.TryParse(parts[9], NumberStyles.Float, CultureInfo.InvariantCulture, out double altitude_geoid))
            {
                // Only the part before the decimal point goes to the form. For example, 123519.00
                // gives gnss_time 123519.
                string[] time = parts[1].Split('.');


                mainForm.gnss_time = time[0];
                GGA_time = parts[1];
                latitude = ConvertToDecimalDegrees(latitude, parts[3]);
                longitude = ConvertToDecimalDegrees(longitude, parts[5]);



                try
                {
                    if (double.TryParse(parts[1], out double timeValue))
                    {
                        currentGpsData.Time = timeValue;
                    }

                    currentGpsData.Latitude = latitude;
                    currentGpsData.Longitude = longitude;
                    currentGpsData.Altitude = altitude;
                    currentGpsData.Quality = quality;
                    currentGpsData.Sats = sats;
                    // Set to the time the sentence was received, not the time carried inside the
                    // sentence.
                    currentGpsData.GpsTime = DateTime.UtcNow;
                    currentGpsData.IsGpsValid = true;
                }
                catch (Exception)
                {
                    
                }
            }
        }

        private async Task ParseRmcMessage(string sentence)
        {
            string[] parts = sentence.Split(',');
            if (parts.Length < 12)
                return;

            // Latitude and longitude parsing only gates the update. Field 9 holds the date, and a
            // non-empty DateRmc is required before CheckAndProcessCompleteData will survey in
            // GNSS-only mode.
            if (double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude) && double.TryParse(parts[5], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
            {
                latitude = ConvertToDecimalDegrees(latitude, parts[4]);
                longitude = ConvertToDecimalDegrees(longitude, parts[6]);

                currentGpsData.DateRmc = parts[9];
                currentGpsData.RmcTime = DateTime.UtcNow;
                currentGpsData.IsRmcValid = true;
                mainForm.gnss_date = parts[9];
            }
        }


        private async Task ParseBATMessage(string sentence)
        {
            string[] parts = sentence.Split(',');
            // Expects $SYDL,<level>*<checksum>. The level is the text between the first comma and
            // the asterisk.
            string[] parts1 = parts[1].Split('*');
            if (parts.Length < 1)
                return;

            if (double.TryParse(parts1[0], out double bat)) 
            {
                currentGpsData.BatteryLevel = bat;
                currentGpsData.BatTime = DateTime.UtcNow;
                currentGpsData.IsBatValid = true;
            }

           
        }


        private async Task ParseGet_antenna(string input)
        {

            // Убираем $ и контрольную сумму если есть
            try
            {
                // Strips the leading $ and everything from the asterisk on, then splits on commas.
                // For example, $get_antenna,NAME,r,h,hl1,hl2*cs gives six parts with "get_antenna"
                // first.
                string[] parts = input.TrimStart('$').Split('*')[0].Split(',');  // Убираем контрольную сумму

                if (parts[0] != "get_antenna" || parts.Length < 5)
                    return;

                GNSS_ver_data.name = parts[1];

                if (double.TryParse(parts[2], System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double r))
                    GNSS_ver_data.R = r;

                if (double.TryParse(parts[3], System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double h))
                    GNSS_ver_data.H = h;

                if (double.TryParse(parts[4], System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double hl1))
                {
                    GNSS_ver_data.HL1 = hl1;
                    // When the sentence carries only one offset, HL2 takes the same value as HL1
                    // unless field 5 is present.
                    GNSS_ver_data.HL2 = hl1; // если второй параметр отсутствует
                }

                if (parts.Length >= 6 && double.TryParse(parts[5], System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double hl2))
                {
                    GNSS_ver_data.HL2 = hl2;
                }

            }
            catch
            {
            }
        }

        public async Task ParseGPSver(string input)
        {
            // Убираем $ и контрольную сумму если есть
            try
            {
                string[] parts = input.TrimStart('$').Split('*')[0].Split(',');  // Убираем контрольную сумму

                // Expects $GPSver,<board>. Only the second field is kept, and any exception such
                // as a missing field is swallowed.
                if (parts[0] != "GPSver" || parts.Length < 2)
                    return;

                GNSS_ver_data.board = parts[1];

            }
            catch
            {
            }


        }


        public async Task ParseGps_ver(string input)
        {
            // Убираем $ и контрольную сумму если есть
            try
            {
                string[] parts = input.TrimStart('$').Split('*')[0].Split(',');  // Убираем контрольную сумму

                // Expects $gps,ver,"value". The surrounding quotes are trimmed before the value is
                // stored as oem.
                if (parts[0] != "gps" || parts.Length < 3 || parts[1] != "ver")
                    return;

                string oemValue = parts[2].Trim('"');
                GNSS_ver_data.oem = oemValue;

            }
            catch
            {
            }


        }


        private async Task ParseINSNAVIMessage(string sentence)
        {
            InsNaviParser parser = new InsNaviParser();

            // A new parser is built for every sentence, so nothing carries over between INS lines.
            // The GpsData fields change only when the parse succeeds.
            if (parser.Parse(sentence))
            {
                // СОХРАНЯЕМ IMU ДАННЫЕ
                currentGpsData.Latitude_imu = parser.Latitude;
                currentGpsData.Longitude_imu = parser.Longitude;
                currentGpsData.Altitude_imu = parser.Altitude;

                currentGpsData.pitch_imu = parser.PitchRad;
                currentGpsData.roll_imu = parser.RollRad;
                currentGpsData.yaw_imu = parser.PathRad;

                currentGpsData.TiltDirectionDeg_imu = parser.TiltDirectionGeographicDeg;
        currentGpsData.TiltAngleDeg_imu = parser.TiltAngleDeg;


                // Время получения IMU данных
                currentGpsData.ImuTime = DateTime.UtcNow;
                currentGpsData.IsImuValid = true;

                // статус конкретно для IMU
                if (parser.HasValidSolution())
                {
                    // Quality_imu 4 gates the laser point calculation, and 0 triggers the GGA
                    // quality remap in ParseNmeaSentence.
                    currentGpsData.Quality_imu = 4;
                }
                else
                {
                    currentGpsData.Quality_imu = 0;
                }
            }

        }


        private async Task ParseLaserMessage(string sentence)
        {
            var parser = new LaserMessageParser();
            var parsed = parser.ParseMessage(sentence);

            if (parsed.Status == LaserStatus.MeasurementResult)
            {
                // Только дистанция, без координат
                double distance = parsed.MeasurementResult.Distance;
                // Dist is stored for any nonzero measurement result, even one that IsValid
                // rejects. A zero distance leaves the previous Dist in place.
                if (distance != 0.0)
                {
                    currentGpsData.Dist = distance;
                    // НЕ сохраняем координаты, НЕ устанавливаем флаг валидности
                }
            }

            if (parsed.Status == LaserStatus.MeasurementResult && parsed.IsValid)
            {
                LaserMeasurementResult result = parsed.MeasurementResult;

                // Проверка условий: quality_imu == 4 и dist != 0
                if (currentGpsData.Quality_imu == 4 && currentGpsData.Dist != 0)
                {
                    // The laser point is only computed when the IMU solution is valid (Quality_imu
                    // 4) and a nonzero distance has been stored.
                    var calculator = new LaserPointCalculator();
                    // The start point is the GGA position, not the IMU position. IMU angles set
                    // the direction, and the laser message supplies angle corrections, mount
                    // offsets and distance correction.
                    var pointA = (currentGpsData.Latitude, currentGpsData.Longitude, currentGpsData.Altitude);

                    // Углы ориентации от IMU
                    double roll = currentGpsData.roll_imu;
                    double pitch = currentGpsData.pitch_imu;
                    double yaw = currentGpsData.yaw_imu;

                    // Поправки и смещения лазера
                    double deltaRoll = result.Roll;
                    double deltaPitch = result.Pitch;
                    double deltaYaw = result.Yaw;
                    double offsetX = result.OffsetX;
                    double offsetY = result.OffsetY;
                    double offsetZ = result.OffsetZ;
                    double distanceL = result.Distance;
                    double distanceCorrection = result.DistanceCorrection;

                    var pointL = calculator.CalculatePointL(pointA, roll, pitch, yaw,
                        deltaRoll, deltaPitch, deltaYaw, offsetX, offsetY, offsetZ, distanceL, distanceCorrection);

                    // Сохранение результата L
                    currentGpsData.Latitude_laser = pointL.Item1;
                    currentGpsData.Longitude_laser = pointL.Item2;
                    currentGpsData.Altitude_laser = pointL.Item3;

                    // Время лазера и флаг валидности
                    currentGpsData.LaserTime = DateTime.UtcNow;
                    // IsLaserValid is what CheckAndProcessCompleteData waits for in IMU-plus-laser
                    // mode.
                    currentGpsData.IsLaserValid = true;

                    
                }
            }


        }


        private async Task ParseGstMessage(string sentence)
        {
            string[] parts = sentence.Split(',');
            if (parts.Length < 8)
                return;

            // Очищаем старые данные перед записью новых
            currentGpsData.LatitudeError = 0;
            currentGpsData.LongitudeError = 0;
            currentGpsData.HeightError = 0;

            // If any of fields 2 to 7 or the height field fails to parse, the errors stay at the
            // zeros just written. That blocks GNSS-only surveying, which requires nonzero errors.
            if (double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double rmsValue) &&
                double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double semiMajorAxis) &&
                double.TryParse(parts[4], NumberStyles.Float, CultureInfo.InvariantCulture, out double semiMinorAxis) &&
                double.TryParse(parts[5], NumberStyles.Float, CultureInfo.InvariantCulture, out double orientation) &&
                double.TryParse(parts[6], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitudeError) &&
                double.TryParse(parts[7], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitudeError))
            {
                // 🔥 ОБРАБАТЫВАЕМ ПОСЛЕДНИЙ ПАРАМЕТР - с проверкой
                string heightErrorPart = parts[8];
                // The last field carries the checksum. For example, 0.025 followed by *cs is cut
                // back to 0.025.
                int asteriskIndex = heightErrorPart.IndexOf('*');
                if (asteriskIndex != -1)
                {
                    heightErrorPart = heightErrorPart.Substring(0, asteriskIndex);
                }

                // Парсим высоту
                if (double.TryParse(heightErrorPart, NumberStyles.Float, CultureInfo.InvariantCulture, out double heightError))
                {
                    // Сохраняем данные
                    currentGpsData.LatitudeError = latitudeError;
                    currentGpsData.LongitudeError = longitudeError;
                    currentGpsData.HeightError = heightError;
                    currentGpsData.GstTime = DateTime.UtcNow;
                    currentGpsData.IsGstValid = true;
                }
            }
        }



        private async Task CheckAndProcessCompleteData()
        {
            // GNSS-only mode surveys at most once per GGA epoch, and only when every listed field
            // is nonzero and an RMC date is present.
            if (!mainForm.imuison && !mainForm.laserison)
            {
                if (!mainForm.gga_time.Equals(GGA_time))
                {
                    // The epoch is recorded before the field checks, so an epoch with missing data
                    // is skipped rather than retried on a later sentence.
                    mainForm.gga_time = GGA_time;

                    if (currentGpsData.Latitude != 0 &&
                        currentGpsData.Longitude != 0 &&
                        currentGpsData.Altitude != 0 &&
                        currentGpsData.LatitudeError != 0 &&
                        currentGpsData.LongitudeError != 0 &&
                        currentGpsData.HeightError != 0 &&
                        currentGpsData.Quality != 0 &&
                        currentGpsData.Sats != 0 &&
                        !string.IsNullOrEmpty(currentGpsData.DateRmc))
                    {
                        double Latitude = currentGpsData.Latitude;
                        double Longitude = currentGpsData.Longitude;
                        double Altitude = currentGpsData.Altitude;
                        await pre_survey(Latitude, Longitude, Altitude);
                    }
                }
            }
            // IMU mode has no epoch or completeness check: every incoming sentence reaches
            // pre_survey, which limits the rate.
            if (mainForm.imuison && !mainForm.laserison)
            {
                double Latitude = currentGpsData.Latitude_imu;
                double Longitude = currentGpsData.Longitude_imu;
                double Altitude = currentGpsData.Altitude_imu;
                await pre_survey(Latitude, Longitude, Altitude);
            }
            if (mainForm.imuison && mainForm.laserison)
            {

                if (currentGpsData.IsLaserValid)
                {
                    // The laser coordinates are nullable and fall back to 0. They are copied into
                    // locals before ResetLaserData runs, so the reset cannot affect this point.
                    double Latitude = currentGpsData.Latitude_laser ?? 0;
                    double Longitude = currentGpsData.Longitude_laser ?? 0;
                    double Altitude = currentGpsData.Altitude_laser ?? 0;
                    currentGpsData.ResetLaserData();
                    await pre_survey(Latitude, Longitude, Altitude);
                }
            }
        }


        private async Task pre_survey(double Latitude, double Longitude, double Altitude)
        {
            // Calls closer than 900 ms to the last accepted call are dropped, not queued. For
            // example, calls at 0 ms, 500 ms and 1000 ms run the first and the last.
            DateTime now = DateTime.UtcNow;

            // Проверяем, прошло ли достаточно времени с последнего выполнения
            if (now - _lastExecutionTime < _minInterval)
                return;

            // The timestamp is taken before the transform and survey call, so a call that throws
            // still counts against the interval.
            _lastExecutionTime = now;

            // 🔥 ТОЛЬКО ПРЕОБРАЗОВАНИЕ ДЛЯ ЛОКАЛЬНЫХ КООРДИНАТ
            string projString = mainForm.ProjString;
            // Item1, Item2 and Item3 become LocalX, LocalY and LocalZ. In every fallback case
            // these are longitude, latitude and altitude, in that order.
            Tuple<double, double, double> localCoordinates = TransformCoordinates(Latitude, Longitude, Altitude, projString);

            // СОХРАНЯЕМ ЛОКАЛЬНЫЕ КООРДИНАТЫ ТОЛЬКО ДЛЯ PRE_SURVEY
            currentGpsData.LocalX = localCoordinates.Item1;
            currentGpsData.LocalY = localCoordinates.Item2;
            currentGpsData.LocalZ = localCoordinates.Item3;

            // The whole shared record is passed along with its LocalX/Y/Z filled in, along with
            // whatever other fields the parsers last wrote.
            await mainForm.survey.ProcessGNSSAsync(currentGpsData);

        }



        private double ConvertToDecimalDegrees(double coordinate, string direction)
        {
            // Splits ddmm.mmmm into degrees and minutes. For example, 5530.5 with N gives 55 +
            // 30.5/60 = 55.508333. With S or W the result is negated.
            int degrees = (int)(coordinate / 100);
            double minutes = coordinate % 100;
            double result = degrees + minutes / 60;

            if (direction == "S" || direction == "W")
                result = -result;

            return result;
        }

        public Tuple<double, double, double> TransformCoordinates(double latitude, double longitude, double altitude, string fileContent)
        {
            if (double.IsNaN(latitude) || double.IsNaN(longitude) || double.IsNaN(altitude))
            {
                // A NaN coordinate, an empty projection string or a transform failure all return
                // the input unchanged, with longitude first so X and Y keep their east and north
                // order.
                return Tuple.Create(longitude, latitude, altitude);
            }

            if (string.IsNullOrWhiteSpace(fileContent))
            {
                return Tuple.Create(longitude, latitude, altitude);
            }

            try
            {
                // Используем единый преобразователь с полной логикой
                using (var transformer = new UniversalCoordinateTransformer())
                {
                    // A new transformer is created and disposed for each point; the projection
                    // text is passed along every time.
                    var result = transformer.TransformFromWgs84(longitude, latitude, altitude, fileContent);
                    return Tuple.Create(result.Item1, result.Item2, result.Item3);
                }
            }
            catch (Exception)
            {
                return Tuple.Create(longitude, latitude, altitude);
            }
        }




        /// <summary>
        /// Uses 9999 as a shown-already marker: after quality or satellites are written to the
        /// form, the field is set to 9999 so it is not shown again until a new GGA overwrites it.
        /// </summary>
        private void UpdateStatusLabel()
        {
            string statusText = string.Empty;

            if (currentGpsData.BatteryLevel != 0)
            {

                mainForm.Battery_GNSS_text(currentGpsData.BatteryLevel);
            }

            if (currentGpsData.Quality != 9999)
            {
                switch (currentGpsData.Quality)
                {
                    case 1:
                        statusText = "GPS";
                        break;
                    case 2:
                        statusText = "DGPS";
                        break;
                    case 4:
                        statusText = $"FIX";
                        break;
                    case 5:
                        statusText = $"Float";
                        break;
                    case 6:
                        statusText = "Estim";
                        break;
                    case 7:
                        statusText = "Manual";
                        break;
                    case 8:
                        statusText = "Sim";
                        break;
                    case 9:
                        statusText = "WAAS";
                        break;

                    case 16:
                        statusText = $"PConv";
                        break;
                    case 15:
                        statusText = $"PFix";
                        break;
                    default:
                        statusText = "OFF";
                        break;
                }
                currentGpsData.Quality = 9999;
                mainForm.Invoke(new MethodInvoker(() => { mainForm.lblStatus.Text = statusText; }));
            }

            if (currentGpsData.Sats != 9999)
            {
                mainForm.Invoke(new MethodInvoker(() => { mainForm.sat_label.Text = currentGpsData.Sats.ToString(); }));
                currentGpsData.Sats = 9999;
            }

            string heightErrorString = currentGpsData.HeightError.ToString("F3");
            // Horizontal error is the root sum of squares of the latitude and longitude errors.
            // For example, 0.03 and 0.04 give 0.050. Height error is shown as is with three
            // decimals.
            double combinedError = Math.Sqrt(
            Math.Pow(currentGpsData.LatitudeError, 2) +
            Math.Pow(currentGpsData.LongitudeError, 2)
                );
            string combinedErrorString = combinedError.ToString("F3");


            mainForm.Invoke(new MethodInvoker(() =>
            {
                mainForm.label19.Text = combinedErrorString;
                mainForm.label20.Text = heightErrorString;
            }));
        }


        /// <summary>
        /// Satellite count and quality text are prepared before the Invoke, so the UI thread only
        /// sets labels.
        /// </summary>
        private void UpdateGGALabel()
        {
            string satText = currentGpsData.Sats.ToString();
            string statusText = string.Empty;

            // Codes with no case, such as 3, show OFF just like 0. Codes 15 and 16 are the values
            // ParseNmeaSentence can remap to.
            switch (currentGpsData.Quality)
            {
                case 0:
                    statusText = "OFF";
                    break;
                case 1:
                    statusText = "GPS";
                    break;
                case 2:
                    statusText = "DGPS";
                    break;
                case 4:
                    statusText = $"FIX";
                    break;
                case 5:
                    statusText = $"Float";
                    break;
                case 6:
                    statusText = "Estim";
                    break;
                case 7:
                    statusText = "Manual";
                    break;
                case 8:
                    statusText = "Sim";
                    break;
                case 9:
                    statusText = "WAAS";
                    break;

                case 16:
                    statusText = $"PConv";
                    break;
                case 15:
                    statusText = $"PFix";
                    break;
                default:
                    statusText = "OFF";
                    break;
            }

            // Invoke runs the delegate on the form's UI thread and blocks this caller until the
            // labels are set.
            mainForm.Invoke(new MethodInvoker(() =>
            {
                mainForm.sat_label.Text = satText;
                mainForm.lblStatus.Text = statusText;
            }));
        }



        private void UpdateGSTLabel()
        {

            // Same error display as in UpdateStatusLabel. After a failed GST parse it shows 0.000
            // for both values.
            string heightErrorString = currentGpsData.HeightError.ToString("F3");
            double combinedError = Math.Sqrt(
            Math.Pow(currentGpsData.LatitudeError, 2) +
            Math.Pow(currentGpsData.LongitudeError, 2)
                );
            string combinedErrorString = combinedError.ToString("F3");

            mainForm.Invoke(new MethodInvoker(() =>
            {
                mainForm.label19.Text = combinedErrorString;
                mainForm.label20.Text = heightErrorString;
            }));
        }

        private void UpdateBATLabel()
        {
            // A battery level of 0, or one that never parsed, leaves the battery display
            // untouched.
            if (currentGpsData.BatteryLevel != 0)
            {
                mainForm.Battery_GNSS_text(currentGpsData.BatteryLevel);
            }
        }
    }

}
