using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

namespace TelteVio.Devices
{
    /// <summary>
    /// Конвертер RTCM → CRS.
    /// Поддерживает два режима:
    /// 1. Только горизонталь (без компаунда) — если есть грид
    /// 2. Полный 3D (с компаундом) — если нет грида
    /// </summary>
    public class RtcmToWktConverter
    {
        private HelmertParameters _helmert;
        private MolodenskiBadekasParameters _molodenskiBadekas;
        private EllipsoidalGridResiduals _ellipsoidalGrid;
        private PlaneGridResiduals _planeGrid;
        private ProjectionParameters _projection;

        private string _tempGridPath;
        private bool _gridFileSaved = false;

        public event EventHandler<string> LogMessage;
        public event EventHandler<string> CrsUpdated;

        public string CurrentWkt2 { get; private set; }
        public string CurrentProj { get; private set; }
        public bool IsReady { get; private set; }
        /// <summary>
        /// True when either grid kind has been received.
        /// </summary>
        public bool HasGrid => _ellipsoidalGrid != null || _planeGrid != null;

        private double _semiMajor = 6378137.0;
        private double _semiMinor = 6356752.314245;
        private double _inverseFlattening = 298.257223563;
        private string _ellipsoidName = "WGS84";

        /// <summary>
        /// Zero until a datum message sets it, so no types are required before then.
        /// </summary>
        private int _utilizedMask = 0;
        private bool _hasDatum = false;
        private HashSet<int> _receivedTypes = new HashSet<int>();

        public RtcmToWktConverter()
        {
            // The folder is created once per instance under the user temp path.
            _tempGridPath = Path.Combine(Path.GetTempPath(), "TelteVio_Grids");
            if (!Directory.Exists(_tempGridPath)) Directory.CreateDirectory(_tempGridPath);
        }

        #region Update methods

        public void UpdateHelmert(HelmertParameters p)
        {
            // Helmert and Molodenski-Badekas exclude each other. The last one received defines the
            // datum and the remark.
            _helmert = p;
            _molodenskiBadekas = null;
            UpdateEllipsoidFromHelmert(p);
            // A different mask means the set of messages received so far belongs to another
            // configuration, so it is discarded. The datum type is added back below, after the
            // clear, so it is never lost.
            if (_utilizedMask != p.UtilizedMessagesMask)
            {
                _utilizedMask = p.UtilizedMessagesMask;
                _receivedTypes.Clear();
            }
            _hasDatum = true;
            _receivedTypes.Add(1021);
            Log($"Helmert: System={p.SystemId} ... Mask={p.UtilizedMessagesMask}");
            CheckReadyAndRebuild();
        }

        public void UpdateMolodenskiBadekas(MolodenskiBadekasParameters p)
        {
            _molodenskiBadekas = p;
            _helmert = null;
            UpdateEllipsoidFromMB(p);
            if (_utilizedMask != p.UtilizedMessagesMask)
            {
                _utilizedMask = p.UtilizedMessagesMask;
                _receivedTypes.Clear();
            }
            _hasDatum = true;
            _receivedTypes.Add(1022);
            Log($"MolodenskiBadekas: System={p.SystemId} ... Mask={p.UtilizedMessagesMask}");
            CheckReadyAndRebuild();
        }

        public void UpdateEllipsoidalGrid(EllipsoidalGridResiduals g)
        {
            // The two grid kinds exclude each other. Only the last one received counts for
            // HasGrid.
            _ellipsoidalGrid = g;
            _planeGrid = null;
            _receivedTypes.Add(1023);
            Log($"Ellipsoidal Grid...");
            CheckReadyAndRebuild();
        }

        public void UpdatePlaneGrid(PlaneGridResiduals g)
        {
            _planeGrid = g;
            _ellipsoidalGrid = null;
            _receivedTypes.Add(1024);
            Log($"Plane Grid: System={g.SystemId}, {g.Points.Count} точек, HInterp={g.HorizontalInterpolationMethod}");
            CheckReadyAndRebuild();
        }

        public void UpdateProjection(ProjectionParameters p)
        {
            _projection = p;
            int type = 1025;
            // The message type is inferred from the fields alone. Both parallels nonzero means
            // 1026, a nonzero azimuth means 1027, and anything else counts as 1025.
            // AppendProjection and BuildProj use the same tests in the same order, so keep all
            // three in step.
            if (p.StandardParallel1 != 0 && p.StandardParallel2 != 0) type = 1026;
            else if (p.AzimuthInitialLine != 0) type = 1027;
            _receivedTypes.Add(type);
            Log($"Projection type={p.ProjectionType}...");
            CheckReadyAndRebuild();
        }

        /// <summary>
        /// Ready means a datum is present and every type flagged in the mask has arrived. Bits 1,
        /// 2, 4, 8 and 16 map to 1023 to 1027. For example, mask 5 requires 1023 and 1025. While
        /// the set is incomplete, the previous CurrentWkt2 and CurrentProj stay as they were, but
        /// IsReady is false.
        /// </summary>
        private void CheckReadyAndRebuild()
        {
            if (!_hasDatum)
            {
                IsReady = false;
                return;
            }

            // Собираем requiredTypes из utilizedMask
            List<int> required = new List<int>();
            if ((_utilizedMask & 1) != 0) required.Add(1023);  // Ellipsoidal Grid
            if ((_utilizedMask & 2) != 0) required.Add(1024);  // Plane Grid
            if ((_utilizedMask & 4) != 0) required.Add(1025);  // TM Projection
            if ((_utilizedMask & 8) != 0) required.Add(1026);  // LCC 2SP Projection
            if ((_utilizedMask & 16) != 0) required.Add(1027); // Oblique Mercator Projection

            // All() on an empty list is true, so with mask 0 the system is rebuilt as soon as a
            // datum message arrives, even with no projection.
            bool isCompleteSet = required.All(t => _receivedTypes.Contains(t));

            if (isCompleteSet)
            {
                Rebuild();
            }
            else
            {
                IsReady = false;
            }
        }

        private void UpdateEllipsoidFromHelmert(HelmertParameters p)
        {
            // Axes of 6,000,000 m or less are taken as not sent. Target axes win over source axes.
            // If neither pair qualifies, the previous ellipsoid is kept, which starts as WGS84.
            if (p.TargetSemiMajorAxis > 6000000 && p.TargetSemiMinorAxis > 6000000)
            {
                _semiMajor = p.TargetSemiMajorAxis;
                _semiMinor = p.TargetSemiMinorAxis;
                // rf = a / (a - b). For WGS84: 6378137 / 21384.685755 ≈ 298.2572.
                _inverseFlattening = _semiMajor / (_semiMajor - _semiMinor);
                // F0 rounds the axis in km. For example, 6378137 / 1000 = 6378.137 gives
                // "RTCM_Target_6378k".
                _ellipsoidName = $"RTCM_Target_{_semiMajor / 1000:F0}k";
            }
            else if (p.SourceSemiMajorAxis > 6000000 && p.SourceSemiMinorAxis > 6000000)
            {
                _semiMajor = p.SourceSemiMajorAxis;
                _semiMinor = p.SourceSemiMinorAxis;
                _inverseFlattening = _semiMajor / (_semiMajor - _semiMinor);
                _ellipsoidName = $"RTCM_Source_{_semiMajor / 1000:F0}k";
            }
        }

        private void UpdateEllipsoidFromMB(MolodenskiBadekasParameters p)
        {
            if (p.TargetSemiMajorAxis > 6000000 && p.TargetSemiMinorAxis > 6000000)
            {
                _semiMajor = p.TargetSemiMajorAxis;
                _semiMinor = p.TargetSemiMinorAxis;
                _inverseFlattening = _semiMajor / (_semiMajor - _semiMinor);
                _ellipsoidName = $"RTCM_Target_{_semiMajor / 1000:F0}k";
            }
            else if (p.SourceSemiMajorAxis > 6000000 && p.SourceSemiMinorAxis > 6000000)
            {
                _semiMajor = p.SourceSemiMajorAxis;
                _semiMinor = p.SourceSemiMinorAxis;
                _inverseFlattening = _semiMajor / (_semiMajor - _semiMinor);
                _ellipsoidName = $"RTCM_Source_{_semiMajor / 1000:F0}k";
            }
        }

        private void Rebuild()
        {
            if (_helmert == null && _molodenskiBadekas == null)
            {
                Log("❌ Нет параметров трансформации (Helmert или Molodenski-Badekas)");
                IsReady = false;
                return;
            }

            try
            {
                // КЛЮЧЕВОЕ РЕШЕНИЕ: если есть грид - генерируем ТОЛЬКО горизонталь (2D)
                if (HasGrid)
                {
                    CurrentWkt2 = WithInvariantCulture(BuildWkt2_HorizontalOnly);
                    Log("✅ CRS готов (2D режим + ручная коррекция высоты по гриду)");
                }
                else
                {
                    CurrentWkt2 = WithInvariantCulture(BuildWkt2_Full3D);
                    Log("✅ CRS готов (3D режим)");
                }

                // CurrentWkt2 is assigned before this call. If BuildProj throws, CurrentWkt2
                // already holds the new text while IsReady is false.
                CurrentProj = WithInvariantCulture(BuildProj);
                IsReady = true;
                // Fires only after both strings were built without an exception.
                CrsUpdated?.Invoke(this, CurrentWkt2);
            }
            catch (Exception ex)
            {
                Log("❌ Ошибка: " + ex.Message);
                IsReady = false;
            }
        }

        /// <summary>
        /// Interpolated doubles follow the current culture. Under a comma-decimal culture,
        /// "6378137,000" would split a WKT or PROJ value. The previous culture is restored in
        /// finally, even when the builder throws.
        /// </summary>
        private static string WithInvariantCulture(Func<string> build)
        {
            CultureInfo previousCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                return build();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previousCulture;
            }
        }

        #endregion

        /// <summary>
        /// РЕЖИМ 1: Только горизонтальная компонента (без VDATUM)
        /// </summary>
        private string BuildWkt2_HorizontalOnly()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("PROJCRS[\"RTCM_Local\",");
            sb.Append("BASEGEOGCRS[\"RTCM_Base\",");
            sb.Append("DATUM[\"RTCM_Datum\",");
            sb.Append($"ELLIPSOID[\"{_ellipsoidName}\",{_semiMajor:F3},{_inverseFlattening:F7},LENGTHUNIT[\"metre\",1]]");
            AppendTransformationRemark(sb);
            // 0.0174532925199433 is π/180, one degree in radians.
            sb.Append("],PRIMEM[\"Greenwich\",0,ANGLEUNIT[\"degree\",0.0174532925199433]]],");

            AppendProjection(sb);

            // Two axes only. This string has no vertical component, unlike the compound one below.
            sb.Append(",CS[Cartesian,2],");
            sb.Append("AXIS[\"easting (X)\",east,ORDER[1]],AXIS[\"northing (Y)\",north,ORDER[2]],");
            sb.Append("LENGTHUNIT[\"metre\",1]]");

            return sb.ToString();
        }

        /// <summary>
        /// РЕЖИМ 2: Полный 3D с компаундом
        /// </summary>
        private string BuildWkt2_Full3D()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("COMPOUNDCRS[\"RTCM_Local_3D\",");

            // Горизонтальная компонента
            sb.Append("PROJCRS[\"RTCM_Local\",");
            sb.Append("BASEGEOGCRS[\"RTCM_Base\",");
            sb.Append("DATUM[\"RTCM_Datum\",");
            sb.Append($"ELLIPSOID[\"{_ellipsoidName}\",{_semiMajor:F3},{_inverseFlattening:F7},LENGTHUNIT[\"metre\",1]]");
            AppendTransformationRemark(sb);
            sb.Append("],PRIMEM[\"Greenwich\",0,ANGLEUNIT[\"degree\",0.0174532925199433]]],");

            AppendProjection(sb);

            sb.Append(",CS[Cartesian,2],");
            sb.Append("AXIS[\"easting (X)\",east,ORDER[1]],AXIS[\"northing (Y)\",north,ORDER[2]],");
            // The trailing comma separates PROJCRS from VERTCRS inside COMPOUNDCRS.
            sb.Append("LENGTHUNIT[\"metre\",1]],");

            // Вертикальная компонента
            sb.Append("VERTCRS[\"RTCM_Height\",");
            sb.Append("VDATUM[\"RTCM_Height_Datum\"],");
            sb.Append("CS[vertical,1],");
            sb.Append("AXIS[\"gravity-related height (H)\",up],");
            // The final bracket closes COMPOUNDCRS.
            sb.Append("LENGTHUNIT[\"metre\",1]]]");

            return sb.ToString();
        }

        #region Common components

        private void AppendTransformationRemark(StringBuilder sb)
        {
            if (_helmert != null)
            {
                // The remark shows every parameter with its sign inverted. REMARK is free text in
                // WKT2, so these values do not take part in any transformation.
                sb.Append($",REMARK[\"Helmert: dX={-_helmert.DeltaX:F4} dY={-_helmert.DeltaY:F4} dZ={-_helmert.DeltaZ:F4} ");
                sb.Append($"rX={-_helmert.RotationX:F6} rY={-_helmert.RotationY:F6} rZ={-_helmert.RotationZ:F6} ");
                sb.Append($"scale={-_helmert.ScaleCorrection:F2} ppm\"]");
            }
            else if (_molodenskiBadekas != null)
            {
                var mb = _molodenskiBadekas;
                sb.Append($",REMARK[\"Molodenski-Badekas: dX={-mb.DeltaX:F4} dY={-mb.DeltaY:F4} dZ={-mb.DeltaZ:F4} ");
                sb.Append($"rX={-mb.RotationX:F6} rY={-mb.RotationY:F6} rZ={-mb.RotationZ:F6} ");
                sb.Append($"scale={-mb.ScaleCorrection:F2} ppm ");
                sb.Append($"rotPt={mb.RotationPointX:F3},{mb.RotationPointY:F3},{mb.RotationPointZ:F3}\"]");
            }
        }

        private void AppendProjection(StringBuilder sb)
        {
            // With no projection, no CONVERSION is written between the base CRS and CS.
            if (_projection == null) return;

            if (_projection.StandardParallel1 != 0 && _projection.StandardParallel2 != 0)
                AppendLCC2SP(sb);
            else if (_projection.AzimuthInitialLine != 0)
                AppendObliqueMercator(sb);
            else
                AppendTransverseMercator(sb);
        }

        private void AppendTransverseMercator(StringBuilder sb)
        {
            sb.Append("CONVERSION[\"RTCM_Projection\",");
            sb.Append("METHOD[\"Transverse Mercator\",ID[\"EPSG\",9807]],");
            sb.Append($"PARAMETER[\"Latitude of natural origin\",{_projection.OriginLatitude:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Longitude of natural origin\",{_projection.OriginLongitude:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            // A scale of 0.0001 or less is treated as not sent and replaced by 1.0. The same rule
            // is repeated for Oblique Mercator and in BuildProj.
            double scale = _projection.ScaleFactor > 0.0001 ? _projection.ScaleFactor : 1.0;
            sb.Append($"PARAMETER[\"Scale factor at natural origin\",{scale},SCALEUNIT[\"unity\",1]],");
            sb.Append($"PARAMETER[\"False easting\",{_projection.FalseEasting:F3},LENGTHUNIT[\"metre\",1]],");
            sb.Append($"PARAMETER[\"False northing\",{_projection.FalseNorthing:F3},LENGTHUNIT[\"metre\",1]]]");
        }

        private void AppendLCC2SP(StringBuilder sb)
        {
            sb.Append("CONVERSION[\"RTCM_LCC2SP\",");
            sb.Append("METHOD[\"Lambert Conic Conformal (2SP)\",ID[\"EPSG\",9802]],");
            sb.Append($"PARAMETER[\"Latitude of false origin\",{_projection.OriginLatitude:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Longitude of false origin\",{_projection.OriginLongitude:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Latitude of 1st standard parallel\",{_projection.StandardParallel1:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Latitude of 2nd standard parallel\",{_projection.StandardParallel2:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Easting at false origin\",{_projection.FalseEasting:F3},LENGTHUNIT[\"metre\",1]],");
            sb.Append($"PARAMETER[\"Northing at false origin\",{_projection.FalseNorthing:F3},LENGTHUNIT[\"metre\",1]]]");
        }

        private void AppendObliqueMercator(StringBuilder sb)
        {
            sb.Append("CONVERSION[\"RTCM_ObliqueMercator\",");
            sb.Append("METHOD[\"Oblique Mercator\",ID[\"EPSG\",9815]],");
            sb.Append($"PARAMETER[\"Latitude of projection centre\",{_projection.OriginLatitude:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Longitude of projection centre\",{_projection.OriginLongitude:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Azimuth of initial line\",{_projection.AzimuthInitialLine:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            sb.Append($"PARAMETER[\"Angle from Rectified to Skew Grid\",{_projection.RectifiedGridAngle:F9},ANGLEUNIT[\"degree\",0.0174532925199433]],");
            double scale = _projection.ScaleFactor > 0.0001 ? _projection.ScaleFactor : 1.0;
            sb.Append($"PARAMETER[\"Scale factor on initial line\",{scale},SCALEUNIT[\"unity\",1]],");
            sb.Append($"PARAMETER[\"Easting at projection centre\",{_projection.FalseEasting:F3},LENGTHUNIT[\"metre\",1]],");
            sb.Append($"PARAMETER[\"Northing at projection centre\",{_projection.FalseNorthing:F3},LENGTHUNIT[\"metre\",1]]]");
        }

        #endregion

        /// <summary>
        /// Rebuild calls this under the invariant culture. With no projection, only the ellipsoid
        /// and units are written.
        /// </summary>
        public string BuildProj()
        {
            StringBuilder sb = new StringBuilder();

            if (_projection != null)
            {
                if (_projection.StandardParallel1 != 0 && _projection.StandardParallel2 != 0)
                {
                    sb.Append("+proj=lcc ");
                    sb.Append($"+lat_1={_projection.StandardParallel1:F9} ");
                    sb.Append($"+lat_2={_projection.StandardParallel2:F9} ");
                }
                else if (_projection.AzimuthInitialLine != 0)
                {
                    sb.Append("+proj=omerc ");
                    sb.Append($"+alpha={_projection.AzimuthInitialLine:F9} ");
                    sb.Append($"+gamma={_projection.RectifiedGridAngle:F9} ");
                    sb.Append($"+lonc={_projection.OriginLongitude:F9} ");
                }
                else
                {
                    sb.Append("+proj=tmerc ");
                }

                sb.Append($"+lat_0={_projection.OriginLatitude:F9} ");
                sb.Append($"+lon_0={_projection.OriginLongitude:F9} ");
                sb.Append($"+x_0={_projection.FalseEasting:F3} ");
                sb.Append($"+y_0={_projection.FalseNorthing:F3} ");
                double scale = _projection.ScaleFactor > 0.0001 ? _projection.ScaleFactor : 1.0;
                sb.Append($"+k_0={scale} ");
            }

            // The ellipsoid is given as semi-major axis plus inverse flattening, matching the WKT
            // ELLIPSOID.
            sb.Append($"+a={_semiMajor:F3} +rf={_inverseFlattening:F7} ");
            sb.Append("+units=m +no_defs");

            return sb.ToString();
        }

        /// <summary>
        /// Вычислить интерполированную высоту из грида
        /// </summary>
        public double InterpolateGridHeight(double longitude, double latitude)
        {
            // Returns 0 when there is no grid, and also when only a plane grid is held.
            if (!HasGrid) return 0;

            if (_ellipsoidalGrid != null)
                return InterpolateEllipsoidalGrid(longitude, latitude);

            return 0;
        }

        private double InterpolateEllipsoidalGrid(double longitude, double latitude)
        {
            // The 16 points stand four to a row, idx % 4 eastwards and idx / 4 northwards, centred
            // on the origin (index 1.5, 1.5); the extension spans the grid, three spacings. The
            // position is put in the same index units, so nearer points weigh more.
            var grid = _ellipsoidalGrid;
            double col = 1.5 + (longitude - grid.OriginLongitude) * 3 / grid.ExtensionLongitude;
            double row = 1.5 + (latitude - grid.OriginLatitude) * 3 / grid.ExtensionLatitude;
            var points = grid.Points;
            var distances = points
                .Select((p, idx) => new { Index = idx, Point = p, DistSq = Math.Pow(idx % 4 - col, 2) + Math.Pow(idx / 4 - row, 2) })
                .OrderBy(x => x.DistSq)
                .Take(10)
                .ToList();

            double sumWeighted = 0, sumWeights = 0;
            foreach (var d in distances)
            {
                if (d.DistSq < 0.0001) return d.Point.HeightResidual;
                double w = 1.0 / d.DistSq;
                sumWeights += w;
                sumWeighted += w * d.Point.HeightResidual;
            }
            return sumWeights > 0 ? sumWeighted / sumWeights : 0;
        }

        private void Log(string msg)
        {
            LogMessage?.Invoke(this, "[WKT] " + msg);
        }

        public void Cleanup()
        {
            // The folder path is the same for every instance, so this removes files any of them
            // wrote. Errors are ignored.
            try
            {
                if (Directory.Exists(_tempGridPath))
                    Directory.Delete(_tempGridPath, true);
            }
            catch { }
        }
    }
}
