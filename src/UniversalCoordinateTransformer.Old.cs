/*
 * Converts a WGS-84 latitude, longitude and height into a target coordinate system through
 * GDAL/OSR, with extra local corrections read from an XML definition. TransformFromWgs84 is the
 * entry point. It clears the stored parameter sets, then sorts the definition into an EPSG code,
 * WKT, a PROJ string or XML. For XML it builds a Transverse Mercator WKT and stores the parsed
 * ellipsoid, seven-parameter, four-parameter, height-fitting and offset sets in instance fields.
 * Those fields steer the rest of the call: an active four-parameter set diverts to
 * TransformWithFourParams; otherwise GDAL projects the point and the height polynomial and offsets
 * are added. Concurrent calls on one instance share these fields.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using OSGeo.OSR;
using MaxRev.Gdal.Core;

namespace TelteVio
{
    /// <summary>
    /// Универсальный трансформер координат с поддержкой всех форматов систем координат
    /// </summary>
    public class UniversalCoordinateTransformer : IDisposable
    {
        /// <summary>
        /// Set only by Dispose. No GDAL object is kept between calls, because each method disposes
        /// its own SpatialReference and CoordinateTransformation before it returns.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Per-instance flag, so the guard in InitializeGdal only stops repeated configuration on
        /// the same object.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Per-call state. TransformFromWgs84 nulls the height, offset, four-parameter and
        /// seven-parameter fields before each transformation, and ConvertXmlToWkt refills them for
        /// XML input. For EPSG, WKT and PROJ input they stay null, so no extra corrections are
        /// applied.
        /// </summary>
        private HeightCorrectionParams _currentHeightParams;
        private CorrectParams _currentCorrectParams;
        private FourParameters _currentFourParams;
        private SevenParameters _currentSevenParams;
        /// <summary>
        /// Not reset by TransformFromWgs84, so it keeps the ellipsoid from the last XML definition.
        /// ApplySevenParamsManual and CreateGeographicFromEllipsoid read it.
        /// </summary>
        private EllipsoidParameters _currentEllipsoid;

        public UniversalCoordinateTransformer()
        {
            // GDAL is configured here so the SpatialReference and CoordinateTransformation objects
            // created in later calls have their native setup in place.
            InitializeGdal();
        }

        /// <summary>
        /// 4-параметрическая трансформация с учетом типа CRS
        /// </summary>
        private (double x, double y, double z) TransformWithFourParams(
            double latitude, double longitude, double altitude,
            CrsType crsType, string processedCrs)
        {
            // The source is plain WGS-84 geographic and the target comes from the classified
            // definition. The clone is promoted to 3D so that the transformation also carries
            // height in point[2].
            using (SpatialReference wgs84 = new SpatialReference(""))
            {
                wgs84.SetWellKnownGeogCS("WGS84");

                using (SpatialReference targetCrs = CreateSpatialReference(crsType, processedCrs))
                using (var targetClone = targetCrs.Clone())
                {
                    // Принудительно устанавливаем, что нас интересует высота
                    targetClone.PromoteTo3D(null);

                    // Создаем трансформацию
                    using (CoordinateTransformation ct = new CoordinateTransformation(wgs84, targetClone))
                    {
                        // The point goes in as longitude, latitude, altitude, and TransformPoint
                        // overwrites the same array with the target x, y and z.
                        double[] point = new double[3] { longitude, latitude, altitude };
                        ct.TransformPoint(point);

                        double x = point[0];
                        double y = point[1];
                        double z = point[2]; 

                        // 2. Применяем 4-параметрическое преобразование
                        var fourTransformed = ApplyFourParameters(x, y);
                        // The four-parameter step works on the projected plane coordinates and
                        // runs before any height step, so the height polynomial below sees the
                        // shifted values.
                        x = fourTransformed.x;
                        y = fourTransformed.y;

                        // 3. Применяем коррекцию высоты (если есть параметры HeightFitting)
                        if (_currentHeightParams != null && _currentHeightParams.HasValue)
                        {
                            // Here the polynomial is called with the arguments in (y, x) order,
                            // and its result is subtracted from the input WGS-84 altitude,
                            // replacing GDAL's z instead of adjusting it. Example: altitude 150
                            // and a correction of 20 give z = 130.
                            double heightCorrection = CalculateHeightCorrection(y, x);
                            z = altitude - heightCorrection; // Высота по Красовскому 1942 = Высота по WGS-84 - поправка
                        }

                        // 4. Применяем параметры коррекции, как в основном пути
                        if (_currentCorrectParams != null && _currentCorrectParams.HasValue)
                        {
                            // Offsets are applied last, so Dh is added on top of the height
                            // produced by the polynomial step.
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
        /// Применить 4-параметрическое преобразование к плоским координатам
        /// </summary>
        private (double x, double y) ApplyFourParameters(double x, double y)
        {
            // Returns the input unchanged when no four-parameter set is active. Otherwise it moves
            // the point relative to (Orgx, Orgy), rotates it by Ca radians, scales by Ck, moves it
            // back and adds Cy to x and Cx to y. Example: Ca = 0, Ck = 1, Cx = 10, Cy = 20 and
            // origin (0, 0) turn (100, 200) into (120, 210).
            if ((_currentFourParams == null) || !_currentFourParams.Use) return (x, y);

            Double cos_ca = Math.Cos(_currentFourParams.Ca);
            Double sin_ca = Math.Sin(_currentFourParams.Ca);

            Double deltaX = x - _currentFourParams.Orgx;
            Double deltaY = y - _currentFourParams.Orgy;

            // This is a standard counter-clockwise rotation by the stored Ca. ParseFourParameters
            // negates the XML angle when it stores it, so the XML value turns the point the other
            // way. Example with stored Ca = π/2: the offset (1, 0) becomes (0, 1).
            Double rotatedX = _currentFourParams.Ck * (deltaX * cos_ca - deltaY * sin_ca);
            Double rotatedY = _currentFourParams.Ck * (deltaX * sin_ca + deltaY * cos_ca);

            // The pairing is crossed: Cy goes with x and Cx goes with y.
            Double newX = _currentFourParams.Cy + _currentFourParams.Orgx + rotatedX;
            Double newY = _currentFourParams.Cx + _currentFourParams.Orgy + rotatedY;

            return (newX, newY);
        }

        /// <summary>
        /// Turns geodetic latitude and longitude in radians plus ellipsoidal height into
        /// Earth-centred X, Y, Z on an ellipsoid with semi-major axis a and inverse flattening
        /// invF. N is the prime-vertical radius at that latitude. Example: lat = lon = h = 0 gives
        /// (a, 0, 0).
        /// </summary>
        private (double X, double Y, double Z) GeodeticToGeocentric(
            double lat, double lon, double h, // Геодезические координаты
            double a, double invF)            // Параметры эллипсоида
        {
            double f = 1.0 / invF;
            // Squared eccentricity from flattening. For WGS-84 with invF = 298.257223563, f ≈
            // 0.0033528 and e2 ≈ 0.0066944.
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
        /// 7-параметрическая трансформация
        /// </summary>
        private (double X, double Y, double Z) ApplySevenParameters(
            double X, double Y, double Z,
            SevenParameters p)
        {
            // Извлекаем и подготавливаем параметры
            double dX = p.DX;                     // сдвиг по X
            double dY = p.DY;                     // сдвиг по Y
            double dZ = p.DZ;                     // сдвиг по Z
            // Rotations are used directly as small angles, so they must already be in radians.
            // ConvertXmlToWkt treats the same RX, RY and RZ fields as radians when it converts
            // them to arcseconds.
            double rx = p.RX;                     // разворот вокруг X (радианы)
            double ry = p.RY;                     // разворот вокруг Y (радианы)
            double rz = p.RZ;                     // разворот вокруг Z (радианы)
            // The scale is 1 + K. K = 0 leaves lengths unchanged, and K = 1e-6 enlarges them by
            // one part per million.
            double s = 1.0 + p.K;                // масштаб (коэффициент)

            // Применяем преобразование Helmert
            double X2 = dX + s * (X + rz * Y - ry * Z);
            // Small-angle Helmert transformation in this sign convention. Example: with only DX =
            // 10 set and K = 0, (X, Y, Z) becomes (X + 10, Y, Z).
            double Y2 = dY + s * (-rz * X + Y + rx * Z);
            double Z2 = dZ + s * (ry * X - rx * Y + Z);

            return (X2, Y2, Z2);
        }

        /// <summary>
        /// Inverts GeodeticToGeocentric for the ellipsoid given by a and invF. Longitude comes
        /// straight from atan2. Latitude starts at atan2(Z, p·(1 − e2)) and is refined until one
        /// step changes it by no more than 1e-12 rad. Height is then p / cos(Lat) − N. Results are
        /// in radians and metres; for example (a, 0, 0) gives latitude 0, longitude 0, height 0.
        /// </summary>
        private (double Lat, double Lon, double h) GeocentricToGeodetic(
            double X, double Y, double Z,
            double a, double invF)
        {
            double f = 1.0 / invF;
            double e2 = 2 * f - f * f;  // Эксцентриситет в квадрате

            double Lon = Math.Atan2(Y, X);
            double p = Math.Sqrt(X * X + Y * Y);
            double Lat = Math.Atan2(Z, p * (1 - e2));

            // Итерационный процесс
            double tol = 1e-12;
            double LatPrev;
            do
            {
                LatPrev = Lat;
                double sinLat = Math.Sin(Lat);
                double N = a / Math.Sqrt(1 - e2 * sinLat * sinLat);
                // Each pass recomputes N at the previous latitude estimate, which feeds the next
                // latitude.
                Lat = Math.Atan2(Z + e2 * N * sinLat, p);
            } while (Math.Abs(Lat - LatPrev) > tol);

            double sinLatFinal = Math.Sin(Lat);
            double NFinal = a / Math.Sqrt(1 - e2 * sinLatFinal * sinLatFinal);
            double h = p / Math.Cos(Lat) - NFinal;

            return (Lat, Lon, h);
        }

        /// <summary>
        /// Точное ручное преобразование 7-параметрическим методом
        /// </summary>
        private (double latDeg, double lonDeg, double h) ApplySevenParamsManual(
            double latDeg, double lonDeg, double h)
        {
            // Reads the seven-parameter set and ellipsoid that ConvertXmlToWkt stored. It takes
            // WGS-84 degrees, converts them to Cartesian coordinates, applies the Helmert step
            // there, and returns degrees and height on the stored ellipsoid.
            SevenParameters p = _currentSevenParams;
            // e.Flat is passed as invF, so Flat must hold inverse flattening, such as the 298.3
            // default in ParseEllipsoidParameters.
            EllipsoidParameters e = _currentEllipsoid;

            // Переводим градусы в радианы
            double lat = latDeg * Math.PI / 180.0;
            double lon = lonDeg * Math.PI / 180.0;

            // Шаг 1: Геодезические → Геоцентрические (WGS84 эллипсоид)
            var cartesian = GeodeticToGeocentric(lat, lon, h,
                a: 6378137.0, invF: 298.257223563); // WGS84

            // Шаг 2: Применяем 7-параметрическое преобразование
            var transformed = ApplySevenParameters(
                cartesian.X, cartesian.Y, cartesian.Z, p); // Параметры уже в радианах

            // Шаг 3: Геоцентрические → Геодезические (эллипсоид Красовского)
            var geodetic = GeocentricToGeodetic(
                transformed.X, transformed.Y, transformed.Z,
                a: e.Axis, // Большая полуось
                invF: e.Flat); // Сжатие

            // Переводим результат обратно в градусы
            return (
                latDeg: geodetic.Lat * 180.0 / Math.PI,
                lonDeg: geodetic.Lon * 180.0 / Math.PI,
                h: geodetic.h
            );
        }

        /// <summary>
        /// Returns projected x, y and height in the target system for a WGS-84 point in degrees and
        /// metres. An empty or whitespace definition throws ArgumentException before the try block,
        /// so that exception is not wrapped. Every other failure is rethrown as a plain Exception
        /// that holds the original as its inner exception.
        /// </summary>
        public (double x, double y, double z) TransformFromWgs84(double latitude, double longitude, double altitude, string crsDefinition)
        {
            if (string.IsNullOrWhiteSpace(crsDefinition))
                throw new ArgumentException("Определение системы координат не может быть пустым");

            // Сброс параметров
            _currentHeightParams = null;
            // Clearing happens before classification so parameters from an earlier XML call cannot
            // carry into an EPSG, WKT or PROJ call.
            _currentCorrectParams = null;
            _currentFourParams = null;
            _currentSevenParams = null;

            // DetectAndConvertToCrs runs first because, for XML input, it is the step that fills
            // the fields that the checks below read.
            try
            {
                // Конвертируем XML в WKT если нужно
                var (crsType, processedCrs) = DetectAndConvertToCrs(crsDefinition);

                // Специальная обработка для 4-параметрических преобразований
                if (_currentFourParams != null && _currentFourParams.Use)
                {
                    // The four-parameter path returns here and applies the correction
                    // parameters itself.
                    return TransformWithFourParams(latitude, longitude, altitude, crsType, processedCrs);
                }

                // No separate step is taken for the seven-parameter set: for XML input it is
                // already written into the WKT as TOWGS84, and GDAL uses it when it builds the
                // transformation below.
                if (_currentSevenParams != null && _currentSevenParams.Use)
                {
                }

                // Same WGS-84-to-target setup as TransformWithFourParams, including the promotion
                // to 3D.
                using (SpatialReference wgs84 = new SpatialReference(""))
                {
                    wgs84.SetWellKnownGeogCS("WGS84");

                    using (SpatialReference sourceCrs = CreateSpatialReference(crsType, processedCrs))
                    using (var targetClone = sourceCrs.Clone())
                    {
                        // Принудительно делаем целевую систему 3D, если она его поддерживает
                        targetClone.PromoteTo3D(null);

                        // Проверяем, поддерживает ли целевая система высоту
                        int isVertical = targetClone.IsVertical();
                        // Neither branch changes what follows; the point is transformed whether or
                        // not the target reports a vertical component.
                        if (isVertical > 0)
                        {
                            // Система поддерживает высоту
                        }
                        else
                        {
                            // Система НЕ поддерживает высоту - это проблема!
                            // Возможно, нужно использовать совместную систему координат
                        }

                        using (CoordinateTransformation ct = new CoordinateTransformation(wgs84, targetClone))
                        {
                            // Longitude comes first, and TransformPoint writes the result back
                            // into this array.
                            double[] point = new double[3] { longitude, latitude, altitude };
                            ct.TransformPoint(point);

                            double x = point[0];
                            double y = point[1];
                            double z = point[2];

                            // Применяем коррекцию высоты (только высота!)
                            if (_currentHeightParams != null && _currentHeightParams.HasValue)
                                z += CalculateHeightCorrection(x, y); 

                            // Применяем параметры коррекции (x, y)
                            if (_currentCorrectParams != null && _currentCorrectParams.HasValue)
                            {
                                // Unlike the four-parameter path, the height polynomial here takes
                                // projected (x, y) and is added to GDAL's z. The offsets follow.
                                // Example: with only A0 = 2 and Dh = 0.5, a GDAL height of 100
                                // becomes 102 and then 102.5.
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
                // Wrapping keeps the original exception as the inner exception and puts its
                // message after a fixed prefix.
                throw new Exception($"Ошибка преобразования: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Определяет тип CRS и конвертирует в ту форму, которая нужна для SpatialReference
        /// </summary>
        private (CrsType type, string processed) DetectAndConvertToCrs(string input)
        {
            // Checks run in order and the first match wins. "EPSG:4326" gives (Epsg, "4326");
            // "28407" (an integer of at most six characters) gives Epsg; text starting with "<" is
            // XML and becomes WKT; text containing PROJCS, GEOGCS, COMPD_CS or PROJCRS is WKT.
            // Anything else, such as a seven-digit number, is treated as a PROJ string.
            input = input.Trim();

            // 1. EPSG код
            if (input.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase))
                return (CrsType.Epsg, input.Substring(5));

            // 2. Простой EPSG код без префикса
            if (input.Length <= 6 && int.TryParse(input, out _))
                return (CrsType.Epsg, input);

            // 3. XML формат
            if (input.TrimStart().StartsWith("<"))
            {
                // Besides returning WKT, this call stores the parsed parameter sets in the
                // instance fields that TransformFromWgs84 then reads.
                string wkt = ConvertXmlToWkt(input);
                return (CrsType.WellKnownText, wkt);
            }

            // 4. WKT формат (PROJCS, GEOGCS, COMPD_CS)
            if (input.Contains("PROJCS") || input.Contains("GEOGCS") ||
                input.Contains("COMPD_CS") || input.Contains("PROJCRS"))
            {
                return (CrsType.WellKnownText, input);
            }

            // 5. PROJ строка (вся остальная конфигурация в proj4 сойдет)
            if (input.StartsWith("+proj=") || input.Contains(" +proj="))
                return (CrsType.ProjString, input);

            // Unrecognised text falls through to the same result as a PROJ string, and GDAL
            // decides whether it is usable.
            return (CrsType.ProjString, input);
        }

        /// <summary>
        /// Создает объект SpatialReference в зависимости от типа
        /// </summary>
        private SpatialReference CreateSpatialReference(CrsType type, string definition)
        {
            // The caller owns the returned object and disposes it. If anything fails inside the
            // switch, the object is disposed here and the error is wrapped, so a half-built object
            // is never returned.
            SpatialReference sr = new SpatialReference("");

            try
            {
                switch (type)
                {
                    case CrsType.Epsg:
                        // int.Parse throws for a non-numeric code such as "EPSG:abc". That
                        // exception is caught below and wrapped like an import failure.
                        if (sr.ImportFromEPSG(int.Parse(definition)) != 0)
                            throw new Exception($"Не удалось импортировать EPSG:{definition}");
                        break;

                    case CrsType.WellKnownText:
                        if (sr.ImportFromWkt(ref definition) != 0)
                            throw new Exception("Не удалось импортировать WKT");
                        break;

                    case CrsType.ProjString:
                        // A nonzero PROJ.4 import result is not treated as an error. Instead, the
                        // definition is retried through SetFromUserInput, which GDAL also accepts
                        // for EPSG codes and WKT.
                        if (sr.ImportFromProj4(definition) != 0)
                        {
                            sr.SetFromUserInput(definition);
                        }
                        break;

                    default:
                        // CrsType.Xml ends up here if passed, because DetectAndConvertToCrs turns
                        // XML into WellKnownText before this method is called.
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
        /// Создает простую географическую СК из эллипсоида
        /// </summary>
        private SpatialReference CreateGeographicFromEllipsoid()
        {
            // Needs an ellipsoid parsed from an earlier XML conversion and throws if there is
            // none. It builds a degree-based geographic system on Greenwich, using the same GCS_
            // and D_ name prefixes that ConvertXmlToWkt writes.
            if (_currentEllipsoid == null)
                throw new Exception("Эллипсоид не задан");

            // The caller owns this object. Axis and Flat are passed to SetGeogCS as semi-major
            // axis and inverse flattening.
            SpatialReference sr = new SpatialReference("");

            // Создаем простую географическую систему координат
            sr.SetGeogCS(
                "GCS_" + _currentEllipsoid.Name,
                "D_" + _currentEllipsoid.Name,
                _currentEllipsoid.Name,
                _currentEllipsoid.Axis,
                _currentEllipsoid.Flat,
                "Greenwich",
                0.0,
                "Degree",
                0.017453292519943295);

            return sr;
        }

        /// <summary>
        /// Конвертирует XML строку системы координат в WKT формат
        /// </summary>
        /// <param name="xmlContent">XML контент системы координат</param>
        /// <returns>Строка в формате Well-Known Text (WKT)</returns>
        private string ConvertXmlToWkt(string xmlContent)
        {
            // Looks for a CoordinateSystem element anywhere in the document. Each parameter block
            // is then read with a relative XPath, so only direct children of that element are
            // used.
            try
            {
                // Загружаем и парсим XML
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlContent);

                // Ищем корневой узел CoordinateSystem
                XmlNode coordSystem = doc.SelectSingleNode("//CoordinateSystem");
                if (coordSystem == null)
                    throw new Exception("Не найден узел CoordinateSystem");

                // Получаем базовую информацию
                string csName = GetXmlNodeValue(coordSystem, "Name") ?? "Local System";

                // Парсим параметры эллипсоида
                var ellipsoid = ParseEllipsoidParameters(coordSystem);

                // Парсим параметры проекции
                var projection = ParseProjectionParameters(coordSystem);

                // Парсим параметры преобразований
                var sevenParams = ParseSevenParameters(coordSystem);
                var fourParams = ParseFourParameters(coordSystem);
                var heightParams = ParseHeightParameters(coordSystem);
                var correctParams = ParseCorrectParameters(coordSystem);

                // Сохраняем в глобальные поля для последующего использования
                _currentHeightParams = heightParams;
                // The fields are set before the WKT text is built, so they hold the new values as
                // soon as this method returns.
                _currentCorrectParams = correctParams;
                _currentFourParams = fourParams;
                _currentSevenParams = sevenParams;
                _currentEllipsoid = ellipsoid;

                // Строим WKT строку
                StringBuilder wkt = new StringBuilder();

                // Проекционная система
                wkt.Append($"PROJCS[\"{csName}\",\n");

                // Географическая система координат
                wkt.Append($"  GEOGCS[\"GCS_{ellipsoid.Name}\",\n");
                wkt.Append($"    DATUM[\"D_{ellipsoid.Name}\",\n");
                // FormattableString.Invariant keeps a decimal point in the numbers whatever the
                // current culture is.
                wkt.Append(FormattableString.Invariant($"      SPHEROID[\"{ellipsoid.Name}\",{ellipsoid.Axis:F10},{ellipsoid.Flat:F10}]"));

                // TOWGS84 - параметры преобразования в WGS84
                if (sevenParams != null && sevenParams.Use)
                {
                    // Конвертируем 7-параметрические в формат TOWGS84
                    double rxArcsec = sevenParams.RX * 180.0 / Math.PI * 3600;
                    // Rotations stored in radians are written in arcseconds. Example: 1e-5 rad ×
                    // 180/π × 3600 ≈ 2.0626 arcseconds.
                    double ryArcsec = sevenParams.RY * 180.0 / Math.PI * 3600;
                    double rzArcsec = sevenParams.RZ * 180.0 / Math.PI * 3600;
                    // The scale is written as (K − 1) × 1e6, so K = 1.000002 is written as 2 ppm.
                    // The shifts below are written with their signs flipped.
                    double dsPpm = (sevenParams.K - 1) * 1e6;

                    // ! Суммы с плюсом - дох! это инверсия! Для WKT параметры преобразования TOWGS84 описывают, как перевести точку из WGS-84 в вашу систему
                    wkt.Append($",\n      TOWGS84[{-sevenParams.DX:F6},{-sevenParams.DY:F6},{-sevenParams.DZ:F6}," +
                              $"{rxArcsec:F6},{ryArcsec:F6},{rzArcsec:F6},{dsPpm:F6}]");
                }
                else if (fourParams != null && fourParams.Use)
                {
                }

                // Closes DATUM. An active four-parameter set adds nothing to it, so its DATUM has
                // no TOWGS84.
                wkt.Append("\n    ],\n");

                // Примечание: WKT не хранит четырехпараметрические преобразования
                // Они будут применены отдельно в функции TransformWithFourParams

                wkt.Append("    PRIMEM[\"Greenwich\",0],\n");
                wkt.Append("    UNIT[\"Degree\",0.017453292519943295]],\n");

                // Метод проекции
                string projMethod = GetProjectionName(projection.Type);
                // GetProjectionName returns Transverse_Mercator for every type code, so the XML
                // Type never changes this line.
                wkt.Append($"  PROJECTION[\"{projMethod}\"],\n");

                // Параметры проекции
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"False_Easting\",{projection.FalseEasting:F6}],\n"));
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"False_Northing\",{projection.FalseNorthing:F6}],\n"));
                // The central meridian is stored in radians and written in degrees, so π/4 is
                // written as 45. False easting comes from the XML element Ty and false northing
                // from Tx.
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"Central_Meridian\",{projection.CentralMeridianDeg:F10}],\n"));
                wkt.Append(FormattableString.Invariant($"  PARAMETER[\"Scale_Factor\",{projection.ScaleFactor:F6}],\n"));

                // Широта начала отсчета (если есть)

                if (Math.Abs(projection.ReferenceLatitude) > 0)
                {
                    // ReferenceLatitude is written exactly as parsed, with no radian-to-degree
                    // conversion like the one applied to the central meridian.
                    wkt.Append($"  PARAMETER[\"Latitude_Of_Origin\",{projection.ReferenceLatitude:F6}],\n");
                }
                else
                {
                    wkt.Append($"  PARAMETER[\"Latitude_Of_Origin\",0],\n");
                }
                                
                // Closes PROJCS with a metre linear unit, so GDAL returns x and y in metres.
                wkt.Append("  UNIT[\"Meter\",1]]");

                string result = wkt.ToString();

                return result;
            }
            catch (Exception ex)
            {
                // Any XML, parsing or formatting failure is wrapped with the original kept as the
                // inner exception.
                throw new Exception($"Ошибка конвертации XML в WKT: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Every listed code and the default case return the same name, so the projection type read
        /// from XML has no effect on the result.
        /// </summary>
        private string GetProjectionName(int projectionType)
        {
            switch (projectionType)
            {
                case 220: // Tranverse Mercator 6 градусные зоны 
                case 221: // Transverse Mercator 3 градусные зоны
                case 1: // MUST Coinside with case 221 - Transverse Mercator 3 градусные зоны
                    return "Transverse_Mercator";
                default:
                    return "Transverse_Mercator"; // По умолчанию Поперечная Меркатора
            }
        }

        /// <summary>
        /// If the ellipsoid node is missing, the returned object keeps a null Name and zero Axis
        /// and Flat. If it is present, any missing or unparsable child falls back to
        /// Krassowsky_1940, 6378245.0 and 298.3.
        /// </summary>
        private EllipsoidParameters ParseEllipsoidParameters(XmlNode coordSystem)
        {
            var ellipsoid = new EllipsoidParameters();
            XmlNode ellipsoidNode = coordSystem.SelectSingleNode("CoordinateSystem_EllipsoidParameter");

            if (ellipsoidNode != null)
            {
                ellipsoid.Name = GetXmlNodeValue(ellipsoidNode, "Name") ?? "Krassowsky_1940";
                ellipsoid.Axis = ParseDouble(GetXmlNodeValue(ellipsoidNode, "Axis")) ?? 6378245.0;
                // ReciprocalofFlatRate is stored as inverse flattening in Flat, which both the WKT
                // SPHEROID and GeocentricToGeodetic expect.
                ellipsoid.Flat = ParseDouble(GetXmlNodeValue(ellipsoidNode, "ReciprocalofFlatRate")) ?? 298.3;
            }

            return ellipsoid;
        }

        /// <summary>
        /// If the projection node is missing, every field keeps its zero default, including
        /// ScaleFactor and Type. If it is present, missing children take the defaults given on each
        /// line.
        /// </summary>
        private ProjectionParameters ParseProjectionParameters(XmlNode coordSystem)
        {
            var projection = new ProjectionParameters();
            XmlNode projNode = coordSystem.SelectSingleNode("CoordinateSystem_ProjectParameter");

            if (projNode != null)
            {
                // Type is parsed as a double and then truncated, so "221.9" becomes 221.
                projection.Type = (int)(ParseDouble(GetXmlNodeValue(projNode, "Type")) ?? 221);
                // CentralMeridian is read as radians; CentralMeridianDeg converts it when the WKT
                // is built.
                projection.CentralMeridianRad = ParseDouble(GetXmlNodeValue(projNode, "CentralMeridian")) ?? 0;
                // The element names are crossed: Tx fills FalseNorthing and Ty fills FalseEasting.
                projection.FalseNorthing = ParseDouble(GetXmlNodeValue(projNode, "Tx")) ?? 0;
                projection.FalseEasting = ParseDouble(GetXmlNodeValue(projNode, "Ty")) ?? 0;
                projection.ScaleFactor = ParseDouble(GetXmlNodeValue(projNode, "TK")) ?? 1.0;
                projection.ReferenceLatitude = ParseDouble(GetXmlNodeValue(projNode, "ReferenceLatitude")) ?? 0;
                projection.ProjectionHeight = ParseDouble(GetXmlNodeValue(projNode, "ProjectionHeight")) ?? 0;
                projection.Parallel1 = ParseDouble(GetXmlNodeValue(projNode, "Parallel1")) ?? 0;
                projection.Parallel2 = ParseDouble(GetXmlNodeValue(projNode, "Parallel2")) ?? 0;
                projection.Azimuth = ParseDouble(GetXmlNodeValue(projNode, "Azimuth")) ?? 0;
                projection.GridAngle = ParseDouble(GetXmlNodeValue(projNode, "GridAngle")) ?? 0;
                string rawVal = GetXmlNodeValue(projNode, "South");
                // South is 1 only when the trimmed text is exactly "1". Any other text, or a
                // missing element, gives 0.
                projection.South = ((string.IsNullOrEmpty(rawVal)) || (rawVal != "1")) ? 0 : 1;
            }

            return projection;
        }

        /// <summary>
        /// Returns null unless the node exists and its trimmed Use text is exactly "1". In that
        /// case missing values default to zero and K defaults to 1.0.
        /// </summary>
        private SevenParameters ParseSevenParameters(XmlNode coordSystem)
        {
            XmlNode sevenParamNode = coordSystem.SelectSingleNode("CoordinateSystem_SevenParameter");
            if (sevenParamNode == null) return null;
            string useFlag = GetXmlNodeValue(sevenParamNode, "Use");
            if (useFlag != "1") return null;

            var parameters = new SevenParameters
            {
                Use = true,
                DX = ParseDouble(GetXmlNodeValue(sevenParamNode, "DX")) ?? 0,
                DY = ParseDouble(GetXmlNodeValue(sevenParamNode, "DY")) ?? 0,
                DZ = ParseDouble(GetXmlNodeValue(sevenParamNode, "DZ")) ?? 0,
                RX = ParseDouble(GetXmlNodeValue(sevenParamNode, "RX")) ?? 0,
                RY = ParseDouble(GetXmlNodeValue(sevenParamNode, "RY")) ?? 0,
                RZ = ParseDouble(GetXmlNodeValue(sevenParamNode, "RZ")) ?? 0,
                K = ParseDouble(GetXmlNodeValue(sevenParamNode, "K")) ?? 1.0
            };

            return parameters;
        }

        /// <summary>
        /// Follows the same Use rule as ParseSevenParameters. The angle is stored negated, and the
        /// origin elements are crossed: XML Orgx 5000 and Orgy 3000 give Orgy = 5000 and Orgx =
        /// 3000.
        /// </summary>
        private FourParameters ParseFourParameters(XmlNode coordSystem)
        {
            XmlNode fourParamNode = coordSystem.SelectSingleNode("CoordinateSystem_FourParameter");
            if (fourParamNode == null) return null;

            string useFlag = GetXmlNodeValue(fourParamNode, "Use");
            if (useFlag != "1") return null;

            var parameters = new FourParameters
            {
                Use = true,
                Cx = ParseDouble(GetXmlNodeValue(fourParamNode, "Cx")) ?? 0,
                Cy = ParseDouble(GetXmlNodeValue(fourParamNode, "Cy")) ?? 0,
                Ca = -(ParseDouble(GetXmlNodeValue(fourParamNode, "Ca")) ?? 0),
                Ck = ParseDouble(GetXmlNodeValue(fourParamNode, "Ck")) ?? 1.0,
                Orgy = ParseDouble(GetXmlNodeValue(fourParamNode, "Orgx")) ?? 0,
                Orgx = ParseDouble(GetXmlNodeValue(fourParamNode, "Orgy")) ?? 0
            };

            return parameters;
        }

        /// <summary>
        /// Follows the same Use rule, but the result has no Use flag. Whether it takes effect
        /// depends on HasValue, which looks only at A0, A1 and A2.
        /// </summary>
        private HeightCorrectionParams ParseHeightParameters(XmlNode coordSystem)
        {
            XmlNode heightNode = coordSystem.SelectSingleNode("CoordinateSystem_HeightFittingParameter");
            if (heightNode == null) return null;

            string useFlag = GetXmlNodeValue(heightNode, "Use");
            if (useFlag != "1") return null;

            var parameters = new HeightCorrectionParams
            {
                A0 = ParseDouble(GetXmlNodeValue(heightNode, "a0")) ?? 0,
                A1 = ParseDouble(GetXmlNodeValue(heightNode, "a1")) ?? 0,
                A2 = ParseDouble(GetXmlNodeValue(heightNode, "a2")) ?? 0,
                A3 = ParseDouble(GetXmlNodeValue(heightNode, "a3")) ?? 0,
                A4 = ParseDouble(GetXmlNodeValue(heightNode, "a4")) ?? 0,
                A5 = ParseDouble(GetXmlNodeValue(heightNode, "a5")) ?? 0,
                X0 = ParseDouble(GetXmlNodeValue(heightNode, "x0")) ?? 0,
                Y0 = ParseDouble(GetXmlNodeValue(heightNode, "y0")) ?? 0
            };

            return parameters;
        }

        /// <summary>
        /// The element names are crossed: XML Dx fills the Dy property and XML Dy fills Dx. Dh maps
        /// directly.
        /// </summary>
        private CorrectParams ParseCorrectParameters(XmlNode coordSystem)
        {
            XmlNode correctNode = coordSystem.SelectSingleNode("CoordinateSystem_CorrectParameter");
            if (correctNode == null) return null;

            string useFlag = GetXmlNodeValue(correctNode, "Use");
            if (useFlag != "1") return null;

            var parameters = new CorrectParams
            {
                Dy = (ParseDouble(GetXmlNodeValue(correctNode, "Dx")) ?? 0),
                Dx = (ParseDouble(GetXmlNodeValue(correctNode, "Dy")) ?? 0),
                Dh = ParseDouble(GetXmlNodeValue(correctNode, "Dh")) ?? 0
            };

            return parameters;
        }

        /// <summary>
        /// Second-order polynomial in the offsets from (X0, Y0): A0 + A1·dx + A2·dy + A3·dx² +
        /// A4·dy² + A5·dx·dy. Example: A0 = 0.5, A1 = 0.001, X0 = 1000, x = 3000 and the rest zero
        /// give 0.5 + 2 = 2.5. Argument order matters, since the two callers pass (x, y) and (y,
        /// x).
        /// </summary>
        private double CalculateHeightCorrection(double x, double y)
        {
            if (_currentHeightParams == null || !_currentHeightParams.HasValue)
                return 0;

            // Полиномиальная аппроксимация высот
            double dx = x - _currentHeightParams.X0;
            double dy = y - _currentHeightParams.Y0;

            return _currentHeightParams.A0 +
                   _currentHeightParams.A1 * dx +
                   _currentHeightParams.A2 * dy +
                   _currentHeightParams.A3 * dx * dx +
                   _currentHeightParams.A4 * dy * dy +
                   _currentHeightParams.A5 * dx * dy;
        }

        /// <summary>
        /// Finds a direct child by name. It returns the trimmed inner text, or null when the child
        /// is missing; an empty element gives "", which ParseDouble then treats as missing.
        /// </summary>
        private string GetXmlNodeValue(XmlNode parent, string nodeName)
        {
            XmlNode node = parent.SelectSingleNode(nodeName);
            return node != null ? node.InnerText?.Trim() : null;
        }

        /// <summary>
        /// Returns null for null, empty or unparsable text, so callers fall back to their ??
        /// defaults. Invariant culture with NumberStyles.Any reads "1.5" as 1.5, while "1,5" is
        /// read with a thousands separator as 15.
        /// </summary>
        private double? ParseDouble(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;

            if (double.TryParse(value, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out double result))
                return result;

            return null;
        }

        /// <summary>
        /// GdalBase.ConfigureAll runs at most once per instance. Each new transformer runs it
        /// again.
        /// </summary>
        private void InitializeGdal()
        {
            if (_isInitialized) return;

            // Инициализация GDAL (версия не требуется)
            GdalBase.ConfigureAll();

            _isInitialized = true;
        }

        /// <summary>
        /// Only flips the flag. This class holds no native handles between calls, since every GDAL
        /// object is created and disposed within one method.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        // Внутренние классы для хранения параметров
        private class EllipsoidParameters
        {
            /// <summary>
            /// Used for the SPHEROID name and, with the GCS_ and D_ prefixes, for the geographic
            /// system and datum names.
            /// </summary>
            public string Name { get; set; }
            public double Axis { get; set; }    // Большая полуось
            public double Flat { get; set; }     // Обратное сжатие (1/f)
        }

        /// <summary>
        /// Holds every projection value read from XML. Only the central meridian, false easting and
        /// northing, scale factor and reference latitude are written to the WKT.
        /// </summary>
        private class ProjectionParameters
        {
            public int Type { get; set; }
            private double _centralMeridianRad;
            public double CentralMeridianRad
            {
                get { return _centralMeridianRad; }
                set { _centralMeridianRad = value; }
            }
            public double CentralMeridianDeg
            {
                // A derived value, not stored: π/2 radians gives 90.
                get { return _centralMeridianRad * 180.0 / Math.PI; }
            }
            public double FalseNorthing { get; set; }
            public double FalseEasting { get; set; }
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
        /// Created only by ParseSevenParameters, which sets Use to true. RX, RY and RZ are treated
        /// as radians both in the WKT conversion and in ApplySevenParameters.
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
        /// Created only by ParseFourParameters, which sets Use to true. Ca is already negated, and
        /// Orgx and Orgy hold the XML values of the opposite element names.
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
            /// A set counts as active only when A0, A1 or A2 is nonzero. Quadratic terms alone (A3
            /// to A5) leave HasValue false, and then no height correction is applied.
            /// </summary>
            public bool HasValue => Math.Abs(A0) > 0 || Math.Abs(A1) > 0 || Math.Abs(A2) > 0;
        }

        private class CorrectParams
        {
            public double Dx { get; set; }
            public double Dy { get; set; }
            public double Dh { get; set; }
            /// <summary>
            /// A set counts as active when any one of the three offsets is nonzero; a set that is
            /// all zeros is skipped by both transformation paths.
            /// </summary>
            public bool HasValue => Math.Abs(Dx) > 0 || Math.Abs(Dy) > 0 || Math.Abs(Dh) > 0;
        }

        /// <summary>
        /// Tells CreateSpatialReference which GDAL import to use. DetectAndConvertToCrs maps XML
        /// input to WellKnownText, not to Xml.
        /// </summary>
        private enum CrsType
        {
            Epsg,           // EPSG код (например, EPSG:4326)
            WellKnownText,  // Well-Known Text (WKT) формат
            ProjString,     // PROJ4/PROJ строка
            Xml             // XML формат
        }
    }
}
