using System;
using System.Globalization;
using OSGeo.OSR;
using MaxRev.Gdal.Core;
using System.Xml;
using System.Linq;
using System.Text;

namespace TelteVio
{
    /// <summary>
    /// Универсальный координатный преобразователь, использующий public API GDAL/OGR
    /// </summary>
    public class UniversalCoordinateTransformer : IDisposable
    {
        private bool _disposed = false;
        private bool _isInitialized = false;
        private HeightCorrectionParams _currentHeightParams;
        private CorrectParams _currentCorrectParams;
        private FourParameters _currentFourParams;
        private SevenParameters _currentSevenParams;
        private EllipsoidParameters _currentEllipsoid;

        public UniversalCoordinateTransformer()
        {
            // Инициализируем GDAL
            InitializeGdal();
        }

        private void InitializeGdal()
        {
            // ConfigureAll must run before any SpatialReference is created. The flag is per
            // instance, so every new transformer calls it again.
            if (!_isInitialized)
            {
                MaxRev.Gdal.Core.GdalBase.ConfigureAll();
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Преобразование с использованием 4-параметрической модели
        /// </summary>
        private (double latitude, double longitude, double altitude) TransformWithFourParams(
            double latitude, double longitude, double altitude,
            CrsType crsType, string processedCrs)
        {
            // Used instead of the general path whenever four-parameter fitting is enabled. The
            // four-parameter step, the height fitting and the CorrectParams shift run here.
            using (var wgs84 = new SpatialReference(""))
            {
                wgs84.SetWellKnownGeogCS("WGS84");

                using (var targetBase = CreateSpatialReference(crsType, processedCrs))
                using (var target = targetBase.Clone())
                {
                    // Promoting the target to 3D lets TransformPoint return a height in points[2].
                    // The change is made on the clone, and both instances are disposed by the
                    // using blocks.
                    target.PromoteTo3D(null);
                    using (var transform = new OSGeo.OSR.CoordinateTransformation(wgs84, target))
                    {
                        double[] points = new double[] { longitude, latitude, altitude };
                        transform.TransformPoint(points);

                        double x = points[0];
                        double y = points[1];
                        double z = points[2];

                        // Применяем 4-параметрическую модель
                        var correctedXY = ApplyFourParameters(x, y);
                        x = correctedXY.x;
                        y = correctedXY.y;

                        // Применяем поправку по высоте, если есть
                        if (_currentHeightParams != null && _currentHeightParams.HasValue)
                        {
                            double correction = CalculateHeightCorrection(y, x);
                            // The height is rebuilt from the input WGS84 altitude, so the z
                            // computed by GDAL is discarded. Without height fitting, z stays as
                            // GDAL returned it.
                            z = altitude - correction;  // Для трансформации из WGS84: вычитаем!
                        }

                        // The CorrectParams shift is added last, as in the general path.
                        if (_currentCorrectParams != null && _currentCorrectParams.HasValue)
                        {
                            x += _currentCorrectParams.Dx;
                            y += _currentCorrectParams.Dy;
                            z += _currentCorrectParams.Dh;
                        }

                        return (x, y, z);
                    }
                }
            }
        }

        /// <summary>
        /// Применение 4-параметрической локальной модели (Helmert 2D)
        /// </summary>
        private (double x, double y) ApplyFourParameters(double x, double y)
        {
            // Without an enabled block the input passes through unchanged.
            if (_currentFourParams == null || !_currentFourParams.Use)
                return (x, y);

            // Ca is in radians. Rotation and scale act about (Orgx, Orgy) before the shift is
            // added. For example, Ck = 1, Ca = π/2, dxLocal = 10 and dyLocal = 0 give dxRot = 0
            // and dyRot = 10.
            double cosAngle = Math.Cos(_currentFourParams.Ca);
            double sinAngle = Math.Sin(_currentFourParams.Ca);

            double dxLocal = x - _currentFourParams.Orgx;
            double dyLocal = y - _currentFourParams.Orgy;

            double dxRot = _currentFourParams.Ck * (dxLocal * cosAngle - dyLocal * sinAngle);
            double dyRot = _currentFourParams.Ck * (dxLocal * sinAngle + dyLocal * cosAngle);

            double xResult = _currentFourParams.Cy + _currentFourParams.Orgx + dxRot;  // ПОМЕНЕНЫ МЕСТАМИ: Cx↔Cy
            double yResult = _currentFourParams.Cx + _currentFourParams.Orgy + dyRot;

            return (xResult, yResult);
        }

        /// <summary>
        /// Геодезическая → геоцентрическая (ECEF)
        /// </summary>
        private (double X, double Y, double Z) GeodeticToGeocentric(double lat, double lon, double h,
                                                                     double a, double invF)
        {
            // Angles are in radians, a is in metres and invF is the inverse flattening. For WGS84
            // (invF = 298.257223563), e2 ≈ 0.00669438. At lat = lon = 0, N equals a, so X = a + h
            // and Y = Z = 0.
            double f = 1.0 / invF;
            double e2 = 2 * f - f * f;

            double sinLat = Math.Sin(lat);
            double cosLat = Math.Cos(lat);
            double cosLon = Math.Cos(lon);
            double sinLon = Math.Sin(lon);

            double N = a / Math.Sqrt(1 - e2 * sinLat * sinLat);

            double X = (N + h) * cosLat * cosLon;
            double Y = (N + h) * cosLat * sinLon;
            double Z = (N * (1 - e2) + h) * sinLat;

            return (X, Y, Z);
        }

        /// <summary>
        /// 7-параметрическое преобразование Хельмерта (ECEF)
        /// </summary>
        private (double X, double Y, double Z) ApplySevenParameters(double X, double Y, double Z,
                                                                     SevenParameters p)
        {
            // Rotations are treated as small angles in radians, so the rotation matrix is
            // linearised. For example, RZ = 1e-6 rad with Y = 3 000 000 m adds 3 m to X. Scale is
            // applied as k = 1 + K.
            double DX = p.DX;
            double DY = p.DY;
            double DZ = p.DZ;
            double RX = p.RX;
            double RY = p.RY;
            double RZ = p.RZ;
            double k = 1.0 + p.K;

            // Формула ГОСТ 51794-2001 для ECEF координат
            // X_тгт = DX + k·(X + RZ·Y - RY·Z)
            double Xt = DX + k * (X + RZ * Y - RY * Z);
            double Yt = DY + k * (-RZ * X + Y + RX * Z);
            double Zt = DZ + k * (RY * X - RX * Y + Z);

            return (Xt, Yt, Zt);
        }

        /// <summary>
        /// Геоцентрическая (ECEF) → геодезическая
        /// </summary>
        private (double lat, double lon, double h) GeocentricToGeodetic(double X, double Y, double Z,
                                                                        double a, double invF)
        {
            // This is the inverse of GeodeticToGeocentric for the given ellipsoid. The starting
            // latitude is the exact value for a point with h = 0; each pass refines it with N
            // taken at the previous latitude.
            double f = 1.0 / invF;
            double e2 = 2 * f - f * f;

            double lon = Math.Atan2(Y, X);
            double p = Math.Sqrt(X * X + Y * Y);
            double lat = Math.Atan2(Z, p * (1 - e2));

            double prevLat;
            do
            {
                prevLat = lat;
                double sinLatPrev = Math.Sin(lat);
                double N = a / Math.Sqrt(1 - e2 * sinLatPrev * sinLatPrev);
                // The loop stops once a pass changes lat by at most 1e-12 rad, about 6 µm on the
                // ground.
                lat = Math.Atan2(Z + e2 * N * sinLatPrev, p);
            } while (Math.Abs(lat - prevLat) > 1e-12);

            double sinLat = Math.Sin(lat);
            double NFinal = a / Math.Sqrt(1 - e2 * sinLat * sinLat);
            double h = p / Math.Cos(lat) - NFinal;

            return (lat, lon, h);
        }

        /// <summary>
        /// Построчная реализация всего 7-параметрического преобразования (для отладки)
        /// </summary>
        private (double lat, double lon, double h) ApplySevenParamsManual(
            double latDeg, double lonDeg, double h)
        {
            // Requires _currentSevenParams and _currentEllipsoid to hold values from a parsed XML
            // definition. The input ellipsoid is fixed to WGS84 and the output uses the local one.
            // Angles are in degrees on both sides and heights in metres.
            var params_ = _currentSevenParams;
            var eParams = _currentEllipsoid;

            // --- перевод в радианы для геодетических функций ---
            double latRad = latDeg * Math.PI / 180.0;
            double lonRad = lonDeg * Math.PI / 180.0;

            // 1. Геодезические → геоцентрические XYZ (в радианах)
            var (X, Y, Z) = GeodeticToGeocentric(latRad, lonRad, h,
                                                 6378137.0, 298.257223563);

            // 2. Применение 7 параметров в геоцентрической системе
            var (Xt, Yt, Zt) = ApplySevenParameters(X, Y, Z, params_);

            // 3. Геоцентрические → геодезические (с параметрами местного эллипсоида)
            var result = GeocentricToGeodetic(Xt, Yt, Zt, eParams.Axis, eParams.Flat);

            // --- возврат результата в градусах ---
            return (result.lat * 180.0 / Math.PI,
                    result.lon * 180.0 / Math.PI,
                    result.h);
        }
        /// <summary>
        /// Трансформирует координаты из WGS84 в заданную систему координат
        /// </summary>
        public (double latitude, double longitude, double altitude) TransformFromWgs84(
            double latitude, double longitude, double altitude, string crsDefinition)
        {
            if (string.IsNullOrWhiteSpace(crsDefinition))
                throw new ArgumentException("Определение системы координат не может быть пустым");

            // Сбрасываем все параметры в начале
            _currentHeightParams = null;
            _currentCorrectParams = null;
            _currentFourParams = null;
            _currentSevenParams = null;
            try
            {
                // Определяем тип входных данных и преобразуем в OSR (или внутренний формат)
                var (crsType, processedCrs) = DetectAndConvertToCrs(crsDefinition);

                // This check has to come after DetectAndConvertToCrs, which fills
                // _currentFourParams as a side effect while parsing XML.
                if (_currentFourParams != null && _currentFourParams.Use)
                {
                    return TransformWithFourParams(latitude, longitude, altitude,
                                                    crsType, processedCrs);
                }
                // Создаем исходную систему координат (WGS84)
                using (var sourceSr = new SpatialReference(""))
                {
                    sourceSr.SetWellKnownGeogCS("WGS84");

                    // Создаем целевую систему координат
                    using (var targetSrBase = CreateSpatialReference(crsType, processedCrs))
                    using (var targetSr = targetSrBase.Clone())
                    {
                        // ВАЖНО: поднимаем в 3D!
                        targetSr.PromoteTo3D(null);
                        // Создаем преобразование
                        using (var transform = new OSGeo.OSR.CoordinateTransformation(sourceSr, targetSr))
                        {
                            // Выполняем преобразование с высотой
                            double[] points = new double[] { longitude, latitude, altitude };
                            // points is overwritten in place with the target coordinates.
                            transform.TransformPoint(points);

                            double x = points[0];
                            double y = points[1];
                            double z = points[2];

                            // Применяем поправку по высоте
                            if (_currentHeightParams != null && _currentHeightParams.HasValue)
                                z += CalculateHeightCorrection(y, x);

                            // Применяем поправку координат
                            if (_currentCorrectParams != null && _currentCorrectParams.HasValue)
                            {
                                // The shifts are added after the height fitting, so Dh adds on top
                                // of the fitted correction.
                                x += _currentCorrectParams.Dx;
                                y += _currentCorrectParams.Dy;
                                z += _currentCorrectParams.Dh;
                            }
                            return (x, y, z);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка преобразования: {ex.Message}", ex);
            }
        }

        public (double latitude, double longitude, double altitude) TransformFromWgs84_Rtcm(
    double latitude, double longitude, double altitude, string crsDefinition,
    Devices.RtcmToWktConverter rtcmConverter =null)
        {
            // 1. Стандартное преобразование
            var result = TransformFromWgs84(latitude, longitude, altitude, crsDefinition);
            // The items hold points[0], points[1] and the height from TransformFromWgs84, whatever
            // the target axes are; the tuple names only mirror the signature.
            double x = result.latitude;
            double y = result.longitude;
            double z = result.altitude;

            // 2. Применение RTCM Grid (если доступно)
            if (rtcmConverter != null && rtcmConverter.HasGrid)
            {
                // The grid is sampled at the WGS84 input position, not at the transformed
                // coordinates. As for TransformFromWgs84, NmeaDataProcessor passes the longitude
                // first, so it arrives in latitude. The height below replaces the one returned
                // above, so the height fitting and the Dh shift from TransformFromWgs84 are
                // dropped whenever a grid is present.
                double dH = rtcmConverter.InterpolateGridHeight(latitude, longitude);
                // Высота в целевой системе: исходная высота минус поправка грида
                z = altitude - dH;

// Debug.WriteLine is compiled only into DEBUG builds, so release builds log nothing here.
System.Diagnostics.Debug.WriteLine(
    $"RTCM Grid correction: dH={dH:F4}m, " +
    $"H_original={altitude:F3}m, H_corrected={z:F3}m");
            }

            return (x, y, z);
        }

        /// <summary>
        /// Определяет тип системы координат и преобразует в OSR или внутренний формат
        /// </summary>
        private (CrsType type, string processedCrs) DetectAndConvertToCrs(string input)
        {
            // The order of checks matters. Any input containing COMPOUNDCRS or PROJCRS is taken as
            // WKT before the EPSG, JSON and XML tests, so an XML document containing either word
            // is not read as XML and its parameter blocks are never parsed. Unrecognised input
            // goes to the ProjString path, where SetFromUserInput is tried after ImportFromProj4
            // fails.
            input = input.Trim();
            
            // Проверяем, не является ли входной строкой WKT
            if (input.Contains("COMPOUNDCRS") || input.Contains("PROJCRS"))
            {
                // Это WKT формат - обрабатываем напрямую через OSR
                return (CrsType.WellKnownText, input);
            }
            
            // EPSG код
            if (input.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase))
                return (CrsType.Epsg, input.Substring(5));

            // PROJJSON (новый формат TelteVio)
            if (input.Contains("\"type\":") && input.Contains("CompoundCRS"))
            {
                return ConvertProjJsonToWkt(input);
            }

            // XML документ TelteVio (старый формат)
            if (input.TrimStart().StartsWith("<"))
            {
                // Only this branch sets the parameter fields used by the fitting steps.
                var wkt = ConvertXmlToWkt(input);
                return (CrsType.WellKnownText, wkt);
            }

            // Proj строка (начинается с +proj=)
            if (input.StartsWith("+proj=") || input.Contains(" +proj="))
                return (CrsType.ProjString, input);

            // По умолчанию пробуем обработать как WKT (SetFromUserInput)
            return (CrsType.ProjString, input);
        }

        /// <summary>
        /// Создает SpatialReference из определения
        /// </summary>
        private SpatialReference CreateSpatialReference(CrsType type, string definition)
        {
            // The caller owns the returned instance. On any failure it is disposed here before the
            // wrapped exception is thrown.
            SpatialReference sr = new SpatialReference("");

            try
            {
                switch (type)
                {
                    case CrsType.Epsg:
                        // int.Parse throws on a non-numeric code such as "EPSG:abc". The catch
                        // below wraps it and disposes sr.
                        if (sr.ImportFromEPSG(int.Parse(definition)) != 0)
                            throw new Exception($"Не удалось импортировать EPSG:{definition}");
                        break;
                        
                    case CrsType.WellKnownText:
                        if (sr.ImportFromWkt(ref definition) != 0)
                            throw new Exception("Не удалось импортировать WKT");
                        break;
                        
                    case CrsType.ProjString:
                        // Пробуем ImportFromProj4 или ImportFromWkt через SetFromUserInput
                        if (sr.ImportFromProj4(definition) != 0)
                        {
                            // Пробуем через SetFromUserInput для более общих строк
                            sr.SetFromUserInput(definition);
                        }
                        break;
                        
                    default:
                        throw new NotSupportedException($"Неподдерживаемый тип CRS: {type}");
                }

                return sr;
            }
            catch (Exception ex)
            {
                sr.Dispose();
                throw new Exception($"Ошибка создания CRS: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Создает SpatialReference из эллипсоида (только геоцентрическая система)
        /// </summary>
        private SpatialReference CreateGeographicFromEllipsoid()
        {
            // Builds a geographic CRS on the last parsed ellipsoid with no datum shift. The
            // angular unit value is π/180, one degree in radians. Throws until an XML definition
            // has been parsed.
            if (_currentEllipsoid == null)
                throw new Exception("Эллипсоид не задан");

            SpatialReference sr = new SpatialReference("");
            sr.SetGeogCS(
                "GCS_" + _currentEllipsoid.Name,
                "D_" + _currentEllipsoid.Name,
                _currentEllipsoid.Name,
                _currentEllipsoid.Axis,
                _currentEllipsoid.Flat,
                "Greenwich", 0.0,
                "Degree", 0.017453292519943295
            );
            return sr;
        }

        /// <summary>
        /// Конвертирует XML документа TelteVio в WKT
        /// </summary>
        private string ConvertXmlToWkt(string xmlContent)
        {
            try
            {
                // Besides returning WKT, this stores every parsed parameter block in the instance
                // fields that the transform methods read afterwards. Any failure is wrapped with
                // the original exception kept as inner.
                var doc = new XmlDocument();
                doc.LoadXml(xmlContent);

                // Находим CoordinateSystem
                var coordSystem = doc.SelectSingleNode("//CoordinateSystem");
                if (coordSystem == null)
                    throw new Exception("Не найден узел CoordinateSystem");

                // Извлекаем основную информацию
                string csName = GetXmlNodeValue(coordSystem, "Name") ?? "Local System";
                var ellipsoidParams = ParseEllipsoidParameters(coordSystem);
                var projectionParams = ParseProjectionParameters(coordSystem);
                var sevenParams = ParseSevenParameters(coordSystem);
                var fourParams = ParseFourParameters(coordSystem);
                var heightParams = ParseHeightParameters(coordSystem);
                
                var correctParams = ParseCorrectParameters(coordSystem);

                // Сохраняем параметры для трансформаций
                _currentHeightParams = heightParams;
                _currentCorrectParams = correctParams;
                _currentFourParams = fourParams;
                _currentSevenParams = sevenParams;
                _currentEllipsoid = ellipsoidParams;

                var wkt = new StringBuilder();

                wkt.Append($"PROJCS[\"{csName}\",\n");
                wkt.Append($"  GEOGCS[\"GCS_{ellipsoidParams.Name}\",\n");
                wkt.Append($"    DATUM[\"D_{ellipsoidParams.Name}\",\n");
                // FormattableString.Invariant keeps '.' as the decimal separator whatever the
                // thread culture; names are inserted unformatted.
                wkt.Append(FormattableString.Invariant($"      SPHEROID[\"{ellipsoidParams.Name}\",{ellipsoidParams.Axis:F10},{ellipsoidParams.Flat:F10}]"));

                // Геодезические параметры
                if (sevenParams != null && sevenParams.Use)
                {
                    // Переводим RX, RY, RZ из радиан в секунды
                    double rx_sec = sevenParams.RX * 180.0 / Math.PI * 3600.0;
                    // Radians to arc seconds, the same as for RX: 1e-6 rad gives about 0.206265
                    // seconds.
                    double ry_sec = sevenParams.RY * 180.0 / Math.PI * 3600.0;
                    double rz_sec = sevenParams.RZ * 180.0 / Math.PI * 3600.0;

                    // Масштабный множитель
                    double k_scale = (sevenParams.K - 1.0) * 1e6;

                    // Формат TOWGS84: [dx, dy, dz, rx, ry, rz, k_factor]
                    // dx, dy, dz в метрах (с обратным знаком)
                    // rx, ry, rz в секундах
                    wkt.Append(FormattableString.Invariant($",\n      TOWGS84[{-sevenParams.DX:F6},{-sevenParams.DY:F6},{-sevenParams.DZ:F6},") +
                               FormattableString.Invariant($"{rx_sec:F6},{ry_sec:F6},{rz_sec:F6},{k_scale:F6}]"));
                }

                // This closes DATUM, so the optional TOWGS84 above stays inside it.
                wkt.Append("\n    ],\n");
                wkt.Append("    PRIMEM[\"Greenwich\",0],\n");
                wkt.Append("    UNIT[\"Degree\",0.017453292519943295]],\n");

                // ПРОЕКЦИЯ
                string projectionName = GetProjectionName(projectionParams.Type);

                wkt.Append($"  PROJECTION[\"{projectionName}\"],\n");
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"False_Easting\",{projectionParams.FalseEasting:F6}],\n"));
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"False_Northing\",{projectionParams.FalseNorthing:F6}],\n"));
                // The central meridian is stored in radians and written in degrees. F10 keeps
                // about 1e-10 degree; for example, 0.6544984695 rad is written as 37.5000000000.
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"Central_Meridian\",{projectionParams.CentralMeridianDeg:F10}],\n"));
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"Scale_Factor\",{projectionParams.ScaleFactor:F6}],\n"));

                if (Math.Abs(projectionParams.ReferenceLatitude) > 0)
                {
                    wkt.Append(FormattableString.Invariant($"  PARAMETER[\"Latitude_Of_Origin\",{projectionParams.ReferenceLatitude:F6}],\n"));
                }
                else
                {
                    wkt.Append("  PARAMETER[\"Latitude_Of_Origin\",0],\n");
                }

                wkt.Append("  UNIT[\"Meter\",1]]");

                string result = wkt.ToString();
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка конвертации XML в WKT: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// Возвращает название проекции по номеру типа
        /// </summary>
        private string GetProjectionName(int projectionType)
        {
            // Every type code maps to Transverse_Mercator, so Type does not change the output.
            switch (projectionType)
            {
                case 221:  // Поперечная Меркатора (в соответствии с ГОСТ 32453-2013)
                case 220:  // Эллипсоидальная поперечная Меркатора
                case 1:    // Старые коды
                    return "Transverse_Mercator";

                default:
                    return "Transverse_Mercator";  // По умолчанию
            }
        }
        
        /// <summary>
        /// Парсит параметры эллипсоида
        /// </summary>
        private EllipsoidParameters ParseEllipsoidParameters(XmlNode coordSystem)
        {
            // If the node is missing, Name stays null and Axis and Flat stay 0. The defaults below
            // cover only missing or unparseable children.
            var result = new EllipsoidParameters();
            
            var ellipsoid = coordSystem.SelectSingleNode("CoordinateSystem_EllipsoidParameter");
            if (ellipsoid != null)
            {
                result.Name = GetXmlNodeValue(ellipsoid, "Name") ?? "Krassowsky_1940";
                result.Axis = ParseDouble(GetXmlNodeValue(ellipsoid, "Axis")) ?? 6378245.0;
                result.Flat = ParseDouble(GetXmlNodeValue(ellipsoid, "ReciprocalofFlatRate")) ?? 298.3;
            }

            return result;
        }

        /// <summary>
        /// Парсит параметры проекции
        /// </summary>
        private ProjectionParameters ParseProjectionParameters(XmlNode coordSystem)
        {
            var result = new ProjectionParameters();
            
            var projection = coordSystem.SelectSingleNode("CoordinateSystem_ProjectParameter");
            if (projection != null)
            {
                // Type is read as a number and truncated, so "221.0" gives 221. Tx is stored as
                // the false northing and Ty as the false easting. CentralMeridian is kept in
                // radians.
                result.Type = (int)(ParseDouble(GetXmlNodeValue(projection, "Type")) ?? 221);
                result.CentralMeridianRad = ParseDouble(GetXmlNodeValue(projection, "CentralMeridian")) ?? 0.0;
                result.FalseNorthing = ParseDouble(GetXmlNodeValue(projection, "Tx")) ?? 0.0;
                result.FalseEasting = ParseDouble(GetXmlNodeValue(projection, "Ty")) ?? 0.0;
                result.ScaleFactor = ParseDouble(GetXmlNodeValue(projection, "TK")) ?? 1.0;
                result.ReferenceLatitude = ParseDouble(GetXmlNodeValue(projection, "ReferenceLatitude")) ?? 0.0;
                result.ProjectionHeight = ParseDouble(GetXmlNodeValue(projection, "ProjectionHeight")) ?? 0.0;
                result.Parallel1 = ParseDouble(GetXmlNodeValue(projection, "Parallel1")) ?? 0.0;
                result.Parallel2 = ParseDouble(GetXmlNodeValue(projection, "Parallel2")) ?? 0.0;
                result.Azimuth = ParseDouble(GetXmlNodeValue(projection, "Azimuth")) ?? 0.0;
                result.GridAngle = ParseDouble(GetXmlNodeValue(projection, "GridAngle")) ?? 0.0;
                // South is 1 only for the exact text "1".
                result.South = GetXmlNodeValue(projection, "South") == "1" ? 1 : 0;
            }

            return result;
        }

        /// <summary>
        /// Парсит 7-параметры
        /// </summary>
        private SevenParameters ParseSevenParameters(XmlNode coordSystem)
        {
            var sevenParams = coordSystem.SelectSingleNode("CoordinateSystem_SevenParameter");
            if (sevenParams == null)
                return null;

            // Only the exact text "1", after trimming, enables the block. Any other value or a
            // missing Use node yields null, the same as no block at all.
            var useValue = GetXmlNodeValue(sevenParams, "Use");
            if (useValue != "1")
                return null;

            // Values that are absent or unparseable become 0, and K becomes 1.
            return new SevenParameters
            {
                Use = true,
                DX = ParseDouble(GetXmlNodeValue(sevenParams, "DX")) ?? 0.0,
                DY = ParseDouble(GetXmlNodeValue(sevenParams, "DY")) ?? 0.0,
                DZ = ParseDouble(GetXmlNodeValue(sevenParams, "DZ")) ?? 0.0,
                RX = ParseDouble(GetXmlNodeValue(sevenParams, "RX")) ?? 0.0,
                RY = ParseDouble(GetXmlNodeValue(sevenParams, "RY")) ?? 0.0,
                RZ = ParseDouble(GetXmlNodeValue(sevenParams, "RZ")) ?? 0.0,
                K = ParseDouble(GetXmlNodeValue(sevenParams, "K")) ?? 1
            };
        }

        /// <summary>
        /// Парсит 4-параметры
        /// </summary>
        private FourParameters ParseFourParameters(XmlNode coordSystem)
        {
            var fourParams = coordSystem.SelectSingleNode("CoordinateSystem_FourParameter");
            if (fourParams == null)
                return null;

            // Same enabling rule as the seven-parameter block.
            var useValue = GetXmlNodeValue(fourParams, "Use");
            if (useValue != "1")
                return null;

            // Ca is stored negated and ApplyFourParameters uses it as is, so the rotation turns
            // opposite to the sign given in the file. With all values missing the result is an
            // identity transform: no shift, no rotation, scale 1.
            return new FourParameters
            {
                Use = true,
                Cx = ParseDouble(GetXmlNodeValue(fourParams, "Cx")) ?? 0.0,
                Cy = ParseDouble(GetXmlNodeValue(fourParams, "Cy")) ?? 0.0,
                Ca = -(ParseDouble(GetXmlNodeValue(fourParams, "Ca")) ?? 0.0),
                Ck = ParseDouble(GetXmlNodeValue(fourParams, "Ck")) ?? 1.0,
                Orgy = ParseDouble(GetXmlNodeValue(fourParams, "Orgx")) ?? 0.0,
                Orgx = ParseDouble(GetXmlNodeValue(fourParams, "Orgy")) ?? 0.0
            };
        }

        /// <summary>
        /// Парсит параметры высоты
        /// </summary>
        private HeightCorrectionParams ParseHeightParameters(XmlNode coordSystem)
        {
            var heightParams = coordSystem.SelectSingleNode("CoordinateSystem_HeightFittingParameter");
            if (heightParams == null)
                return null;

            // Same enabling rule as the seven-parameter block.
            var useValue = GetXmlNodeValue(heightParams, "Use");
            if (useValue != "1")
                return null;

            return new HeightCorrectionParams
            {
                A0 = ParseDouble(GetXmlNodeValue(heightParams, "a0")) ?? 0.0,
                A1 = ParseDouble(GetXmlNodeValue(heightParams, "a1")) ?? 0.0,
                A2 = ParseDouble(GetXmlNodeValue(heightParams, "a2")) ?? 0.0,
                A3 = ParseDouble(GetXmlNodeValue(heightParams, "a3")) ?? 0.0,
                A4 = ParseDouble(GetXmlNodeValue(heightParams, "a4")) ?? 0.0,
                A5 = ParseDouble(GetXmlNodeValue(heightParams, "a5")) ?? 0.0,
                X0 = ParseDouble(GetXmlNodeValue(heightParams, "x0")) ?? 0.0,
                Y0 = ParseDouble(GetXmlNodeValue(heightParams, "y0")) ?? 0.0
            };
        }

        /// <summary>
        /// Парсит параметры корректировки координат
        /// </summary>
        private CorrectParams ParseCorrectParameters(XmlNode coordSystem)
        {
            var correctParams = coordSystem.SelectSingleNode("CoordinateSystem_CorrectParameter");
            if (correctParams == null)
                return null;

            // Same enabling rule as the seven-parameter block.
            var useValue = GetXmlNodeValue(correctParams, "Use");
            if (useValue != "1")
                return null;

            return new CorrectParams
            {
                Dy = ParseDouble(GetXmlNodeValue(correctParams, "Dx")) ?? 0.0,
                Dx = ParseDouble(GetXmlNodeValue(correctParams, "Dy")) ?? 0.0,
                Dh = ParseDouble(GetXmlNodeValue(correctParams, "Dh")) ?? 0.0
            };
        }

        /// <summary>
        /// Вычисляет поправку по высоте
        /// a0 + a1*(x-x0) + a2*(y-y0) + a3*(x-x0)² + a4*(y-y0)² + a5*(x-x0)(y-y0)
        /// </summary>
        private double CalculateHeightCorrection(double x, double y)
        {
            // Returns 0 when no fitting is present.
            if (_currentHeightParams == null || !_currentHeightParams.HasValue)
                return 0.0;

            double dx = x - _currentHeightParams.X0;
            double dy = y - _currentHeightParams.Y0;

            // Worked example: A0 = 0.1, A1 = 1e-5, A3 = 1e-9, dx = 1000 m and dy = 0 give 0.1 +
            // 0.01 + 0.001 = 0.111 m.
            double correction = _currentHeightParams.A0 +
                               _currentHeightParams.A1 * dx +
                               _currentHeightParams.A2 * dy +
                               _currentHeightParams.A3 * dx * dx +
                               _currentHeightParams.A4 * dy * dy +
                               _currentHeightParams.A5 * dx * dy;

            return correction;
        }

        /// <summary>
        /// Вспомогательный метод для получения значения из XML
        /// </summary>
        private string GetXmlNodeValue(XmlNode parent, string nodeName)
        {
            // Returns null for a missing node and an empty string for an empty one; ParseDouble
            // treats both as absent.
            var node = parent.SelectSingleNode(nodeName);
            return node?.InnerText?.Trim();
        }

        /// <summary>
        /// Парсинг double из строки
        /// </summary>
        private double? ParseDouble(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
                
            // NumberStyles.Any with the invariant culture treats a comma as a group separator, so
            // "1,5" is read as 15 while "1.5" gives 1.5. Values that fail to parse return null and
            // fall back to the caller's default, like missing ones.
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                return result;
                
            return null;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }
        
        /// <summary>
        /// Вспомогательный класс для параметров эллипсоида
        /// </summary>
        private class EllipsoidParameters
        {
            public string Name { get; set; }
            public double Axis { get; set; }
            public double Flat { get; set; }
        }
        
        /// <summary>
        /// Вспомогательный класс для параметров проекции
        /// </summary>
        private class ProjectionParameters
        {
            private double _centralMeridianRad;  // Храним в радианах (как в XML)

            public int Type { get; set; }
            public double FalseNorthing { get; set; }
            public double FalseEasting { get; set; }

            public double CentralMeridianRad
            {
                get => _centralMeridianRad;
                set => _centralMeridianRad = value;
            }

            // Свойство для WKT (в градусах)
            public double CentralMeridianDeg => _centralMeridianRad * 180.0 / Math.PI;

            public double ScaleFactor { get; set; }
            public double ReferenceLatitude { get; set; }
            public double ProjectionHeight { get; set; }
            public double Parallel1 { get; set; }
            public double Parallel2 { get; set; }
            public double Azimuth { get; set; }
            public double GridAngle { get; set; }
            public int South { get; set; }
        }
        
        /// <summary>
        /// Вспомогательный класс для 7-параметрической модели
        /// </summary>
        private class SevenParameters
        {
            public bool Use { get; set; }
            public double DX { get; set; }
            public double DY { get; set; }
            public double DZ { get; set; }
            public double RX { get; set; }
            public double RY { get; set; }
            public double RZ { get; set; }
            public double K { get; set; }
        }
        
        /// <summary>
        /// Вспомогательный класс для 4-параметрической модели
        /// </summary>
        private class FourParameters
        {
            public bool Use { get; set; }
            public double Cx { get; set; }
            public double Cy { get; set; }
            public double Ca { get; set; }
            public double Ck { get; set; }
            public double Orgx { get; set; }
            public double Orgy { get; set; }
        }

        /// <summary>
        /// Вспомогательный класс для параметров высоты
        /// </summary>
        private class HeightCorrectionParams
        {
            public double A0 { get; set; }
            public double A1 { get; set; }
            public double A2 { get; set; }
            public double A3 { get; set; }
            public double A4 { get; set; }
            public double A5 { get; set; }
            public double X0 { get; set; }
            public double Y0 { get; set; }

            /// <summary>
            /// Only the constant and linear terms decide whether a model is present. A model with
            /// only A3..A5 set counts as empty, and no correction is applied.
            /// </summary>
            public bool HasValue => Math.Abs(A0) > 0 || Math.Abs(A1) > 0 || Math.Abs(A2) > 0;
        }

        /// <summary>
        /// Вспомогательный класс для параметров корректировки
        /// </summary>
        private class CorrectParams
        {
            public double Dx { get; set; }  // Сдвиг по осям (в метрах)
            public double Dy { get; set; }
            public double Dh { get; set; }

            /// <summary>
            /// A zero shift on all three axes makes HasValue false, so the block is skipped even
            /// when Use is "1".
            /// </summary>
            public bool HasValue => Math.Abs(Dx) > 0 || Math.Abs(Dy) > 0 || Math.Abs(Dh) > 0;
        }

        /// <summary>
        /// Типы системы координат
        /// </summary>
        private enum CrsType
        {
            Epsg,
            WellKnownText,
            ProjString,
            Xml
        }

        /// <summary>
        /// Конвертирует PROJJSON в WKT
        /// </summary>
        private (CrsType type, string processedCrs) ConvertProjJsonToWkt(string projJson)
        {
            // Errors from both attempts are wrapped with the PROJJSON prefix; the inner exception
            // keeps the cause.
            try
            {
                // Пробуем импортировать определение в OSR
                using (var sr = new SpatialReference(""))
                {
                    int result = sr.SetFromUserInput(projJson);
                    if (result == 0)
                    {
                        // Возвращаем WKT для последующей обработки
                        sr.ExportToWkt(out string wkt, new string[] { "FORMAT=WKT2_2018" });
                        return (CrsType.WellKnownText, wkt);
                    }
                    else
                    {
                        // Если не получилось, пробуем конвертировать в proj-строку
                        string projString = ExtractProjStringFromJson(projJson);
                        if (!string.IsNullOrEmpty(projString))
                        {
                            return (CrsType.ProjString, projString);
                        }
                        else
                        {
                            throw new Exception("Cannot convert PROJJSON to WKT");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error converting PROJJSON: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Извлекает proj-строку из PROJJSON определения
        /// </summary>
        private string ExtractProjStringFromJson(string projJson)
        {
            try
            {
                // Строим proj-строку из ключевых параметров PROJJSON
                var sb = new System.Text.StringBuilder();
                
                // Извлекаем тип проекции
                if (projJson.Contains("Transverse Mercator") || projJson.Contains("Transverse_Mercator"))
                {
                    sb.Append("+proj=tmerc ");
                }
                else if (projJson.Contains("Lambert Conic Conformal") || projJson.Contains("Lambert_Conformal_Conic"))
                {
                    sb.Append("+proj=lcc ");
                }
                else if (projJson.Contains("Oblique Mercator") || projJson.Contains("Hotine_Oblique_Mercator"))
                {
                    sb.Append("+proj=omerc ");
                }

                // Ищем числовые значения после ключевых слов в PROJJSON
                var latMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""Latitude of natural origin"".*?""value"":\s*([-\d.]+)");
                if (latMatch.Success) sb.Append("+lat_0=" + latMatch.Groups[1].Value + " ");

                var lonMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""Longitude of natural origin"".*?""value"":\s*([-\d.]+)");
                if (lonMatch.Success) sb.Append("+lon_0=" + lonMatch.Groups[1].Value + " ");

                var scaleMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""Scale factor at natural origin"".*?""value"":\s*([-\d.]+)");
                if (scaleMatch.Success) sb.Append("+k_0=" + scaleMatch.Groups[1].Value + " ");

                var xMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""False easting"".*?""value"":\s*([-\d.]+)");
                if (xMatch.Success) sb.Append("+x_0=" + xMatch.Groups[1].Value + " ");

                var yMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""False northing"".*?""value"":\s*([-\d.]+)");
                if (yMatch.Success) sb.Append("+y_0=" + yMatch.Groups[1].Value + " ");

                // Извлекаем эллипсоид
                var semiMajorMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""semi_major_axis"":\s*([-\d.]+)");
                if (semiMajorMatch.Success) sb.Append("+a=" + semiMajorMatch.Groups[1].Value + " ");

                var invFlatMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""inverse_flattening"":\s*([-\d.]+)");
                if (invFlatMatch.Success) sb.Append("+rf=" + invFlatMatch.Groups[1].Value + " ");

                // Ищем путь к грид-файлу
                var gridMatch = System.Text.RegularExpressions.Regex.Match(projJson, @"""name"":\s*""([^""]*rtcm_grid\.gtx[^""]*)""");
                // Only a grid whose name contains rtcm_grid.gtx is passed on as +geoidgrids.
                if (gridMatch.Success) sb.Append("+geoidgrids=" + gridMatch.Groups[1].Value + " ");

                // Always appended, so a non-null result is never empty; only the null from the
                // catch signals failure to ConvertProjJsonToWkt.
                sb.Append("+units=m +no_defs");

                return sb.ToString();
            }
            catch
            {
                // Если не получается, возвращаем null
                return null;
            }
        }
    }
}
