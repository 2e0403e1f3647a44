/*
 * Carries one total-station record: station position and heights, prism settings, a distance with
 * horizontal and vertical angles in radians, the battery level, and protocol, command and time
 * metadata. NaN marks an unknown numeric value; the Has… properties test for it, and ToString and
 * ToUIString choose their text from those tests. MarkAsValid and MarkAsInvalid set IsValid and
 * ErrorMessage together, while ClearMeasurement and ClearStation return groups of fields to NaN.
 * As in GNSS_ver_data, the static constructor makes the invariant culture the default for threads
 * that have not set their own culture.
 */
using System;
using System.Globalization;

namespace TelteVio
{
    public class TSData
    {
        // ============ СТАТИЧЕСКИЙ КОНСТРУКТОР ДЛЯ УСТАНОВКИ ЛОКАЛИ ============
        static TSData()
        {
            // Фиксируем локаль инвариантную для всего домена TSData
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }
        // ============ КОНЕЦ СТАТИЧЕСКОГО КОНСТРУКТОРА ============

        // Параметры станции
        public double StationX { get; set; }
        public double StationY { get; set; }
        public double StationZ { get; set; }
        public double InstrumentHeight { get; set; }
        public double TargetHeight { get; set; }

        // Параметры призмы
        public int? PrismType { get; set; }
        public double PrismConstant { get; set; }

        public int? MeasurementMode { get; set; }
        /// <summary>
        /// Both constructor paths set PrismType and MeasurementMode to 0, so these checks are true
        /// unless a caller later assigns null.
        /// </summary>
        public bool HasMeasurementMode => MeasurementMode.HasValue;
        public bool HasPrismType => PrismType.HasValue;

        // Измерительные данные
        public string EDM { get; set; }
        public double Distance { get; set; }
        public double VerticalAngle { get; set; }
        public double HorizontalAngle { get; set; }
        public double BatteryLevel { get; set; }

        // Метаданные
        public string Protocol { get; set; }
        public string Command { get; set; }
        public DateTime Timestamp { get; set; }

        // Статусы
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// With true, numeric fields start as NaN and the Has… checks report them missing. With
        /// false they start at 0, which those checks accept, so a fresh TSData() has
        /// HasValidMeasurement true with a distance of 0. IsValid is false either way, and
        /// ErrorMessage stays null.
        /// </summary>
        public TSData(bool initializeWithNaN = false)
        {
            if (initializeWithNaN)
            {
                StationX = double.NaN;
                StationY = double.NaN;
                StationZ = double.NaN;
                InstrumentHeight = double.NaN;
                TargetHeight = double.NaN;
                PrismType = 0;
                PrismConstant = double.NaN;
                MeasurementMode = 0;
                EDM = string.Empty;
                Distance = double.NaN;
                VerticalAngle = double.NaN;
                HorizontalAngle = double.NaN;
                BatteryLevel = double.NaN;
                Protocol = string.Empty;
                Command = string.Empty;
                // Local time of construction, not of the measurement, unless a caller overwrites
                // it.
                Timestamp = DateTime.Now;
                IsValid = false;
            }
            else
            {
                StationX = 0;
                StationY = 0;
                StationZ = 0;
                InstrumentHeight = 0;
                TargetHeight = 0;
                PrismType = 0;
                PrismConstant = 0;
                MeasurementMode = 0;
                EDM = string.Empty;
                Distance = 0;
                VerticalAngle = 0;
                HorizontalAngle = 0;
                BatteryLevel = 0;
                Protocol = string.Empty;
                Command = string.Empty;
                Timestamp = DateTime.Now;
                IsValid = false;
            }
        }

        /// <summary>
        /// Only X, Y and Z are tested; InstrumentHeight and TargetHeight may still be NaN.
        /// </summary>
        public bool HasValidCoordinates =>
            !double.IsNaN(StationX) && !double.IsNaN(StationY) && !double.IsNaN(StationZ);

        /// <summary>
        /// All three values are required; a record with only angles fails here but passes
        /// HasValidAngles.
        /// </summary>
        public bool HasValidMeasurement =>
            !double.IsNaN(Distance) && !double.IsNaN(VerticalAngle) && !double.IsNaN(HorizontalAngle);

        public bool HasValidAngles =>
            !double.IsNaN(VerticalAngle) && !double.IsNaN(HorizontalAngle);

        public void MarkAsValid()
        {
            IsValid = true;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Passing null stores null; omitting the argument stores an empty string.
        /// </summary>
        public void MarkAsInvalid(string error = "")
        {
            IsValid = false;
            ErrorMessage = error;
        }

        /// <summary>
        /// Station fields and ErrorMessage stay as they are, but IsValid drops to false, so
        /// ToString reports invalid data until MarkAsValid runs again.
        /// </summary>
        public void ClearMeasurement()
        {
            Distance = double.NaN;
            VerticalAngle = double.NaN;
            HorizontalAngle = double.NaN;
            IsValid = false;
        }

        /// <summary>
        /// Unlike ClearMeasurement, this leaves IsValid unchanged, so a valid record that still has
        /// a measurement keeps printing its angles.
        /// </summary>
        public void ClearStation()
        {
            StationX = double.NaN;
            StationY = double.NaN;
            StationZ = double.NaN;
            InstrumentHeight = double.NaN;
            TargetHeight = double.NaN;
        }

        public override string ToString()
        {
            // The checks run in order: validity, then measurement, then coordinates, so a record
            // with both shows only the measurement. For example, HZ 1.5708, V 0.7854 and D 12.3456
            // give "HZ: 1.5708 rad, V: 0.7854 rad, D: 12.346 m".
            if (!IsValid)
                return "Данные не валидны";

            if (HasValidMeasurement)
            {
                return string.Format("HZ: {0:F4} rad, V: {1:F4} rad, D: {2:F3} m", 
                                   HorizontalAngle, VerticalAngle, Distance);
            }
            else if (HasValidCoordinates)
            {
                return string.Format("X: {0:F3}, Y: {1:F3}, Z: {2:F3}", 
                                   StationX, StationY, StationZ);
            }
            else
            {
                return "Нет измерительных данных";
            }
        }

        public string ToUIString()
        {
            // IsValid is ignored here, unlike in ToString, and the radian angles are converted to
            // degrees, so a HorizontalAngle of π/2 shows as 90.0000°.
            if (HasValidMeasurement)
            {
                return string.Format("ГУ: {0:F4}° | ВУ: {1:F4}° | D: {2:F3} м",
                                   GeoCalc.RadiansToDegrees(HorizontalAngle),
                                   GeoCalc.RadiansToDegrees(VerticalAngle),
                                   Distance);
            }
            return "Нет данных измерений";
        }

        public TSData Clone()
        {
            // Builds on the zero constructor and then overwrites every property, ErrorMessage
            // included, so all values match the source; the members are value types or immutable
            // strings, so later changes to the copy leave the original untouched.
            return new TSData(false)
            {
                StationX = this.StationX,
                StationY = this.StationY,
                StationZ = this.StationZ,
                InstrumentHeight = this.InstrumentHeight,
                TargetHeight = this.TargetHeight,
                PrismType = this.PrismType,
                PrismConstant = this.PrismConstant,
                MeasurementMode = this.MeasurementMode,
                EDM = this.EDM,
                Distance = this.Distance,
                VerticalAngle = this.VerticalAngle,
                HorizontalAngle = this.HorizontalAngle,
                BatteryLevel = this.BatteryLevel,
                Protocol = this.Protocol,
                Command = this.Command,
                Timestamp = this.Timestamp,
                IsValid = this.IsValid,
                ErrorMessage = this.ErrorMessage
            };
        }
    }
}
