/*
 * Converts WGS84 geodetic positions into a local projected grid and back, using coordinate-system
 * parameters that arrive one message at a time through the Update methods. Each Update call stores
 * its parameters, records a message type number in _receivedTypes and calls CheckReadyAndRebuild.
 * That method compares the received set with the types demanded by the Helmert message's
 * UtilizedMessagesMask, and only when all are present does RebuildTransformation build the GDAL
 * spatial references and set IsReady. TransformWgs84ToLocal then runs three steps in order: a
 * Helmert or Molodenski-Badekas shift in geocentric space, a grid residual correction, and a
 * projection, which is a hand-written Transverse Mercator or a GDAL transformation for the other
 * two projection types. TransformLocalToWgs84 applies the inverse steps in reverse order, and
 * progress is reported through the LogMessage event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using MaxRev.Gdal.Core;
using Newtonsoft.Json.Linq;
using OSGeo.OSR;

namespace TelteVio.Devices
{
    /// <summary>
    /// All Update and Transform calls read and replace the same instance fields with no
    /// synchronisation, so calls on one instance must not overlap across threads.
    /// </summary>
    public class RtcmCoordTransformer
    {
        #region Properties

        /// <summary>
        /// Raised only at the end of a successful RebuildTransformation. The text includes the
        /// projection origin, so a handler can show which grid became active.
        /// </summary>
        public event EventHandler<string> TransformationUpdated;
        /// <summary>
        /// Receives every diagnostic line, including several lines per transformed point. Handlers
        /// run synchronously on the caller's thread, so slow handlers slow every transform.
        /// </summary>
        public event EventHandler<string> LogMessage;

        /// <summary>
        /// Set to true only at the end of a successful RebuildTransformation. It drops back to
        /// false when no Helmert datum has been seen, the batch is incomplete, projection
        /// parameters are absent or the build throws.
        /// </summary>
        public bool IsReady { get; private set; }
        /// <summary>
        /// True for either datum model. The two are never both set after an Update, because each
        /// datum Update nulls the other field.
        /// </summary>
        public bool HasHelmert => _helmertParams != null || _molodenskiBadekasParams != null;
        /// <summary>
        /// The ellipsoidal and plane grids are likewise exclusive: storing one clears the other.
        /// </summary>
        public bool HasGridResiduals => _ellipsoidalGridResiduals != null || _planeGridResiduals != null;
        public bool HasProjection => _projectionParams != null;

        #endregion

        #region Fields

        /// <summary>
        /// Used here only as a readiness check in RebuildTransformation. The GDAL transformations
        /// are built between the target geographic system and _localSRS, not from this field.
        /// </summary>
        private SpatialReference _wgs84SRS;
        /// <summary>
        /// Rebuilt from scratch on every RebuildTransformation. TransformLocalToWgs84 depends on it
        /// through _localToWgs84.
        /// </summary>
        private SpatialReference _localSRS;
        /// <summary>
        /// Maps target-ellipsoid geographic coordinates, taken latitude first, into the local
        /// projection. It is null until the first successful rebuild.
        /// </summary>
        private OSGeo.OSR.CoordinateTransformation _wgs84ToLocal;
        /// <summary>
        /// The reverse of _wgs84ToLocal. Its output is in the target geographic system, before any
        /// datum shift is undone.
        /// </summary>
        private OSGeo.OSR.CoordinateTransformation _localToWgs84;

        /// <summary>
        /// At most one of this and _molodenskiBadekasParams is non-null after a datum Update.
        /// </summary>
        private HelmertParameters _helmertParams;
        private MolodenskiBadekasParameters _molodenskiBadekasParams;
        private EllipsoidalGridResiduals _ellipsoidalGridResiduals;
        private PlaneGridResiduals _planeGridResiduals;
        /// <summary>
        /// Required by RebuildTransformation. When a Helmert message arrives with a different mask,
        /// it is cleared together with both grids.
        /// </summary>
        private ProjectionParameters _projectionParams;

        /// <summary>
        /// These three lists are only read for their counts in GetStatusReport.
        /// </summary>
        private List<object> _allTransformationParams = new List<object>();
        private List<object> _allGridResiduals = new List<object>();
        private List<ProjectionParameters> _allProjectionParams = new List<ProjectionParameters>();

        /// <summary>
        /// Default WGS84 axes. They stay in effect until a datum message supplies a positive
        /// semi-major and semi-minor pair for that side.
        /// </summary>
        private double _sourceSemiMajor = 6378137.0;
        private double _sourceSemiMinor = 6356752.314245;
        private double _targetSemiMajor = 6378137.0;
        private double _targetSemiMinor = 6356752.314245;

        // Сбора Batch сообщений
        private int _currentMask = 0;
        /// <summary>
        /// Set only by UpdateHelmertParameters. A Molodenski-Badekas message alone therefore never
        /// makes the transformer ready.
        /// </summary>
        private bool _hasDatum = false;
        /// <summary>
        /// Holds message type numbers from 1021 to 1027 recorded by the Update methods. It is
        /// cleared whenever a Helmert message brings a new mask.
        /// </summary>
        private HashSet<int> _receivedTypes = new HashSet<int>();

        #endregion

        #region Constructor

        /// <summary>
        /// The WGS84 reference is created before GdalBase.ConfigureAll runs. If that first attempt
        /// fails, RebuildTransformation retries InitializeWgs84 later. Handlers can only be
        /// attached after construction, so they do not receive the log lines raised here.
        /// </summary>
        public RtcmCoordTransformer()
        {
            InitializeWgs84();
            InitializeGdal();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Failures are only logged and never thrown. A broken _wgs84SRS is detected later by
        /// IsSpatialReferenceValid.
        /// </summary>
        private void InitializeWgs84()
        {
            try
            {
                _wgs84SRS = new SpatialReference("");
                // OSR returns zero for success. Any other code leaves _wgs84SRS in place but
                // possibly unnamed.
                int ret = _wgs84SRS.ImportFromEPSG(4326);
                if (ret != 0)
                    LogMessage?.Invoke(this, $"⚠️ Ошибка импорта WGS84 (код {ret})");
                else
                    LogMessage?.Invoke(this, "✅ WGS84 инициализирован");
            }
            catch (Exception ex)
            {
                LogMessage?.Invoke(this, "❌ Ошибка создания WGS84: " + ex.Message);
            }
        }

        /// <summary>
        /// Exceptions from native library setup are caught and logged, so construction never fails
        /// because of GDAL.
        /// </summary>
        private void InitializeGdal()
        {
            try
            {
                GdalBase.ConfigureAll();
                LogMessage?.Invoke(this, "✅ GDAL инициализирован");
            }
            catch (Exception ex)
            {
                LogMessage?.Invoke(this, "❌ Ошибка GDAL: " + ex.Message);
            }
        }

        /// <summary>
        /// Treats a null reference, an empty name or any exception from the native call as invalid.
        /// </summary>
        private bool IsSpatialReferenceValid(SpatialReference srs)
        {
            if (srs == null) return false;
            try
            {
                var name = srs.GetName();
                return !string.IsNullOrEmpty(name);
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Message Updates

        /// <summary>
        /// Null input is ignored and leaves all state unchanged. This is the only Update that sets
        /// _hasDatum, so it opens every batch.
        /// </summary>
        public void UpdateHelmertParameters(HelmertParameters parameters)
        {
            if (parameters == null) return;

            // ✅ Обновить mask и сбросить состояние при смене набора
            if (_currentMask != parameters.UtilizedMessagesMask)
            {
                // A new mask starts a new batch. Previously received grid and projection types no
                // longer count, and their parameters are dropped so they cannot mix with the new
                // system.
                _currentMask = parameters.UtilizedMessagesMask;
                _receivedTypes.Clear();
                _hasDatum = false;

                // ✅ Сбросить старые параметры сетки и проекции при смене набора
                _ellipsoidalGridResiduals = null;
                _planeGridResiduals = null;
                _projectionParams = null;
            }

            // Storing Helmert always clears Molodenski-Badekas, so TransformWgs84ToLocal picks
            // exactly one model.
            _helmertParams = parameters;
            _molodenskiBadekasParams = null;
            _hasDatum = true;
            // Recorded for bookkeeping only. CheckReadyAndRebuild never requires 1021, because the
            // mask bits cover only 1023 to 1027.
            _receivedTypes.Add(1021);

            // Both axes must be positive before either is replaced. A message with a zero minor
            // axis keeps the previous pair for that side.
            if (parameters.SourceSemiMajorAxis > 0 && parameters.SourceSemiMinorAxis > 0)
            {
                _sourceSemiMajor = parameters.SourceSemiMajorAxis;
                _sourceSemiMinor = parameters.SourceSemiMinorAxis;
            }
            if (parameters.TargetSemiMajorAxis > 0 && parameters.TargetSemiMinorAxis > 0)
            {
                _targetSemiMajor = parameters.TargetSemiMajorAxis;
                _targetSemiMinor = parameters.TargetSemiMinorAxis;
            }

            LogMessage?.Invoke(this, $"✅ Helmert: System {parameters.SystemId}");
            LogMessage?.Invoke(this, $"   Source: {parameters.SourceName} → Target: {parameters.TargetName}");
            LogMessage?.Invoke(this, $"   ΔX={parameters.DeltaX:F3}м, ΔY={parameters.DeltaY:F3}м, ΔZ={parameters.DeltaZ:F3}м");
            LogMessage?.Invoke(this, $"   RX={parameters.RotationX:F5}″, RY={parameters.RotationY:F5}″, RZ={parameters.RotationZ:F5}″");
            LogMessage?.Invoke(this, $"   Scale Correction: {parameters.ScaleCorrection:F5} ppm");
            LogMessage?.Invoke(this, $"   Computation Indicator: {parameters.ComputationIndicator}");

            // Runs after the mask reset, so the readiness check sees the new batch state.
            CheckReadyAndRebuild();
        }

        /// <summary>
        /// Unlike the Helmert update, this does not look at any mask, reset the batch or set
        /// _hasDatum. It relies on a prior Helmert message for readiness.
        /// </summary>
        public void UpdateMolodenskiBadekasParameters(MolodenskiBadekasParameters parameters)
        {
            if (parameters == null) return;

            _molodenskiBadekasParams = parameters;
            _helmertParams = null;
            // Like 1021, this type is never in the required list, so it does not affect
            // completeness.
            _receivedTypes.Add(1022);

            if (parameters.SourceSemiMajorAxis > 0 && parameters.SourceSemiMinorAxis > 0)
            {
                _sourceSemiMajor = parameters.SourceSemiMajorAxis;
                _sourceSemiMinor = parameters.SourceSemiMinorAxis;
            }
            if (parameters.TargetSemiMajorAxis > 0 && parameters.TargetSemiMinorAxis > 0)
            {
                _targetSemiMajor = parameters.TargetSemiMajorAxis;
                _targetSemiMinor = parameters.TargetSemiMinorAxis;
            }

            LogMessage?.Invoke(this, $"✅ Molodenski-Badekas: System {parameters.SystemId}");
            LogMessage?.Invoke(this, $"   Source: {parameters.SourceName} → Target: {parameters.TargetName}");
            LogMessage?.Invoke(this, $"   Rotation Point: X={parameters.RotationPointX:F3}м, Y={parameters.RotationPointY:F3}м, Z={parameters.RotationPointZ:F3}м");
            LogMessage?.Invoke(this, $"   ΔX={parameters.DeltaX:F3}м, ΔY={parameters.DeltaY:F3}м, ΔZ={parameters.DeltaZ:F3}м");
            LogMessage?.Invoke(this, $"   RX={parameters.RotationX:F5}″, RY={parameters.RotationY:F5}″, RZ={parameters.RotationZ:F5}″");
            LogMessage?.Invoke(this, $"   Scale Correction: {parameters.ScaleCorrection:F5} ppm");
            LogMessage?.Invoke(this, $"   Computation Indicator: {parameters.ComputationIndicator}");

            CheckReadyAndRebuild();
        }

        /// <summary>
        /// Replacing the grid clears the plane grid, so InterpolateGridCorrection sees only this
        /// one.
        /// </summary>
        public void UpdateEllipsoidalGridResiduals(EllipsoidalGridResiduals residuals)
        {
            if (residuals == null) return;

            _ellipsoidalGridResiduals = residuals;
            _planeGridResiduals = null;
            _receivedTypes.Add(1023);

            LogMessage?.Invoke(this, $"✅ Ellipsoidal Grid: System {residuals.SystemId}");
            // The origin is logged multiplied by 1e11 with an e-11° suffix, which keeps very small
            // stored values readable.
            LogMessage?.Invoke(this,
                $"   Origin: φ={residuals.OriginLatitude * 1e11:F1}e-11°, λ={residuals.OriginLongitude * 1e11:F1}e-11°");
            LogMessage?.Invoke(this,
                $"   Has Horizontal: {residuals.HasHorizontalShifts}, Has Vertical: {residuals.HasVerticalShifts}");
            LogMessage?.Invoke(this, $"   Points: {residuals.Points.Count}");
            LogMessage?.Invoke(this,
                $"   Interpolation: H={residuals.HorizontalInterpolationMethod}, V={residuals.VerticalInterpolationMethod}");
            CheckReadyAndRebuild();
        }

        /// <summary>
        /// The plane-grid counterpart of UpdateEllipsoidalGridResiduals. Storing it clears the
        /// ellipsoidal grid.
        /// </summary>
        public void UpdatePlaneGridResiduals(PlaneGridResiduals residuals)
        {
            if (residuals == null) return;

            _planeGridResiduals = residuals;
            _ellipsoidalGridResiduals = null;
            _receivedTypes.Add(1024);

            LogMessage?.Invoke(this, $"✅ Plane Grid: System {residuals.SystemId}");
            LogMessage?.Invoke(this, $"   Origin: N={residuals.OriginNorthing:F3}м, E={residuals.OriginEasting:F3}м");
            LogMessage?.Invoke(this, $"   Has Horizontal: {residuals.HasHorizontalShifts}, Has Vertical: {residuals.HasVerticalShifts}");
            LogMessage?.Invoke(this, $"   Points: {residuals.Points.Count}");
            LogMessage?.Invoke(this, $"   Interpolation: H={residuals.HorizontalInterpolationMethod}, V={residuals.VerticalInterpolationMethod}");
            CheckReadyAndRebuild();
        }

        /// <summary>
        /// There is one projection slot. Each call replaces it, but each call also adds its own
        /// type number to _receivedTypes.
        /// </summary>
        public void UpdateProjectionParameters(ProjectionParameters parameters)
        {
            if (parameters == null) return;

            _projectionParams = parameters;

            // The message type is inferred from the values rather than passed in. Two non-zero
            // standard parallels give 1026, else a non-zero azimuth gives 1027, else 1025. For
            // example, φ1=52, φ2=0 and azimuth 0 records 1025.
            int messageType = 1025;
            if (parameters.StandardParallel1 != 0 && parameters.StandardParallel2 != 0)
                messageType = 1026;
            else if (parameters.AzimuthInitialLine != 0)
                messageType = 1027;

            _receivedTypes.Add(messageType);

            LogMessage?.Invoke(this, $"✅ Projection Type {parameters.ProjectionType}: System {parameters.SystemId}");
            LogMessage?.Invoke(this,
                $"   Origin: φ={parameters.OriginLatitude:F9}°, λ={parameters.OriginLongitude:F9}°");
            LogMessage?.Invoke(this, $"   False E={parameters.FalseEasting:F3}м, N={parameters.FalseNorthing:F3}м");

            if (parameters.StandardParallel1 != 0)
                LogMessage?.Invoke(this,
                    $"   Standard Parallels: φ1={parameters.StandardParallel1:F9}°, φ2={parameters.StandardParallel2:F9}°");

            if (parameters.AzimuthInitialLine != 0)
                LogMessage?.Invoke(this, $"   Azimuth: {parameters.AzimuthInitialLine:F9}°");
            CheckReadyAndRebuild();
        }

        // ✅ Метод с логированием получения пакетов
        private void CheckReadyAndRebuild()
        {
            // Without a datum from a Helmert message, nothing is built, even if every grid and
            // projection message is present.
            if (!_hasDatum)
            {
                IsReady = false;
                return;
            }

            var requiredTypes = new List<int>();

            // Mask bits map to types as 0x01→1023, 0x02→1024, 0x04→1025, 0x08→1026 and 0x10→1027.
            // For example, mask 0x05 requires 1023 and 1025.
            if ((_currentMask & 0x01) != 0) requiredTypes.Add(1023);
            if ((_currentMask & 0x02) != 0) requiredTypes.Add(1024);
            if ((_currentMask & 0x04) != 0) requiredTypes.Add(1025);
            if ((_currentMask & 0x08) != 0) requiredTypes.Add(1026);
            if ((_currentMask & 0x10) != 0) requiredTypes.Add(1027);

            // All returns true on an empty list, so a mask of zero counts as complete as soon as
            // the datum is present. RebuildTransformation then still refuses to build without
            // projection parameters.
            bool complete = requiredTypes.All(t => _receivedTypes.Contains(t));

            if (complete)
            {
                RebuildTransformation();
            }
            else
            {
                IsReady = false;
                // Lists only the still-missing types, for example "1025" when the grid has arrived
                // but the projection has not.
                LogMessage?.Invoke(this, $"⏳ Ожидание сообщений: {string.Join(",", requiredTypes.Where(t => !_receivedTypes.Contains(t)))}");
            }
        }

        // ✅ Метод с дополнительным логированием
        private void RebuildTransformation()
        {
            // Any exception in the build is caught below and leaves IsReady false. Partly assigned
            // _localSRS or transformations may remain from this attempt.
            try
            {
                // Reachable when the mask does not demand a projection type or it was cleared by a
                // mask change.
                if (_projectionParams == null)
                {
                    LogMessage?.Invoke(this, "⚠️ Нет параметров проекции");
                    IsReady = false;
                    return;
                }

                // Retries the WGS84 setup once. On a second failure it returns without changing
                // IsReady.
                if (!IsSpatialReferenceValid(_wgs84SRS))
                {
                    LogMessage?.Invoke(this, "⚠️ WGS84 не инициализирован");
                    InitializeWgs84();
                    if (!IsSpatialReferenceValid(_wgs84SRS)) return;
                }


                // a/(a−b) is the inverse flattening, which SetGeogCS and the PROJ +rf parameter
                // expect. For the default WGS84 axes, a−b=21384.685755, giving about
                // 298.257223563.
                double targetF = _targetSemiMajor / (_targetSemiMajor - _targetSemiMinor);
                LogMessage?.Invoke(this, $"Целевой эллипсоид: a={_targetSemiMajor:F3}, 1/f={targetF:F7}");

                // A geographic system on the target ellipsoid. It is the source of _wgs84ToLocal,
                // because datum shifting is done by hand before projection.
                SpatialReference targetGeogSRS = new SpatialReference("");
                targetGeogSRS.SetGeogCS(
                    "Target Geog",
                    "Target_Datum",
                    "Target Spheroid",
                    _targetSemiMajor,
                    targetF,
                    "Greenwich", 0.0, "degree", 0.0174532925199433);

                // The projection is chosen by the same value tests as UpdateProjectionParameters
                // and TransformWgs84ToLocal: Lambert Conformal Conic with two parallels, then
                // Oblique Mercator, else Transverse Mercator.
                _localSRS = new SpatialReference("");

                // ✅ 1. Теперь строим проекцию (_localSRS), зная целевой эллипсоид!
                if (_projectionParams.StandardParallel1 != 0 && _projectionParams.StandardParallel2 != 0)
                {
                    // Every number is formatted with the invariant culture so that PROJ sees a dot
                    // as the decimal separator whatever the thread culture is. The LCC and Oblique
                    // Mercator branches do not check the import result.
                    string proj4 = "+proj=lcc +lat_1=" + _projectionParams.StandardParallel1.ToString(CultureInfo.InvariantCulture) +
                                   " +lat_2=" + _projectionParams.StandardParallel2.ToString(CultureInfo.InvariantCulture) +
                                   " +lat_0=" + _projectionParams.OriginLatitude.ToString(CultureInfo.InvariantCulture) +
                                   " +lon_0=" + _projectionParams.OriginLongitude.ToString(CultureInfo.InvariantCulture) +
                                   " +x_0=" + _projectionParams.FalseEasting.ToString(CultureInfo.InvariantCulture) +
                                   " +y_0=" + _projectionParams.FalseNorthing.ToString(CultureInfo.InvariantCulture) +
                                   " +a=" + _targetSemiMajor.ToString(CultureInfo.InvariantCulture) +
                                   " +rf=" + targetF.ToString(CultureInfo.InvariantCulture) +
                                   " +units=m +no_defs";

                    _localSRS.ImportFromProj4(proj4);
                }
                else if (_projectionParams.AzimuthInitialLine != 0)
                {
                    // Unlike the TM branch, k_0 is passed as received here, with no substitution
                    // for a zero scale factor.
                    string proj4 = "+proj=omerc +lat_0=" + _projectionParams.OriginLatitude.ToString(CultureInfo.InvariantCulture) +
                                   " +lonc=" + _projectionParams.OriginLongitude.ToString(CultureInfo.InvariantCulture) +
                                   " +alpha=" + _projectionParams.AzimuthInitialLine.ToString(CultureInfo.InvariantCulture) +
                                   " +gamma=" + _projectionParams.RectifiedGridAngle.ToString(CultureInfo.InvariantCulture) +
                                   " +k_0=" + _projectionParams.ScaleFactor.ToString(CultureInfo.InvariantCulture) +
                                   " +x_0=" + _projectionParams.FalseEasting.ToString(CultureInfo.InvariantCulture) +
                                   " +y_0=" + _projectionParams.FalseNorthing.ToString(CultureInfo.InvariantCulture) +
                                   " +a=" + _targetSemiMajor.ToString(CultureInfo.InvariantCulture) +
                                   " +rf=" + targetF.ToString(CultureInfo.InvariantCulture) +
                                   " +units=m +no_defs";

                    _localSRS.ImportFromProj4(proj4);
                }
                else
                {
                    // TM
                    string proj4 = "+proj=tmerc +lat_0=" + _projectionParams.OriginLatitude.ToString(CultureInfo.InvariantCulture) +
                                   " +lon_0=" + _projectionParams.OriginLongitude.ToString(CultureInfo.InvariantCulture) +
                                   " +k_0=" + (_projectionParams.ScaleFactor > 0 ?
                                       _projectionParams.ScaleFactor :
                                       1.0).ToString(CultureInfo.InvariantCulture) +
                                   " +x_0=" + _projectionParams.FalseEasting.ToString(CultureInfo.InvariantCulture) +
                                   " +y_0=" + _projectionParams.FalseNorthing.ToString(CultureInfo.InvariantCulture) +
                                   " +a=" + _targetSemiMajor.ToString(CultureInfo.InvariantCulture) +
                                   " +rf=" + targetF.ToString(CultureInfo.InvariantCulture) +
                                   " +units=m +no_defs";

                    LogMessage?.Invoke(this, $"PROJ-строка TM: {proj4}");

                    int ret = _localSRS.ImportFromProj4(proj4);
                    LogMessage?.Invoke(this, $"ImportFromProj4 result: {ret}");

                    // When the PROJ string is rejected, the reference is rebuilt from the target
                    // ellipsoid with SetTM. A second failure is logged, but construction of the
                    // transformations still goes ahead.
                    if (ret != 0)
                    {
                        LogMessage?.Invoke(this, "⚠️ ImportFromProj4 failed, trying SetTM");
                        _localSRS = new SpatialReference("");
                        _localSRS.SetGeogCS(
                            "Target Geog",
                            "Target_Datum",
                            "Target Spheroid",
                            _targetSemiMajor,
                            targetF,
                            "Greenwich", 0.0, "degree", 0.0174532925199433);

                        int ret2 = _localSRS.SetTM(
                            _projectionParams.OriginLatitude,
                            _projectionParams.OriginLongitude,
                            _projectionParams.ScaleFactor > 0 ? _projectionParams.ScaleFactor : 1.0,
                            _projectionParams.FalseEasting,
                            _projectionParams.FalseNorthing);

                        LogMessage?.Invoke(this, $"SetTM result: {ret2}");
                        if (ret2 != 0)
                            LogMessage?.Invoke(this, "❌ SetTM also failed");
                    }

                    // Only for logging. At most 200 characters of the WKT are printed.
                    int val = _localSRS.ExportToPrettyWkt(out string wktDebug, 0);
                    LogMessage?.Invoke(this, $"SRS valid: {val == 0}, WKT: {wktDebug?.Substring(0, Math.Min(wktDebug.Length, 200))}...");
                }

                // ✅ 2. Только теперь создаем трансформер
                _wgs84ToLocal = new OSGeo.OSR.CoordinateTransformation(targetGeogSRS, _localSRS,null);
                _localToWgs84 = new OSGeo.OSR.CoordinateTransformation(_localSRS, targetGeogSRS,null);

                // Reached only when neither transformation constructor has thrown.
                IsReady = true;

                LogMessage?.Invoke(this, "✅ Система координат готова");

                TransformationUpdated?.Invoke(
                    this,
                    $"✅ Система координат готова (φ0={_projectionParams.OriginLatitude:F6}°, λ0={_projectionParams.OriginLongitude:F6}°)");
            }
            catch (Exception ex)
            {
                LogMessage?.Invoke(this, "❌ Ошибка построения: " + ex.Message);
                IsReady = false;
            }
        }

        /// <summary>
        /// Builds _localSRS through separate helpers. Here a non-zero RectifiedGridAngle alone also
        /// selects Oblique Mercator, whereas RebuildTransformation looks only at the azimuth. On an
        /// exception _localSRS becomes null.
        /// </summary>
        private void BuildLocalSRS()
        {
            try
            {
                _localSRS = new SpatialReference("");

                double a_local = _targetSemiMajor;
                double targetF = _targetSemiMajor / (_targetSemiMajor - _targetSemiMinor);

                int setGeogRet = _localSRS.SetGeogCS(
                    "Local Datum",
                    "Local_Datum",
                    "Local Spheroid",
                    a_local,
                    targetF,
                    "Greenwich", 0.0, "degree", 0.0174532925199433);

                if (setGeogRet != 0)
                    LogMessage?.Invoke(this, $"⚠️ Ошибка SetGeogCS (код {setGeogRet})");

                // Each helper falls back to BuildTransverseMercator on failure, so TM is the last
                // resort for every projection type.
                if (_projectionParams.StandardParallel1 != 0 && _projectionParams.StandardParallel2 != 0)
                    BuildLCC2SP();
                else if (_projectionParams.AzimuthInitialLine != 0 || _projectionParams.RectifiedGridAngle != 0)
                    BuildObliqueMercator();
                else
                    BuildTransverseMercator();
            }
            catch (Exception ex)
            {
                LogMessage?.Invoke(this, "❌ Ошибка создания СК: " + ex.Message);
                _localSRS = null;
            }
        }

        /// <summary>
        /// Imports into the _localSRS created by BuildLocalSRS. On a non-zero code or an exception
        /// it hands over to BuildTransverseMercator, which replaces the reference.
        /// </summary>
        private void BuildLCC2SP()
        {
            try
            {
                double a_local = _targetSemiMajor;
                double targetF = _targetSemiMajor / (_targetSemiMajor - _targetSemiMinor);

                string proj4 = "+proj=lcc +lat_1=" + Fmt(_projectionParams.StandardParallel1) +
                               " +lat_2=" + Fmt(_projectionParams.StandardParallel2) +
                               " +lat_0=" + Fmt(_projectionParams.OriginLatitude) +
                               " +lon_0=" + Fmt(_projectionParams.OriginLongitude) +
                               " +x_0=" + Fmt(_projectionParams.FalseEasting) +
                               " +y_0=" + Fmt(_projectionParams.FalseNorthing) +
                               " +a=" + Fmt(a_local) + " +rf=" + Fmt(targetF) + " +units=m +no_defs";

                // The Fmt helper applies the invariant culture, so the string is the same under
                // any locale.
                int ret = _localSRS.ImportFromProj4(proj4);
                if (ret == 0) LogMessage?.Invoke(this, "✅ LCC2SP построена");
                else { LogMessage?.Invoke(this, $"⚠️ Ошибка LCC2SP PROJ4 (код {ret}), пробуем TM"); BuildTransverseMercator(); }
            }
            catch (Exception ex) { LogMessage?.Invoke(this, "❌ LCC2SP: " + ex.Message); BuildTransverseMercator(); }
        }

        /// <summary>
        /// Same structure as BuildLCC2SP. The scale factor is written as received, even if it is
        /// zero.
        /// </summary>
        private void BuildObliqueMercator()
        {
            try
            {
                double a_local = _targetSemiMajor;
                double targetF = _targetSemiMajor / (_targetSemiMajor - _targetSemiMinor);

                string proj4 = "+proj=omerc +lat_0=" + Fmt(_projectionParams.OriginLatitude) +
                               " +lonc=" + Fmt(_projectionParams.OriginLongitude) +
                               " +alpha=" + Fmt(_projectionParams.AzimuthInitialLine) +
                               " +gamma=" + Fmt(_projectionParams.RectifiedGridAngle) +
                               " +k_0=" + Fmt(_projectionParams.ScaleFactor) +
                               " +x_0=" + Fmt(_projectionParams.FalseEasting) +
                               " +y_0=" + Fmt(_projectionParams.FalseNorthing) +
                               " +a=" + Fmt(a_local) + " +rf=" + Fmt(targetF) + " +units=m +no_defs";

                int ret = _localSRS.ImportFromProj4(proj4);
                if (ret == 0) LogMessage?.Invoke(this, "✅ Oblique Mercator построена");
                else { LogMessage?.Invoke(this, $"⚠️ Ошибка Oblique Mercator PROJ4 (код {ret}), пробуем TM"); BuildTransverseMercator(); }
            }
            catch (Exception ex) { LogMessage?.Invoke(this, "❌ OM: " + ex.Message); BuildTransverseMercator(); }
        }

        /// <summary>
        /// Always starts a fresh reference with its own geographic system, so it can be called
        /// after a failed import without leftovers. An exception sets _localSRS to null.
        /// </summary>
        private void BuildTransverseMercator()
        {
            try
            {
                double a_local = _targetSemiMajor;
                double targetF = _targetSemiMajor / (_targetSemiMajor - _targetSemiMinor);
                _localSRS = new SpatialReference("");
                _localSRS.SetGeogCS("Local Datum", "Local_Datum", "Local Spheroid", a_local, targetF, "Greenwich", 0.0, "degree", 0.0174532925199433);

                int ret = _localSRS.SetTM(_projectionParams.OriginLatitude, _projectionParams.OriginLongitude,
                    _projectionParams.ScaleFactor > 0 ? _projectionParams.ScaleFactor : 1.0,
                    _projectionParams.FalseEasting, _projectionParams.FalseNorthing);
                if (ret == 0) LogMessage?.Invoke(this, "✅ Transverse Mercator построена");
                else LogMessage?.Invoke(this, $"⚠️ Ошибка TM (код {ret})");
            }
            catch (Exception ex) { LogMessage?.Invoke(this, "❌ TM: " + ex.Message); _localSRS = null; }
        }

        #endregion

        #region Transformations

        /// <summary>
        /// Input order is longitude, then latitude, in degrees. Output is [easting, northing,
        /// height] when a projection exists, otherwise [lon, lat, h] after the datum and grid
        /// steps. When not ready, or on any exception, the unchanged input is returned, so callers
        /// must check IsReady to tell the cases apart.
        /// </summary>
        public double[] TransformWgs84ToLocal(double longitude, double latitude, double height = 0)
        {
            if (!IsReady)
            {
                LogMessage?.Invoke(this, "⚠️ Трансформация недоступна: система не готова");
                return new[] { longitude, latitude, height };
            }

            LogMessage?.Invoke(this, "=== НАЧАЛО ТРАНСФОРМАЦИИ ===");
            LogMessage?.Invoke(this, $"Вход: lon={longitude:F8}°, lat={latitude:F8}°, h={height:F3}м");

            try
            {
                double lon = longitude;
                double lat = latitude;
                double h = height;

                // The datum step runs for either model and goes geodetic → geocentric on the
                // source ellipsoid → shift → geodetic on the target ellipsoid.
                if (HasHelmert)
                {
                    LogMessage?.Invoke(this, "--- Шаг 1: Helmert ---");
                    LogMessage?.Invoke(this, $"Исходный эллипсоид: a={_sourceSemiMajor:F3}, b={_sourceSemiMinor:F3}");
                    LogMessage?.Invoke(this, $"Целевой эллипсоид:  a={_targetSemiMajor:F3}, b={_targetSemiMinor:F3}");

                    // For lon=0, lat=0, h=0 on the default WGS84 source axes, this gives
                    // X=6378137, Y=0, Z=0.
                    double[] geo = GeodeticToGeocentric(lon, lat, h, _sourceSemiMajor, _sourceSemiMinor);
                    LogMessage?.Invoke(this, $"Геоцентрические (WGS84): X={geo[0]:F3}, Y={geo[1]:F3}, Z={geo[2]:F3}");

                    double[] transformedGeo;
                    if (_molodenskiBadekasParams != null)
                    {
                        transformedGeo = ApplyMolodenskiBadekas(geo);
                        LogMessage?.Invoke(this, $"После Molodenski-Badekas: X={transformedGeo[0]:F3}, Y={transformedGeo[1]:F3}, Z={transformedGeo[2]:F3}");
                    }
                    else
                    {
                        // ✅ Детальное логирование Helmert
                        var p = _helmertParams;
                        LogMessage?.Invoke(this, "Параметры Helmert:");
                        LogMessage?.Invoke(this, $"  dX={p.DeltaX:F4}м, dY={p.DeltaY:F4}м, dZ={p.DeltaZ:F4}м");
                        LogMessage?.Invoke(this, $"  rX={p.RotationX:F6}″, rY={p.RotationY:F6}″, rZ={p.RotationZ:F6}″");
                        LogMessage?.Invoke(this, $"  Scale={p.ScaleCorrection:F6} ppm");

                        transformedGeo = ApplyHelmert(geo);
                        LogMessage?.Invoke(this, $"После Helmert: X={transformedGeo[0]:F3}, Y={transformedGeo[1]:F3}, Z={transformedGeo[2]:F3}");
                    }

                    // Converting back on the target ellipsoid gives coordinates in the local
                    // datum, which later steps and the projection expect.
                    var geoBack = GeocentricToGeodetic(
                        transformedGeo[0],
                        transformedGeo[1],
                        transformedGeo[2],
                        _targetSemiMajor,
                        _targetSemiMinor);

                    lon = geoBack[0];
                    lat = geoBack[1];
                    h = geoBack[2];

                    LogMessage?.Invoke(this, $"Географические (целевой эллипсоид): lon={lon:F8}°, lat={lat:F8}°, h={h:F3}м");
                }
                else
                {
                    LogMessage?.Invoke(this, "Helmert не применялся (нет параметров)");
                }

                // Шаг 2: Грид
                double[] planeCorr = null;
                if (HasGridResiduals)
                {
                    LogMessage?.Invoke(this, "--- Шаг 2: Грид ---");
                    // The correction is computed at the point after the datum shift, not at the
                    // input point.
                    var gridCorr = InterpolateGridCorrection(lon, lat, h);
                    LogMessage?.Invoke(this, $"Поправки грида: dLon={gridCorr[0]:F6}°, dLat={gridCorr[1]:F6}°, dH={gridCorr[2]:F4}м");

                    // The ellipsoidal corrections are in degrees, because the ellipsoidal residuals are
                    // converted from arcseconds inside InterpolateEllipsoidalGrid. Plane corrections
                    // are in metres and are added to the projected coordinates.
                    if (_ellipsoidalGridResiduals == null)
                        planeCorr = gridCorr;
                    else
                    {
                        // Ellipsoidal corrections are applied in degrees here, before projection.
                        // Plane corrections are kept in planeCorr and applied after projection.
                        // Height gets the third component in both cases.
                        lon += gridCorr[0];
                        lat += gridCorr[1];
                    }
                    h += gridCorr[2];
                    LogMessage?.Invoke(this, $"После грида: lon={lon:F8}°, lat={lat:F8}°, h={h:F3}м");
                }
                else
                {
                    LogMessage?.Invoke(this, "Грид не применялся");
                }

                // Шаг 3: Проекция — ручная реализация
                if (_wgs84ToLocal != null)
                {
                    LogMessage?.Invoke(this, "--- Шаг 3: Проекция (ручная ТМ) ---");
                    LogMessage?.Invoke(this, "Параметры проекции:");
                    LogMessage?.Invoke(this, $"  Тип: {_projectionParams?.ProjectionType ?? -1}");
                    LogMessage?.Invoke(this, $"  Центр: lat0={_projectionParams?.OriginLatitude:F9}°, lon0={_projectionParams?.OriginLongitude:F9}°");
                    LogMessage?.Invoke(this, $"  Масштаб: {_projectionParams?.ScaleFactor:F9}");
                    LogMessage?.Invoke(this, $"  FE={_projectionParams?.FalseEasting:F3}м, FN={_projectionParams?.FalseNorthing:F3}м");

                    double[] projected;
                    // LCC and Oblique Mercator go through GDAL, while Transverse Mercator uses the
                    // series in TransverseMercatorProject. The GDAL result lands in the array
                    // passed as the first argument.
                    if ((_projectionParams.StandardParallel1 != 0 && _projectionParams.StandardParallel2 != 0) ||
                        _projectionParams.AzimuthInitialLine != 0)
                    {
                        // The target geographic system (SetGeogCS) takes latitude first.
                        projected = new double[3];
                        _wgs84ToLocal.TransformPoint(projected, lat, lon, h);
                    }
                    else
                        projected = TransverseMercatorProject(lon, lat, h);

                    // Only non-null for a plane grid. Its easting and northing residuals in metres
                    // are added to the projected coordinates.
                    if (planeCorr != null)
                    {
                        projected[0] += planeCorr[0];
                        projected[1] += planeCorr[1];
                    }

                    LogMessage?.Invoke(this, $"Результат проекции: X (Easting)={projected[0]:F3}м, Y (Northing)={projected[1]:F3}м, Z={projected[2]:F3}м");
                    LogMessage?.Invoke(this, "=== КОНЕЦ ТРАНСФОРМАЦИИ ===");
                    return projected;
                }
                else
                {
                    // Reached before any successful rebuild has created _wgs84ToLocal. The result
                    // is then geographic rather than projected.
                    LogMessage?.Invoke(this, "⚠️ Проекция не применялась (нет трансформации)");
                    LogMessage?.Invoke(this, "=== КОНЕЦ ТРАНСФОРМАЦИИ ===");
                    return new[] { lon, lat, h };
                }
            }
            catch (Exception ex)
            {
                LogMessage?.Invoke(this, "❌ Ошибка трансформации: " + ex.Message);
                LogMessage?.Invoke(this, "=== КОНЕЦ ТРАНСФОРМАЦИИ (с ошибкой) ===");
                // On failure the original input is returned, not the partly transformed values.
                return new[] { longitude, latitude, height };
            }
        }

        /// <summary>
        /// Takes easting, northing and height. The result is [lon, lat, h] in degrees on the source
        /// ellipsoid when a datum is present, otherwise whatever the GDAL inverse projection wrote.
        /// When not ready, or on an exception, the input is returned unchanged.
        /// </summary>
        public double[] TransformLocalToWgs84(double x, double y, double z = 0)
        {
            if (!IsReady || _localToWgs84 == null)
            {
                LogMessage?.Invoke(this, "⚠️ Обратная трансформация недоступна");
                return new[] { x, y, z };
            }

            try
            {
                // TransformPoint(easting, northing, h) — порядок осей проекции E, N
                double[] wgs = new double[3];
                // Every projection type goes through GDAL in this direction, including the TM case
                // that the forward path computes by hand.
                _localToWgs84.TransformPoint(wgs, x, y, z);
                double lon = wgs[0];
                double lat = wgs[1];
                double h = wgs[2];

                // The correction is evaluated at the point just recovered and then subtracted.
                // This mirrors the forward addition, because the grid result is the same averaged
                // value wherever it is sampled.
                if (HasGridResiduals)
                {
                    var gridCorr = InterpolateGridCorrection(lon, lat, h);
                    lon -= gridCorr[0];
                    lat -= gridCorr[1];
                    h -= gridCorr[2];
                }

                if (HasHelmert)
                {
                    // The geocentric conversion uses the target ellipsoid here and the source
                    // ellipsoid afterwards. This is the mirror image of the forward path.
                    var geo = GeodeticToGeocentric(lon, lat, h, _targetSemiMajor, _targetSemiMinor);
                    double[] transformedGeo;
                    if (_molodenskiBadekasParams != null)
                        transformedGeo = ApplyInverseMolodenskiBadekas(geo);
                    else
                        transformedGeo = ApplyInverseHelmert(geo);

                    var geodetic = GeocentricToGeodetic(transformedGeo[0], transformedGeo[1], transformedGeo[2],
                        _sourceSemiMajor, _sourceSemiMinor);
                    return geodetic;
                }

                // Without a datum model, the GDAL output is returned with only the grid correction
                // removed from lon, lat and h.
                return wgs;
            }
            catch (Exception ex)
            {
                LogMessage?.Invoke(this, "❌ Ошибка обратной трансформации: " + ex.Message);
                return new[] { x, y, z };
            }
        }

        /// <summary>
        /// A seven-parameter similarity transform using a small-angle rotation matrix. Translations
        /// are in metres, rotations in arcseconds and scale in parts per million.
        /// </summary>
        private double[] ApplyHelmert(double[] geo)
        {
            // For example, 2.5 ppm gives scale 1.0000025.
            double scale = 1.0 + _helmertParams.ScaleCorrection * 1e-6;
            // Arcseconds to radians: 1″ × π/648000 ≈ 4.8481e-6 rad.
            double rx = _helmertParams.RotationX * Math.PI / (180.0 * 3600.0);
            double ry = _helmertParams.RotationY * Math.PI / (180.0 * 3600.0);
            double rz = _helmertParams.RotationZ * Math.PI / (180.0 * 3600.0);

            double X = geo[0], Y = geo[1], Z = geo[2];

            // The translation is added after scaling and rotating. The sign pattern of the
            // rotation terms must match ApplyInverseHelmert.
            return new[]
            {
                _helmertParams.DeltaX + scale * (X + rz * Y - ry * Z),
                _helmertParams.DeltaY + scale * (-rz * X + Y + rx * Z),
                _helmertParams.DeltaZ + scale * (ry * X - rx * Y + Z)
            };
        }

        /// <summary>
        /// First-order inverse of ApplyHelmert. It removes the translation, applies the
        /// opposite-signed small-angle rotation and divides by the scale. A round trip is exact
        /// only to first order in the rotation angles.
        /// </summary>
        private double[] ApplyInverseHelmert(double[] geo)
        {
            // For 2.5 ppm, this is 1/1.0000025 ≈ 0.9999975.
            double scale = 1.0 / (1.0 + _helmertParams.ScaleCorrection * 1e-6);
            double rx = _helmertParams.RotationX * Math.PI / (180.0 * 3600.0);
            double ry = _helmertParams.RotationY * Math.PI / (180.0 * 3600.0);
            double rz = _helmertParams.RotationZ * Math.PI / (180.0 * 3600.0);

            double X = geo[0], Y = geo[1], Z = geo[2];

            // The translation is subtracted before rotating, the reverse of the forward order.
            X -= _helmertParams.DeltaX;
            Y -= _helmertParams.DeltaY;
            Z -= _helmertParams.DeltaZ;

            return new[]
            {
                scale * (X - rz * Y + ry * Z),
                scale * (rz * X + Y - rx * Z),
                scale * (-ry * X + rx * Y + Z)
            };
        }

        /// <summary>
        /// Like ApplyHelmert, but the rotation and scale act about the rotation point instead of
        /// the geocentre. This keeps the point's coordinates away from the large values near the
        /// centre of the Earth.
        /// </summary>
        private double[] ApplyMolodenskiBadekas(double[] geo)
        {
            var mb = _molodenskiBadekasParams;

            double scale = 1.0 + mb.ScaleCorrection * 1e-6;
            double rx = mb.RotationX * Math.PI / (180.0 * 3600.0);
            double ry = mb.RotationY * Math.PI / (180.0 * 3600.0);
            double rz = mb.RotationZ * Math.PI / (180.0 * 3600.0);

            // Coordinates are made relative to the rotation point before the rotation and scale
            // are applied.
            double X0 = geo[0] - mb.RotationPointX;
            double Y0 = geo[1] - mb.RotationPointY;
            double Z0 = geo[2] - mb.RotationPointZ;

            double X1 = scale * (X0 + rz * Y0 - ry * Z0);
            double Y1 = scale * (-rz * X0 + Y0 + rx * Z0);
            double Z1 = scale * (ry * X0 - rx * Y0 + Z0);

            // The rotation point is added back together with the translation. A point exactly at
            // the rotation point moves by the translation alone.
            return new[]
            {
                mb.RotationPointX + mb.DeltaX + X1,
                mb.RotationPointY + mb.DeltaY + Y1,
                mb.RotationPointZ + mb.DeltaZ + Z1
            };
        }

        /// <summary>
        /// Mirrors ApplyMolodenskiBadekas. It removes both the rotation point and the translation,
        /// applies the opposite-signed rotation and inverse scale, and then adds back only the
        /// rotation point.
        /// </summary>
        private double[] ApplyInverseMolodenskiBadekas(double[] geo)
        {
            var mb = _molodenskiBadekasParams;

            double scale = 1.0 / (1.0 + mb.ScaleCorrection * 1e-6);
            double rx = mb.RotationX * Math.PI / (180.0 * 3600.0);
            double ry = mb.RotationY * Math.PI / (180.0 * 3600.0);
            double rz = mb.RotationZ * Math.PI / (180.0 * 3600.0);

            double X0 = geo[0] - mb.RotationPointX - mb.DeltaX;
            double Y0 = geo[1] - mb.RotationPointY - mb.DeltaY;
            double Z0 = geo[2] - mb.RotationPointZ - mb.DeltaZ;

            double X1 = scale * (X0 - rz * Y0 + ry * Z0);
            double Y1 = scale * (rz * X0 + Y0 - rx * Z0);
            double Z1 = scale * (-ry * X0 + rx * Y0 + Z0);

            return new[]
            {
                mb.RotationPointX + X1,
                mb.RotationPointY + Y1,
                mb.RotationPointZ + Z1
            };
        }

        /// <summary>
        /// Returns [lon, lat, h] corrections, in degrees for the ellipsoidal grid and in metres for
        /// the plane grid. With no grid it returns zeros.
        /// </summary>
        private double[] InterpolateGridCorrection(double lon, double lat, double h)
        {
            if (_ellipsoidalGridResiduals != null)
            {
                return InterpolateEllipsoidalGrid(lon, lat);
            }
            else if (_planeGridResiduals != null)
            {
                double[] local = new double[3];
                // The plane grid needs projected coordinates, so the point is projected first,
                // passing lon and then lat. If _wgs84ToLocal is null, local stays at zeros.
                _wgs84ToLocal?.TransformPoint(local, lon, lat, h);
                double easting = local[0], northing = local[1];
                return InterpolatePlaneGrid(easting, northing, h);
            }

            // A new double[3] is all zeros, so a missing grid has no effect on the result.
            return new double[3];
        }

        /// <summary>
        /// Returns the unweighted mean of all residuals, whatever the query position, with
        /// longitude and latitude converted from arcseconds to degrees.
        /// </summary>
        private double[] InterpolateEllipsoidalGrid(double lon, double lat)
        {
            // With fewer than four points the correction is zero. This also keeps sumW from being
            // zero.
            if (_ellipsoidalGridResiduals.Points.Count < 4)
                return new double[3];

            var points = _ellipsoidalGridResiduals.Points;
            double sumW = 0, sumLon = 0, sumLat = 0, sumH = 0;

            foreach (var p in points)
            {
                // Every point has weight 1, so the query position has no effect.
                double w = 1.0;
                sumLon += p.LongitudeResidual * w;
                sumLat += p.LatitudeResidual * w;
                sumH += p.HeightResidual * w;
                sumW += w;
            }

            // For example, latitude residuals of 0.36, 0.72, 0.36 and 0.36″ give a mean of 0.45″,
            // which becomes 0.000125°.
            return new[]
            {
                sumLon / sumW / 3600.0,
                sumLat / sumW / 3600.0,
                sumH / sumW
            };
        }

        /// <summary>
        /// The plane-grid counterpart of InterpolateEllipsoidalGrid. It returns the unweighted mean
        /// of easting, northing and height residuals in metres, or zeros when there are fewer than
        /// four points.
        /// </summary>
        private double[] InterpolatePlaneGrid(double easting, double northing, double h)
        {
            if (_planeGridResiduals.Points.Count < 4)
                return new double[3];

            var points = _planeGridResiduals.Points;
            double sumW = 0, sumE = 0, sumN = 0, sumH = 0;

            foreach (var p in points)
            {
                double w = 1.0;
                sumE += p.EastingResidual * w;
                sumN += p.NorthingResidual * w;
                sumH += p.HeightResidual * w;
                sumW += w;
            }

            return new[]
            {
                sumE / sumW,
                sumN / sumW,
                sumH / sumW
            };
        }

        // Геодезические -> Геоцентрические
        private double[] GeodeticToGeocentric(double lon, double lat, double h, double a, double b)
        {
            // The flattening and squared eccentricity are derived from the two axes. For the WGS84
            // axes, e2 ≈ 0.00669438.
            double f = (a - b) / a;
            double e2 = 2 * f - f * f;

            double latRad = lat * Math.PI / 180.0;
            double lonRad = lon * Math.PI / 180.0;

            double sinLat = Math.Sin(latRad);
            double cosLat = Math.Cos(latRad);

            // N is the prime-vertical radius of curvature. At the equator it equals a, and toward
            // the poles it grows.
            double N = a / Math.Sqrt(1.0 - e2 * sinLat * sinLat);

            return new[]
            {
                (N + h) * cosLat * Math.Cos(lonRad),
                (N + h) * cosLat * Math.Sin(lonRad),
                (N * (1.0 - e2) + h) * sinLat
            };
        }

        // Геоцентрические -> Геодезические
        private double[] GeocentricToGeodetic(double X, double Y, double Z, double a, double b)
        {
            // Inverse of GeodeticToGeocentric on the given ellipsoid. Longitude comes straight
            // from atan2, and latitude is refined iteratively.
            double f = (a - b) / a;
            double e2 = 2 * f - f * f;

            double lon = Math.Atan2(Y, X) * 180.0 / Math.PI;

            double p = Math.Sqrt(X * X + Y * Y);
            // The starting latitude is the value the point would have at zero height.
            double latRad = Math.Atan2(Z, p * (1.0 - e2));

            // Always performs ten fixed passes, recomputing N and h from the current latitude each
            // time. There is no convergence test.
            for (int i = 0; i < 10; i++)
            {
                double sinLat = Math.Sin(latRad);
                double N = a / Math.Sqrt(1.0 - e2 * sinLat * sinLat);
                double h = p / Math.Cos(latRad) - N;
                latRad = Math.Atan2(Z, p * (1.0 - e2 * N / (N + h)));
            }

            // Height is recomputed from the final latitude. For X=6378137, Y=0, Z=0 on the WGS84
            // axes, the result is lon=0, lat=0, h=0.
            double sinLatF = Math.Sin(latRad);
            double NF = a / Math.Sqrt(1.0 - e2 * sinLatF * sinLatF);
            double hF = p / Math.Cos(latRad) - NF;

            return new[]
            {
                lon,
                latRad * 180.0 / Math.PI,
                hF
            };
        }

        /// <summary>
        /// Invariant culture keeps a dot as the decimal separator. Under a Russian culture, 55.5
        /// would otherwise be written "55,5" and break the PROJ string.
        /// </summary>
        private string Fmt(double val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A snapshot of the current flags and ellipsoid axes, meant for display. It changes no
        /// state.
        /// </summary>
        public string GetStatusReport()
        {
            var sb = new StringBuilder();
            sb.AppendLine("=== RtcmCoordTransformer ===");
            sb.AppendLine($"Ready: {IsReady}");
            sb.AppendLine($"Helmert/MB: {HasHelmert}");
            sb.AppendLine($"Grid Residuals: {HasGridResiduals}");
            sb.AppendLine($"Projection: {HasProjection}");
            sb.AppendLine($"Source Ellipsoid: a={_sourceSemiMajor:F3}, b={_sourceSemiMinor:F3}");
            sb.AppendLine($"Target Ellipsoid: a={_targetSemiMajor:F3}, b={_targetSemiMinor:F3}");
            sb.AppendLine($"Transformations received: {_allTransformationParams.Count}");
            sb.AppendLine($"Grids received: {_allGridResiduals.Count}");
            sb.AppendLine($"Projections received: {_allProjectionParams.Count}");
            return sb.ToString();
        }

        /// <summary>
        /// Ручной расчёт Transverse Mercator (Гаусса-Крюгера) проекции.
        /// Формулы: Snyder "Map Projections: A Working Manual"
        /// </summary>
        private double[] TransverseMercatorProject(double lon, double lat, double h)
        {
            // Must be called only with _projectionParams set. RebuildTransformation guarantees
            // this before _wgs84ToLocal exists, and _wgs84ToLocal gates the call.
            double a = _targetSemiMajor;
            // f here holds the inverse flattening a/(a−b), about 298.257 for WGS84. recF is the
            // flattening, about 0.0033528, and e2 comes from it.
            double f = _targetSemiMajor / (_targetSemiMajor - _targetSemiMinor);
            double recF = 1.0 / f;
            double e2 = 2.0 * recF - recF * recF;  // эксцентриситет²
            double e4 = e2 * e2;
            double e6 = e4 * e2;
            double e8 = e4 * e4;

            // ✅ Параметры проекции из переменных (НЕ из целевого SRS!)
            double lat0 = _projectionParams.OriginLatitude * Math.PI / 180.0;
            // Origin and scale are read directly from the received parameters. As elsewhere, a
            // non-positive scale factor becomes 1.0.
            double lon0 = _projectionParams.OriginLongitude * Math.PI / 180.0;
            double k0 = _projectionParams.ScaleFactor > 0 ? _projectionParams.ScaleFactor : 1.0;
            double FE = _projectionParams.FalseEasting;
            double FN = _projectionParams.FalseNorthing;

            // Широта и долгота точки в радианах
            double phi = lat * Math.PI / 180.0;
            double lam = lon * Math.PI / 180.0;

            double sinPhi = Math.Sin(phi);
            double cosPhi = Math.Cos(phi);
            double tanPhi = Math.Tan(phi);

            double cos2 = cosPhi * cosPhi;
            double cos4 = cos2 * cos2;
            double cos6 = cos4 * cos2;

            // Радиус кривизны в первом вертикале (N)
            double N = a / Math.Sqrt(1.0 - e2 * sinPhi * sinPhi);

            // Оригинальные параметры
            double T = tanPhi * tanPhi;
            // T is tan²φ, and C is the second eccentricity squared times cos²φ. Both appear in the
            // higher-order series terms.
            double C = e2 / (1.0 - e2) * cos2;

            // Разница долгот
            double dLon = (lam - lon0) * cosPhi;
            // dLon is the longitude offset from the central meridian times cos φ. The series below
            // uses its powers up to the sixth.
            double dLon2 = dLon * dLon;
            double dLon3 = dLon2 * dLon;
            double dLon4 = dLon3 * dLon;
            double dLon5 = dLon4 * dLon;
            double dLon6 = dLon5 * dLon;

            // Дуга меридиана (MP)
            double MP = a * ((1.0 - e2 / 4.0 - 3.0 * e4 / 64.0 - 5.0 * e6 / 256.0 - 175.0 * e8 / 16384.0) * phi
                - (3.0 * e2 / 8.0 + 3.0 * e4 / 32.0 + 45.0 * e6 / 1024.0 + 315.0 * e8 / 16384.0) * Math.Sin(2.0 * phi)
                + (15.0 * e4 / 256.0 + 45.0 * e6 / 1024.0 + 525.0 * e8 / 16384.0) * Math.Sin(4.0 * phi)
                - (35.0 * e6 / 3072.0 + 175.0 * e8 / 16384.0) * Math.Sin(6.0 * phi)
                + (315.0 * e8 / 131072.0) * Math.Sin(8.0 * phi));

            // Дуга меридиана от оригинала (M0)
            double M0 = a * ((1.0 - e2 / 4.0 - 3.0 * e4 / 64.0 - 5.0 * e6 / 256.0 - 175.0 * e8 / 16384.0) * lat0
                - (3.0 * e2 / 8.0 + 3.0 * e4 / 32.0 + 45.0 * e6 / 1024.0 + 315.0 * e8 / 16384.0) * Math.Sin(2.0 * lat0)
                + (15.0 * e4 / 256.0 + 45.0 * e6 / 1024.0 + 525.0 * e8 / 16384.0) * Math.Sin(4.0 * lat0)
                - (35.0 * e6 / 3072.0 + 175.0 * e8 / 16384.0) * Math.Sin(6.0 * lat0)
                + (315.0 * e8 / 131072.0) * Math.Sin(8.0 * lat0));

            // Проекционные координаты
            double Easting = FE + k0 * N * (
                dLon
                + (1.0 - T + C) * dLon3 / 6.0
                + (5.0 - 18.0 * T + T * T + 72.0 * C - 58.0 * e2) * dLon5 / 120.0
            );

            // The northing is the meridian arc from the origin latitude (MP − M0) plus the series
            // terms. For a point on the central meridian at the origin latitude, dLon=0 and MP=M0,
            // so the result is exactly FE, FN.
            double Northing = FN + k0 * (
                MP - M0
                + N * tanPhi * (
                    dLon2 / 2.0
                    + (5.0 - T + 9.0 * C + 4.0 * C * C) * dLon4 / 24.0
                    + (61.0 - 58.0 * T + T * T + 600.0 * C - 330.0 * e2) * dLon6 / 720.0
                )
            );

            // Height is passed through unchanged, because the projection affects only easting and
            // northing.
            return new[] { Easting, Northing, h };
        }
        #endregion
    }
}
