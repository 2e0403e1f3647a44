/*
 * Holds one reading from the total station: station coordinates and heights, prism and mode
 * settings, distance and two angles, battery level, source protocol and command, a timestamp, and
 * a validity flag with an error text. A number counts as missing only when it is NaN, and the two
 * nullable integers count as missing only when they are null. The Has properties test for that,
 * and ToString and ToUIString pick their text from them. The Mark and Clear methods change the
 * object in place, and Clone gives an independent copy.
 */
using System;
using System.Globalization;
using System.Security.Policy;


namespace TelteVio
{
    /// <summary>
    /// Структура для хранения данных тахеометра
    /// </summary>
    public class TSData
    {
        /// <summary>
        /// This runs once, before the first use of the type. On threads that follow the default
        /// culture, the F3 and F4 numbers in the string methods then use a point as the decimal
        /// separator.
        /// </summary>
        static TSData()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Создает экземпляр данных тахеометра
        /// </summary>
        /// <param name="initializeWithNaN">Инициализировать значения как NaN (неустановленные) или 0</param>
        public TSData(bool initializeWithNaN = false)
        {
            // Even on this path, PrismType and MeasurementMode get 0 rather than null, so
            // HasPrismType and HasMeasurementMode are true for every new object; only Clear sets
            // them to null. Neither path sets ErrorMessage, so it starts as null.
            if (initializeWithNaN)
            {
                // Инициализация как NaN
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
                Timestamp = DateTime.Now;
                IsValid = false;
            }
            else
            {
                // Инициализация как 0/нулевые значения
                StationX = 0.0;
                StationY = 0.0;
                StationZ = 0.0;
                InstrumentHeight = 0.0;
                TargetHeight = 0.0;
                PrismType = 0;
                PrismConstant = 0.0;
                MeasurementMode = 0;
                EDM = string.Empty;
                Distance = 0.0;
                VerticalAngle = 0.0;
                HorizontalAngle = 0.0;
                BatteryLevel = 0.0;
                Protocol = string.Empty;
                Command = string.Empty;
                Timestamp = DateTime.Now;
                IsValid = false;
            }
        }
        
        public double StationX { get; set; }
        public double StationY { get; set; }
        public double StationZ { get; set; }
        public double InstrumentHeight { get; set; }
        public double TargetHeight { get; set; }
        /// <summary>
        /// Null marks an unset value, and the HasPrismType and HasMeasurementMode properties only
        /// report whether a value is present.
        /// </summary>
        public int? PrismType { get; set; }
        public double PrismConstant { get; set; }
        public int? MeasurementMode { get; set; }
        public bool HasMeasurementMode => MeasurementMode.HasValue;
        public bool HasPrismType => PrismType.HasValue;
        public string EDM { get; set; }
        public double Distance { get; set; }
        public double VerticalAngle { get; set; }
        public double HorizontalAngle { get; set; }
        public double BatteryLevel { get; set; }

        public string Protocol { get; set; }
        public string Command { get; set; }
        public DateTime Timestamp { get; set; }

        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Проверка, есть ли данные о координатах станции
        /// </summary>
        public bool HasValidCoordinates =>
            !double.IsNaN(StationX) &&
            !double.IsNaN(StationY) &&
            !double.IsNaN(StationZ);

        /// <summary>
        /// Проверка, есть ли измерительные данные (расстояние и углы)
        /// </summary>
        public bool HasValidMeasurement =>
            !double.IsNaN(Distance) &&
            !double.IsNaN(VerticalAngle) &&
            !double.IsNaN(HorizontalAngle);

        /// <summary>
        /// Проверка, есть ли углы
        /// </summary>
        public bool HasValidAngles =>
            !double.IsNaN(VerticalAngle) &&
            !double.IsNaN(HorizontalAngle);

        /// <summary>
        /// Метод для обновления данных как валидных
        /// </summary>
        public void MarkAsValid()
        {
            IsValid = true;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Метод для обновления данных как невалидных
        /// </summary>
        /// <param name="error">Сообщение об ошибке</param>
        public void MarkAsInvalid(string error = "")
        {
            // The default argument leaves an empty message, so callers must check IsValid, not
            // ErrorMessage, to tell invalid data from valid.
            IsValid = false;
            ErrorMessage = error;
        }

        /// <summary>
        /// Метод для очистки данных измерений (расстояние, углы)
        /// </summary>
        public void ClearMeasurement()
        {
            // Only the three measured values and the flag change; ErrorMessage and station data
            // are kept.
            Distance = double.NaN;
            VerticalAngle = double.NaN;
            HorizontalAngle = double.NaN;
            IsValid = false;
        }

        /// <summary>
        /// Метод для очистки данных станции (координаты, высоты)
        /// </summary>
        public void ClearStation()
        {
            // Unlike ClearMeasurement, this leaves IsValid unchanged.
            StationX = double.NaN;
            StationY = double.NaN;
            StationZ = double.NaN;
            InstrumentHeight = double.NaN;
            TargetHeight = double.NaN;
        }

        public override string ToString()
        {
            // Validity is checked first, and measurements then win over coordinates. For example,
            // a valid object with Distance 12.3456 and both angles 0 gives HZ: 0.0000 rad, V:
            // 0.0000 rad, D: 12.346 m. After ClearMeasurement it gives the invalid text. After
            // ClearMeasurement followed by MarkAsValid, it shows X, Y and Z if none of them is
            // NaN.
            if (!IsValid)
                return "Данные не валидны";

            if (HasValidMeasurement)
            {
                return $"HZ: {HorizontalAngle:F4} rad, " +
                       $"V: {VerticalAngle:F4} rad, " +
                       $"D: {Distance:F3} m";
            }
            else if (HasValidCoordinates)
            {
                return $"X: {StationX:F3}, " +
                       $"Y: {StationY:F3}, " +
                       $"Z: {StationZ:F3}";
            }

            return "Нет измерительных данных";
        }

        /// <summary>
        /// Настройка отображения в UI (в градусах)
        /// </summary>
        public string ToUIString()
        {
            // Unlike ToString, this ignores IsValid. An object marked invalid still shows its
            // distance and its angles, passed through GeoCalc.RadiansToDegrees with a degree sign,
            // whenever none of the three is NaN.
            if (HasValidMeasurement)
            {
                return $"ГУ: {GeoCalc.RadiansToDegrees(HorizontalAngle):F4}° | " +
                       $"ВУ: {GeoCalc.RadiansToDegrees(VerticalAngle):F4}° | " +
                       $"D: {Distance:F3} м";
            }
            else
            {
                return "Нет данных измерений";
            }
        }

        /// <summary>
        /// Клонирование объекта
        /// </summary>
        public TSData Clone()
        {
            // The parameterless constructor first fills in zeros, and this initializer then
            // overwrites every property, including ErrorMessage and Timestamp, so the copy matches
            // the source field by field.
            return new TSData
            {
                StationX = StationX,
                StationY = StationY,
                StationZ = StationZ,
                InstrumentHeight = InstrumentHeight,
                TargetHeight = TargetHeight,
                PrismType = PrismType,
                PrismConstant = PrismConstant,
                MeasurementMode = MeasurementMode,
                EDM = EDM,
                Distance = Distance,
                VerticalAngle = VerticalAngle,
                HorizontalAngle = HorizontalAngle,
                BatteryLevel = BatteryLevel,
                Protocol = Protocol,
                Command = Command,
                Timestamp = Timestamp,
                IsValid = IsValid,
                ErrorMessage = ErrorMessage
            };
        }

        /// <summary>
        /// Сброс всех данных
        /// </summary>
        public void Clear()
        {
            StationX = double.NaN;
            StationY = double.NaN;
            StationZ = double.NaN;
            InstrumentHeight = double.NaN;
            TargetHeight = double.NaN;
            PrismType = null;
            PrismConstant = double.NaN;
            MeasurementMode = null;
            EDM = string.Empty;
            Distance = double.NaN;
            VerticalAngle = double.NaN;
            HorizontalAngle = double.NaN;
            BatteryLevel = double.NaN;
            Protocol = string.Empty;
            Command = string.Empty;
            // Timestamp is set to the current local time rather than cleared, so even a cleared
            // object carries a time.
            Timestamp = DateTime.Now;
            IsValid = false;
            ErrorMessage = string.Empty;
        }

    }

}
