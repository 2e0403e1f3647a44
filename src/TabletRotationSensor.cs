/*
 * Turns accelerometer and compass readings into one rotation angle in radians and passes it to
 * subscribers. The constructor binds the default sensors and attaches handlers. A reading change
 * on either sensor leads to UpdateRotationAngle, which reads both sensors again, shifts the
 * magnetic heading by a multiple of a quarter-turn chosen from the gravity vector, then
 * normalizes, stores and raises the result. Start sets the report interval and re-attaches the
 * handlers, and Stop resets the interval and detaches them.
 */
using System;
using Windows.Devices.Sensors;

namespace TelteVio
{
    public class TabletRotationSensor
    {
        private readonly Accelerometer _accelerometer;
        private readonly Compass _compass;
        /// <summary>
        /// Holds the last normalized angle; reads as 0 until the first successful update.
        /// </summary>
        private double _currentAngleRadians;

        public event Action<double> RotationAngleChanged;

        /// <summary>
        /// Throws InvalidOperationException when either sensor is absent, so the other members can
        /// use both fields without null checks. Handlers are live from construction on, before
        /// Start is called.
        /// </summary>
        public TabletRotationSensor()
        {
            _accelerometer = Accelerometer.GetDefault();
            _compass = Compass.GetDefault();

            if (_accelerometer == null || _compass == null)
            {
                throw new InvalidOperationException("Датчики ориентации не обнаружены на этом устройстве");
            }

            _accelerometer.ReadingChanged += AccelerometerReadingChanged;
            _compass.ReadingChanged += CompassReadingChanged;
        }

        private void AccelerometerReadingChanged(Accelerometer sender, AccelerometerReadingChangedEventArgs args)
        {
            UpdateRotationAngle();
        }

        private void CompassReadingChanged(Compass sender, CompassReadingChangedEventArgs args)
        {
            UpdateRotationAngle();
        }

        /// <summary>
        /// Runs on every reading change of either sensor and always reads both current values, so a
        /// change in one sensor recomputes the angle with the latest value of the other.
        /// </summary>
        private void UpdateRotationAngle()
        {
            var accelReading = _accelerometer.GetCurrentReading();
            var compassReading = _compass.GetCurrentReading();

            if (accelReading == null || compassReading == null)
                return;

            // Получаем вектор гравитации
            Vector3 gravity = new Vector3(
                (float)accelReading.AccelerationX,
                (float)accelReading.AccelerationY,
                (float)accelReading.AccelerationZ
            );

            // Получаем магнитный курс (компас)
            double heading = compassReading.HeadingMagneticNorth * Math.PI / 180.0;

            // Корректируем угол с учетом ориентации устройства
            double adjustedAngle = AdjustAngleForOrientation(heading, gravity);

            // Нормализуем угол в диапазон [0, 2π)
            adjustedAngle %= (2 * Math.PI);
            if (adjustedAngle < 0) adjustedAngle += 2 * Math.PI;

            _currentAngleRadians = adjustedAngle;

            // Уведомляем об изменении угла
            RotationAngleChanged?.Invoke(_currentAngleRadians);
        }

        /// <summary>
        /// Picks a quarter-turn offset from whichever horizontal gravity axis is larger; equal
        /// magnitudes go to the X branch. Example: heading 300° with gravity X = -0.9, Y = 0.1 adds
        /// 3π/2, giving 570°, which normalization reduces to 210°.
        /// </summary>
        private double AdjustAngleForOrientation(double angle, Vector3 gravity)
        {
            // В зависимости от ориентации устройства корректируем угол
            if (Math.Abs(gravity.X) < Math.Abs(gravity.Y))
            {
                if (gravity.Y > 0)
                    return angle; // Обычная ориентация
                else
                    return angle + Math.PI; // Перевернутая
            }
            else
            {
                if (gravity.X > 0)
                    return angle + Math.PI / 2; // Повернуто вправо
                else
                    return angle + 3 * Math.PI / 2; // Повернуто влево
            }
        }

        public double GetCurrentRotationAngle()
        {
            return _currentAngleRadians;
        }

        public void Start()
        {
            // Устанавливаем минимальный интервал обновления датчиков
            _accelerometer.ReportInterval = Math.Max(_accelerometer.MinimumReportInterval, 16u);
            _compass.ReportInterval = Math.Max(_compass.MinimumReportInterval, 16u);

            // Removing before adding keeps one subscription per handler, both after the
            // constructor's own attach and when Start runs more than once.
            _accelerometer.ReadingChanged -= AccelerometerReadingChanged;
            _compass.ReadingChanged -= CompassReadingChanged;
            _accelerometer.ReadingChanged += AccelerometerReadingChanged;
            _compass.ReadingChanged += CompassReadingChanged;
        }

        public void Stop()
        {
            // Сбрасываем интервал обновления датчиков
            _accelerometer.ReportInterval = 0;
            // An interval of 0 hands the rate back to the sensor default; event handlers are
            // detached until Start is called again.
            _compass.ReportInterval = 0;

            _accelerometer.ReadingChanged -= AccelerometerReadingChanged;
            _compass.ReadingChanged -= CompassReadingChanged;
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
