using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TelteVio.Devices;
using System.Net.Http;
using WindowsInput;
using System.Windows.Forms;
using static TelteVio.UniversalCoordinateTransformer;
using static TelteVio.LaserMessageParser;
using TelteVio;


namespace TelteVio
{
public class NmeaDataProcessor
{
    private GpsData currentGpsData;
    private readonly MainForm mainForm;
    public string GGA_time = "";

    // Ограничение по времени для слишком быстрой обработки сырых данных
    private DateTime _lastExecutionTime = DateTime.MinValue;
    private readonly TimeSpan _minInterval = TimeSpan.FromMilliseconds(900);

    /// <summary>
    /// Requires MainForm.CurrentInstance to exist already and throws InvalidOperationException
    /// otherwise.
    /// </summary>
    public NmeaDataProcessor()
    {
        mainForm = MainForm.CurrentInstance;
        if (mainForm == null)
        {
            throw new InvalidOperationException("MainForm не инициализирован");
        }
    }

    /// <summary>
    /// Получение RTK устройства из DeviceManager
    /// </summary>
    private Devices.UniversalRTK GetRtkDevice()
    {
        // Returns the first connected UniversalRTK, or null when there is no manager, no such
        // device, or any exception.
        try
        {
            var deviceManager = DeviceManager.Instance;
            return deviceManager?.GetDevicesByType("RTK")
                .FirstOrDefault(d => d.IsConnected && d is Devices.UniversalRTK) as Devices.UniversalRTK;
        }
        catch
        {
            return null;
        }
    }
        public async Task ParseNmeaSentence(string sentence)
        {
            try
            {
                if (Regex.IsMatch(sentence, @"^\$[A-Z]{2}GGA"))
                {
                    await ParseGgaMessage(sentence);
                    // The remap happens after the GGA fields are parsed and before the label is
                    // drawn. With the IMU switched on but no IMU solution (Quality_imu 0), a
                    // reported fix (4) is shown as Float (5) and a preliminary fix (15) as PConv
                    // (16). Quality_imu is set only by the INS and SLANTAPA parsers.
                    if (mainForm.imuison && currentGpsData.Quality_imu == 0 && currentGpsData.Quality == 4)
                    {
                        currentGpsData.Quality = 5;
                    } //Для всех остальных GNSS приемников "4"(точное решение) приравниваем к значению fix float (value 5).    
                    if (mainForm.imuison && currentGpsData.Quality_imu == 0 && currentGpsData.Quality == 15)
                    {
                        currentGpsData.Quality = 16;
                    } //Для всех остальных GNSS приемников "15"(Предварительные позиционные координаты) приравниваем к значению pre-convergent (value 16).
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
                else if (Regex.IsMatch(sentence, @"^#GET,POWER\.BATTERYLEVEL"))
                {
                    await ParseBATMessageNew(sentence);
                    UpdateBATLabel();
                }
                else if (Regex.IsMatch(sentence, @"^\$INS.NAVI"))
                {
                    await ParseINSNAVIMessage(sentence);
                }
                else if (sentence.Contains("SLANTAPA")) // Новый формат Unicore
                {
                    await ParseSLANTAPAMessage(sentence);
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
                else if (sentence.IndexOf("VERSIONA,response: OK", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                     await ParseVersiona(sentence);
                }
                else if (sentence.Contains("SLANTSTATUSA"))
                {
                    await ParseSLANTSTATUSA(sentence);
                }
                else
                {
                }
                // Runs after every sentence, recognised or not. If any parser throws, the catch
                // below swallows it and this step is skipped for that sentence.
                await CheckAndProcessCompleteData();
            }

            catch (Exception ex)
            {
            }

        }

        private async Task ParseGgaMessage(string sentence)
        {
            string[] parts = sentence.Split(',');

            if (parts.Length >= 15)
            {
                // Quality and satellite count are stored before the coordinate check. They update
                // even when the position fields are empty, as in a sentence without a fix.
                currentGpsData.Quality = int.TryParse(parts[6], out var quality) ? quality : 0;
                currentGpsData.Sats = int.TryParse(parts[7], out var sats) ? sats : 0;

                if (double.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double lat) && double.TryParse(parts[4], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double lon) &&
                    double.TryParse(parts[9], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double alt) && double.TryParse(parts[11], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double alt_geoid))
                {
                    // gnss_time drops the fractional seconds, e.g. "123519.00" becomes "123519".
                    // GGA_time keeps the full field and serves as the epoch key in
                    // CheckAndProcessCompleteData.
                    string[] time = parts[1].Split('.');
                    mainForm.gnss_time = time[0];
                    GGA_time = parts[1];
                    lat = ConvertToDecimalDegrees(lat, parts[3]);
                    lon = ConvertToDecimalDegrees(lon, parts[5]);
                    try
                    {

                        if (double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double time_gga))
                        {
                            currentGpsData.Time = time_gga;
                        }
                        currentGpsData.Latitude = lat;
                        currentGpsData.Longitude = lon;
                        currentGpsData.Altitude = alt;
                        currentGpsData.Altitude_geoid = alt_geoid;
                        currentGpsData.Quality = quality;
                        currentGpsData.Sats = sats;
                        currentGpsData.GpsTime = DateTime.UtcNow;
                        currentGpsData.IsGpsValid = true;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    if (mainForm.GNSS_rb.Checked)
                    {
                    }
                }
            }
        }

        private async Task ParseRmcMessage(string sentence)
        {
            string[] parts = sentence.Split(',');

            if (parts.Length >= 12)
            {
                if (double.TryParse(parts[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double lat) && double.TryParse(parts[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double lon))
                {
                    lat = ConvertToDecimalDegrees(lat, parts[4]);
                    lon = ConvertToDecimalDegrees(lon, parts[6]);

                    // Only the date field and its timestamp are kept from RMC, and only when both
                    // position fields parse.
                    currentGpsData.DateRmc = parts[9];
                    currentGpsData.RmcTime = DateTime.UtcNow;
                    currentGpsData.IsRmcValid = true;
                    mainForm.gnss_date = parts[9];
                }
                else
                {
                }
            }
        }
        private async Task ParseBATMessage(string sentence)
        {
            string[] parts = sentence.Split(',');
            // The battery value is the text between the first comma and '*', e.g. "85" becomes 85.
            string[] parts1 = parts[1].Split('*');
            if (parts.Length >= 1)
            {

                if (double.TryParse(parts1[0], out double bat))
                {
                    currentGpsData.BatteryLevel = bat;
                    currentGpsData.BatTime = DateTime.UtcNow;
                    currentGpsData.IsBatValid = true;
                }
                else
                {
                }
            }
        }

        private async Task ParseBATMessageNew(string sentence)
        {
            string[] parts = sentence.Split(',');

            if (parts.Length >= 3)
            {

                string[] valueAndChecksum = parts[2].Split('*');
                // The third field carries a percent sign, e.g. "76%" becomes 76.
                string batteryValue = valueAndChecksum[0].Replace("%", "");

                if (double.TryParse(batteryValue, out double bat))
                {
                    
                    currentGpsData.BatteryLevel = bat;
                    currentGpsData.BatTime = DateTime.UtcNow;
                    currentGpsData.IsBatValid = true;
                }
            }
        }

         /// <summary>
         /// HL1 is required, since at least 5 fields are needed. HL2 is optional and, when missing
         /// or unparsable, keeps the HL1 value. R, H, HL1 and HL2 are parsed with the invariant
         /// culture, so the decimal point is always '.'.
         /// </summary>
         private async Task ParseGet_antenna(string input)
        // Разобрать строку формата:
        // $get_antenna,<name>,<R>,<H>,<HL1>,<HL2>*<checksum>
        {
            try
            {
                // Убираем ведущий $ и всё после * (контрольную сумму)
                var core = input.TrimStart('$').Split('*')[0];
                var parts = core.Split(',');

                if (parts.Length < 5) return;
                if (parts[0] != "get_antenna") return;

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
                    // Set here so that a reply with only four values still leaves HL2 defined.
                    GNSS_ver_data.HL2 = hl1; // по умолчанию HL2 равен HL1, если HL2 не указан
                }

                if (parts.Length >= 6 &&
                    double.TryParse(parts[5], System.Globalization.NumberStyles.Any,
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


            try
            {
                var core = input.TrimStart('$').Split('*')[0];
                var parts = core.Split(',');

                if (parts[0] != "GPSver" || parts.Length < 2)
                    return;

                
                GNSS_ver_data.board = parts[1];
                
            }

            catch
            {
            }

        }
        /// <summary>
        /// Any line containing the Unicore VERSIONA OK reply switches the protocol to "unicore".
        /// The content of the line is not read.
        /// </summary>
        public async Task ParseVersiona(string input)
        {
            GNSS_ver_data.protocol = $"unicore";
            Console.Write(GNSS_ver_data.protocol);
        }
        public async Task ParseSLANTSTATUSA(string input)

        {
            try
            {
                // Убираем префикс # и суффикс после * (контрольная сумма)
                string cleanInput = input.TrimStart('#').Split('*')[0];
                
                // Разделяем по ; и берем вторую часть
                string[] semicolonParts = cleanInput.Split(';');
                if (semicolonParts.Length < 2) return;
                
                string secondPart = semicolonParts[1];
                
                // Разделяем по комме и берем первое значение (статус IMU)
                string[] commaParts = secondPart.Split(',');
                string IMU_status = commaParts[0];
                GNSS_ver_data.imu_status = IMU_status;

                UpdateIMULabel(IMU_status);

            }

            catch
            {
            }

        }

        public async Task ParseGps_ver(string input)
        {
            try
            {
                // Убираем префикс $ и суффикс после * (контрольная сумма)
                var core = input.TrimStart('$').Split('*')[0];
                var parts = core.Split(',');

                if (parts[0] != "gps" || parts.Length < 3 || parts[1] != "ver") return;

                // Берём третий параметр и убираем кавычки
                string oemValue = parts[2].Trim('"');

                GNSS_ver_data.oem = oemValue;

            }

            catch
            {
            }

        }

        private async Task ParseINSNAVIMessage(string sentence)
        {

            var parser = new InsNaviParser();   //Если получилось дерешфировать новое сообщение то IMU активен
            if (parser.Parse(sentence))
            {
                currentGpsData.Latitude_imu = parser.Latitude;
                currentGpsData.Longitude_imu = parser.Longitude;
                currentGpsData.Altitude_imu = parser.Altitude;

                //  ДАННЫЕ В РАДИАНАХ (для математических вычислений)
                currentGpsData.pitch_imu = parser.PitchRad;        // в радианах
                currentGpsData.roll_imu = parser.RollRad;          // в радианах
                currentGpsData.yaw_imu = parser.PathRad;           // в радианах

                currentGpsData.TiltDirectionDeg_imu = parser.TiltDirectionGeographicDeg;
                currentGpsData.TiltAngleDeg_imu = parser.TiltAngleDeg;

                currentGpsData.ImuTime = DateTime.UtcNow;
                currentGpsData.IsImuValid = true;

                // Quality_imu 4 gates both the laser point calculation and the GGA quality remap
                // in ParseNmeaSentence.
                if (parser.HasValidSolution())
                {
                    currentGpsData.Quality_imu = 4;  // Высокая точность
                }
                else {
                    currentGpsData.Quality_imu = 0;  // предупреждение не стали так как работа с новыми приемниками
                }
                
            }
        }
        private async Task ParseSLANTAPAMessage(string sentence)
        {


            var parser = new SlantapParser();
            if (parser.Parse(sentence))
            {
                
                 currentGpsData.Latitude_imu = parser.Latitude;
                 currentGpsData.Longitude_imu = parser.Longitude;
                 currentGpsData.Altitude_imu = parser.Height;
                
                 //  Наклон и азимут из SLANTAPA (в градусах)
                 currentGpsData.TiltAngleDeg_imu = parser.SlantAngle;           // наклон в градусах
                 currentGpsData.TiltDirectionDeg_imu = parser.SlantAzimuth;     // азимут в градусах

                // SLANTAPA НЕ содержит углы крена/тангажа/рыскания
                // Устанавливаем в 0
                 currentGpsData.pitch_imu = 0;
                 currentGpsData.roll_imu = 0;
                 currentGpsData.yaw_imu = 0;

                currentGpsData.ImuTime = DateTime.UtcNow;
                currentGpsData.IsImuValid = true;

                if (parser.IsDataValid)
                {
                    currentGpsData.Quality_imu = 4;  // Высокая точность - решение валидно
                    Console.WriteLine($"✓ SLANTAPA решение: Lat={parser.Latitude:F9}, Lon={parser.Longitude:F9}, Hgt={parser.Height:F3}");
                    Console.WriteLine($"  Наклон: {parser.SlantAngle:F2}°, Азимут: {parser.SlantAzimuth:F2}°");
                    Console.WriteLine($"  СКО: Lat={parser.LatStd:F4}м, Lon={parser.LonStd:F4}м, Hgt={parser.HgtStd:F4}м");
                    
                }
                else
                {
                    currentGpsData.Quality_imu = 0;  // Нет точного решения
                    Console.WriteLine("✗ Нет SLANTAPA решения (ValidFlag=0)");
                }
            }
        }
        private async Task ParseLaserMessage(string sentence)
        {
            var parser = new LaserMessageParser();
            ParsedLaserMessage result = parser.ParseMessage(sentence);

            if (result.Status == LaserStatus.MeasurementResult)
            {
                
                var distance = result.MeasurementResult.Distance;
                if (distance != 0) {
                    currentGpsData.Dist = distance;
                }
                
            }


            if (result.Status == LaserStatus.LaserOn)
            {
            }


            if (result.Status == LaserStatus.LaserOff)
            {
            }


            if (result.Status == LaserStatus.MeasurementResult && result.IsValid)
            {
                
                // The laser point is computed only when the IMU reported a valid solution
                // (Quality_imu 4) and a nonzero distance has been stored. A zero reading keeps the
                // previous Dist.
                if (currentGpsData.Quality_imu == 4 && currentGpsData.Dist != 0)
                {
                    // The start point is taken from the GGA fields Latitude, Longitude and
                    // Altitude, not from the _imu fields. The receiver angles come from the last
                    // INS or SLANTAPA message, and after SLANTAPA they are all zero.
                    var calculator = new LaserPointCalculator();

                    // Начальная точка (из предыдущего пакета - imu):
                    var pointA = (
                        latitude: currentGpsData.Latitude,
                        longitude: currentGpsData.Longitude,
                        altitude: currentGpsData.Altitude
                    );

                    // Ориентация статичного GNSS-приемника:
                    double pitch = currentGpsData.pitch_imu;
                    double yaw = currentGpsData.yaw_imu;
                    double roll = currentGpsData.roll_imu;

                    // Данные из пакета (лазерный дальномер):
                    var lr = result.MeasurementResult;

                    double dpitch  = lr.Pitch;
                    double droll   = lr.Roll;
                    double dYaw    = lr.Yaw;
                    
                    double dX = lr.OffsetX;
                    double dY = lr.OffsetY;
                    double dZ = lr.OffsetZ;

                    // Значение расстояния дальномера и его корректировка:
                    double L = lr.Distance;
                    double dL = lr.DistanceCorrection;

                    // Вычисляем точку L (если используются углы в градусах)
                    (double Latitude, double Longitude, double Height) pointL =
                        calculator.CalculatePointL(
                            pointA,             // ориентирование GNSS приемника
                            roll, pitch, yaw,   //  
                            droll, dpitch, dYaw, // 
                            dX, dY, dZ,         // Дельта парамтера крепления лазера к оси X,Y,Z 
                            L, dL               // значение дальномера и его корректировка
                        );



                    currentGpsData.Latitude_laser  = pointL.Latitude;
                    currentGpsData.Longitude_laser = pointL.Longitude;
                    currentGpsData.Altitude_laser  = pointL.Height;

                    currentGpsData.LaserTime = DateTime.UtcNow;
                    currentGpsData.IsLaserValid = true;


                }
            }
        }

        private async Task ParseGstMessage(string sentence) // Данные точности определения координат (метры)
        {
            string[] parts = sentence.Split(',');

            if (parts.Length >= 8)
            {
                // Errors are reset before parsing. A sentence that fails to parse leaves zeros,
                // which blocks GNSS-only submission in CheckAndProcessCompleteData.
                currentGpsData.LatitudeError = 0;
                currentGpsData.LongitudeError = 0;
                currentGpsData.HeightError = 0;


                if (double.TryParse(parts[2], out double rms_value) &&
                    double.TryParse(parts[3], out double semi_major_axis) &&
                    double.TryParse(parts[4], out double length_minor_semi_axis) &&
                    double.TryParse(parts[5], out double semi_major_axis_orientation) &&
                    double.TryParse(parts[6], out double latitude_error) &&
                    double.TryParse(parts[7], out double longitude_error))
                {
                    // The last field (index 8) is the height error and carries the checksum after
                    // '*', which must be stripped before parsing.
                    string height_errorPart = parts[8];
                    int asteriskIndex = height_errorPart.IndexOf('*');
                    if (asteriskIndex != -1)
                    {
                        height_errorPart = height_errorPart.Substring(0, asteriskIndex);
                    }

                    if (double.TryParse(height_errorPart, out double height_error))
                    {
                        currentGpsData.LatitudeError = latitude_error;
                        currentGpsData.LongitudeError = longitude_error;
                        currentGpsData.HeightError = height_error;

                        currentGpsData.GstTime = DateTime.UtcNow;
                        currentGpsData.IsGstValid = true;
                    }
                    else
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the position source from the two MainForm switches. GNSS only uses the GGA
        /// position, IMU without laser uses the INS/SLANTAPA position, and IMU with laser uses the
        /// computed laser point. With laser on and IMU off, no branch matches and nothing is
        /// submitted.
        /// </summary>
        private async Task CheckAndProcessCompleteData()
        {
            if (!mainForm.imuison && !mainForm.laserison)
            {
                if (!mainForm.gga_time.Equals(GGA_time))
                {
                    // gga_time is updated before the completeness check. An epoch that fails the
                    // check is not retried when later sentences such as GST fill in the missing
                    // values.
                    mainForm.gga_time = GGA_time;
                    // Every value must be nonzero, so a GST error of exactly 0 or an unparsed GST
                    // blocks submission just like a missing fix.
                    if (currentGpsData.Latitude != 0 &&
                        currentGpsData.Longitude != 0 &&
                        currentGpsData.Altitude != 0 &&
                        currentGpsData.LatitudeError != 0 &&
                        currentGpsData.LongitudeError != 0 &&
                        currentGpsData.HeightError != 0 &&
                        currentGpsData.Quality != 0 &&
                        currentGpsData.Sats != 0)
                    {

                        double latitude = currentGpsData.Latitude;
                        double longitude = currentGpsData.Longitude;
                        double altitude = currentGpsData.Altitude;

                        await pre_survey(latitude, longitude, altitude);
                    }
                }
            }


            // No per-epoch deduplication here: this runs after every dispatched sentence and
            // relies on the 900 ms throttle in pre_survey.
            if (mainForm.imuison && !mainForm.laserison)
            {
                double latitude = currentGpsData.Latitude_imu;
                double longitude = currentGpsData.Longitude_imu;
                double altitude = currentGpsData.Altitude_imu;

                await pre_survey(latitude, longitude, altitude);
            }

            if (mainForm.imuison && mainForm.laserison )
            {
                if (currentGpsData.IsLaserValid)
                {
                    double latitude = currentGpsData.Latitude_laser ?? default(double);
                    double longitude = currentGpsData.Longitude_laser ?? default(double);
                    double altitude = currentGpsData.Altitude_laser ?? default(double);
                    
                    // Laser data is cleared before submission, so each computed laser point
                    // reaches pre_survey at most once.
                    currentGpsData.ResetLaserData();

                    await pre_survey(latitude, longitude, altitude);
                }
            }
        }
        /// <summary>
        /// Transforms one position into the selected local grid and hands the whole currentGpsData
        /// to survey. Calls arriving within 900 ms of the last accepted one return without
        /// transforming or submitting anything.
        /// </summary>
        private async Task pre_survey(double latitude, double longitude, double altitude) //Вывод итоговых координат.
        {
            DateTime now = DateTime.UtcNow;
            if (now - _lastExecutionTime < _minInterval)
                return; // слишком рано — выходим

            // The slot is taken before the transformation runs. A call that later logs a missing
            // device or CRS still blocks others for 900 ms.
            _lastExecutionTime = now;

            string projString = mainForm.ProjString;
            
            // Если используется RTCM, получаем WKT2 от UniversalRTK
            if (projString == "RTCM 1021-1027")
            {
                // A missing device and a device without a ready CRS are logged separately. In both
                // cases LocalX, LocalY and LocalZ keep their previous values and are still
                // submitted below.
                var rtkDevice = GetRtkDevice();
                if (rtkDevice != null && rtkDevice.IsCrsReady)
                {

                    if (rtkDevice.Transformer != null && rtkDevice.Transformer.IsReady)
                    {
                        // Одношаговое преобразование WGS84 → Local с кэшированными параметрами
                        var local = rtkDevice.Transformer.TransformWgs84ToLocal(longitude, latitude, altitude);
                        Console.WriteLine($"Altitude:"+altitude.ToString());
                        // The RTCM transformer result is stored with its first two axes swapped:
                        // element 1 goes to LocalX and element 0 to LocalY.
                        currentGpsData.LocalX = local[1];
                        currentGpsData.LocalY = local[0];
                        currentGpsData.LocalZ = local[2];

                    }
                    else
                    {
                    // Fallback: Старый способ
                    string wkt2 = rtkDevice.GetWkt2();
                    var localCoordinates = TransformCoordinates_RTCM(
                        latitude, longitude, altitude,
                        wkt2,
                        rtkDevice.WktConverter);
                        currentGpsData.LocalX = localCoordinates.Item1;
                        currentGpsData.LocalY = localCoordinates.Item2;
                        currentGpsData.LocalZ = localCoordinates.Item3;
                        Console.WriteLine($"TransformCoordinates_RTCM");
                    }
                }
                else if (rtkDevice == null)
                {
                    mainForm.LogEvent("RTK устройство не найдено");
                }
                else
                {
                    mainForm.LogEvent("СК не получена");
                }
            }
            else
            {
                // Обычный путь для PROJ.4 или MapInfo
                var localCoordinates = TransformCoordinates(latitude, longitude, altitude, projString);

                // On NaN input, an empty projection string or a transform exception,
                // TransformCoordinates returns (longitude, latitude, altitude) unchanged. LocalX
                // then holds longitude and LocalY holds latitude.
                currentGpsData.LocalX = localCoordinates.Item1;
                currentGpsData.LocalY = localCoordinates.Item2;
                currentGpsData.LocalZ = localCoordinates.Item3;
            }
            
            await mainForm.survey.ProcessGNSSAsync(currentGpsData);
        }
        /// <summary>
        /// Converts NMEA ddmm.mmmm or dddmm.mmmm to signed decimal degrees. For example, 5545.1234
        /// splits into 55 degrees and 45.1234 minutes, giving 55 + 45.1234/60 = 55.752057. "S" and
        /// "W" make it negative; any other hemisphere text, including empty, leaves it positive.
        /// </summary>
        private double ConvertToDecimalDegrees(double coordinate, string direction)
        {
            int degrees = (int)(coordinate / 100);
            double minutes = coordinate % 100;
            double decimalDegrees = degrees + (minutes / 60);

            if (direction == "S" || direction == "W")
            {
                decimalDegrees = -decimalDegrees;
            }

            return decimalDegrees;
        }
    public Tuple<double, double, double> TransformCoordinates(double latitude, double longitude, double altitude, string fileContent)
{
    if (double.IsNaN(latitude) ||
        double.IsNaN(longitude) ||
        double.IsNaN(altitude))
    {
        return Tuple.Create(longitude, latitude, altitude);
    }

    if (string.IsNullOrWhiteSpace(fileContent))
    {
        // Возвращаем исходные (WGS84) координаты (если не задана целевая СК)
        
        return Tuple.Create(longitude, latitude, altitude);
    }
                

    try
    {
        using (var transformer = new UniversalCoordinateTransformer())
        {
                // Передаём параметры в выбранную СК: (lon, lat, h → Map-координаты)
                var local = transformer.TransformFromWgs84(longitude, latitude, altitude, fileContent);

                // В протоколе координаты идут в порядке (x, y, z)
                return Tuple.Create(local.Item1, local.Item2, local.Item3);
            }


    }
    catch (Exception ex)
    {
                // При ошибке возвращаем исходные WGS84-координаты
                return Tuple.Create(longitude, latitude, altitude);
    }
}
public Tuple<double, double, double> TransformCoordinates_RTCM(double latitude, double longitude, double altitude,
            string wkt2,
            Devices.RtcmToWktConverter rtcmConverter = null)
{
    if (double.IsNaN(latitude) || 
        double.IsNaN(longitude) || 
        double.IsNaN(altitude))
    {
        return Tuple.Create(longitude, latitude, altitude);
    }
    
    if (string.IsNullOrWhiteSpace(wkt2))
    {
        return Tuple.Create(longitude, latitude, altitude);
    }

    try
    {
        using (var transformer = new UniversalCoordinateTransformer())
        {
            // Передаём параметры в выбранную СК с поддержкой RTCM-сообщения
            var local = transformer.TransformFromWgs84_Rtcm(
                longitude,
                latitude,
                altitude,
                wkt2,
                rtcmConverter);

            // В протоколе координаты идут в порядке (x, y, z)
            return Tuple.Create(local.Item1, local.Item2, local.Item3);
        }
    }
    catch (Exception ex)
    {
        // При ошибке возвращаем исходные WGS84-координаты
        return Tuple.Create(longitude, latitude, altitude);
    }
}
   
    private void UpdateStatusLabel()
    {
        string labelText = string.Empty;

        if (currentGpsData.BatteryLevel != 0)
        {
            mainForm.Battery_GNSS_text(currentGpsData.BatteryLevel);
        }

        if (currentGpsData.Quality != (9999))
        {

            switch (currentGpsData.Quality)
            {

                case 1:
                    labelText = "GPS";
                    break;
                case 2:
                    labelText = "DGPS";
                    break;
                case 4:
                    labelText = "FIX";
                    break;
                case 5:
                    labelText = "Float";
                    break;
                case 6:
                    labelText = "Estim";
                    break;
                case 7:
                    labelText = "Manual";
                    break;
                case 8:
                    labelText = "Sim";
                    break;
                case 9:
                    labelText = "WAAS";
                    break;
                case 16:
                    labelText = "PConv";
                    break;
                case 15:
                    labelText = "PFix";
                    break;
                default:
                    labelText = "OFF";
                    break;
            }
            // 9999 marks the value as already shown. The next call redraws status and satellites
            // only if a new GGA has overwritten it. Because 9999 is nonzero, it still passes the
            // completeness check in CheckAndProcessCompleteData.
            currentGpsData.Quality = 9999;
            mainForm.Invoke((MethodInvoker)(() => { mainForm.lblStatus.Text = labelText; }));
        }

        if (currentGpsData.Sats != (9999))
        {

            mainForm.Invoke((MethodInvoker)(() =>
            {
                mainForm.sat_label.Text = $"{currentGpsData.Sats}";
            }));
            currentGpsData.Sats = 9999;
        }

        string height_errorString = currentGpsData.HeightError.ToString("F3");
        // Planimetric error is the root sum of squares of the latitude and longitude errors. For
        // example, 0.012 and 0.016 give 0.020.
        double Error_plan = Math.Sqrt(Math.Pow(currentGpsData.LatitudeError, 2) + Math.Pow(currentGpsData.LongitudeError, 2));
        string combined_error_String = Error_plan.ToString("F3");

        mainForm.Invoke((MethodInvoker)(() => { mainForm.label19.Text = combined_error_String; }));
        mainForm.Invoke((MethodInvoker)(() => { mainForm.label20.Text = height_errorString; }));

    }
    private void UpdateGGALabel()
    {
        string SatText = $"{currentGpsData.Sats}";
        string labelText = string.Empty;
        switch (currentGpsData.Quality)
        {
            case 0:
                labelText = "OFF";
                break;
            case 1:
                labelText = "GPS";
                break;
            case 2:
                labelText = "DGPS";
                break;
            case 4:
                labelText = "FIX";
                break;
            case 5:
                labelText = "Float";
                break;
            case 6:
                labelText = "Estim";
                break;
            case 7:
                labelText = "Manual";
                break;
            case 8:
                labelText = "Sim";
                break;
            case 9:
                labelText = "WAAS";
                break;
            case 16:
                labelText = "PConv";
                break;
            case 15:
                labelText = "PFix";
                break;
            default:
                labelText = "OFF";
                break;
        }


        // Invoke blocks the receiving thread until the UI thread has applied each text.
        mainForm.Invoke((MethodInvoker)(() => { mainForm.sat_label.Text = SatText; }));
        mainForm.Invoke((MethodInvoker)(() => { mainForm.lblStatus.Text = labelText; }));
    }
    private void UpdateGSTLabel()
    {

        string height_errorString = currentGpsData.HeightError.ToString("F3");
        // Same horizontal error formula as in UpdateStatusLabel. The labels show three decimals.
        double Error_plan = Math.Sqrt(Math.Pow(currentGpsData.LatitudeError, 2) + Math.Pow(currentGpsData.LongitudeError, 2));
        string combined_error_String = Error_plan.ToString("F3");
        mainForm.Invoke((MethodInvoker)(() => { mainForm.label19.Text = combined_error_String; }));
        mainForm.Invoke((MethodInvoker)(() => { mainForm.label20.Text = height_errorString; }));

    }
    private void UpdateIMULabel(string status)
    {
        mainForm.Invoke((MethodInvoker)(() => { mainForm.imu_label.Text = status; }));
        

    }
    private void UpdateBATLabel()
    {
        if (currentGpsData.BatteryLevel != 0)
        {
            mainForm.Battery_GNSS_text(currentGpsData.BatteryLevel);
        }
    }



}
}
