/*
 * Estimates constant angle offsets for an IMU-measured pole from one reading whose tip position is
 * known, and removes those offsets from later readings. CalibrateFromSinglePoint searches each of
 * the three offsets on its own with FindOptimalError. Each candidate is scored by TestError, which
 * rebuilds the tip position from the corrected angles and returns its squared distance to the true
 * point. ImuCalibration keeps the offsets it finds for ApplyCalibration. ImuCalibrationData is a
 * plain serializable holder of the same three values, with its own reset and a nonzero check.
 */
using System;
using System.Linq.Expressions;


namespace TelteVio
{
    public class ImuCalibration
    {
        public double ThetaXError { get; private set; }
        public double ThetaYError { get; private set; }
        public double ThetaZError { get; private set; }

        // Статический метод, возвращающий корректировки
        public static ImuCalibration CalibrateFromSinglePoint(
            double x, double y, double z, double length,
            double thetaX_measured, double thetaY_measured, double thetaZ_measured,
            double[] trueCoords, double tolerance = 1e-6)
        {
            // Each axis is searched with the other two offsets fixed at zero, so the three results
            // do not affect each other. The search range is ±π/4 radians (±45°).
            var calib = new ImuCalibration();
            double minError = -Math.PI / 4;
            double maxError = Math.PI / 4;
            calib.ThetaXError = FindOptimalError(
                err => TestError(x, y, z, length, thetaX_measured, thetaY_measured, thetaZ_measured,
                err, 0, 0, trueCoords),
                minError, maxError, tolerance);

            calib.ThetaYError = FindOptimalError(
                err => TestError(x, y, z, length, thetaX_measured, thetaY_measured, thetaZ_measured,
                0, err, 0, trueCoords),
                minError, maxError, tolerance);

            calib.ThetaZError = FindOptimalError(
                err => TestError(x, y, z, length, thetaX_measured, thetaY_measured, thetaZ_measured,
                0, 0, err, trueCoords),
                minError, maxError, tolerance);

            return calib;
        }

        // Метод для применения калибровки к будущим измерениям
        public (double thetaX, double thetaY, double thetaZ) ApplyCalibration(
            double thetaX_measured,
            double thetaY_measured,
            double thetaZ_measured)
        {
            // Subtracts the offsets, which matches TestError, where a candidate offset is also
            // subtracted from the measured angle. For example, a reading of 0.30 rad with a found
            // offset of 0.05 returns 0.25.
            return (
                thetaX: thetaX_measured - ThetaXError,
                thetaY: thetaY_measured - ThetaYError,
                thetaZ: thetaZ_measured - ThetaZError
            );
        }

        public void Reset()
        {
            ThetaXError = 0;
            ThetaYError = 0;
            ThetaZError = 0;
        }

        public override string ToString()
        {
            return $"IMU Calibration [X: {ThetaXError:F6}, Y: {ThetaYError:F6}, Z: {ThetaZError:F6}]";
        }

        // Вспомогательные методы
        private static double FindOptimalError(
            Func<double, double> errorFunction,
            double minError, double maxError,
            double tolerance)
        {
            double bestError = double.MaxValue;
            double bestErr = 0;

            // About 101 candidates are sampled from −π/4 upward in steps of (π/2)/100 ≈ 0.0157 rad
            // (0.9°). The step is added repeatedly, so rounding decides whether the last sample
            // lands exactly on maxError. Only a strictly smaller score replaces the best, so on
            // ties the lowest angle wins, and if every score is NaN the result stays 0.
            for (double err = minError; err <= maxError; err += (maxError - minError) / 100)
            {
                double currentError = errorFunction(err);
                if (currentError < bestError)
                {
                    bestError = currentError;
                    bestErr = err;
                }
            }

            return bestErr;
        }

        private static double TestError(
            double x, double y, double z, double length,
            double thetaX_measured, double thetaY_measured, double thetaZ_measured,
            double thetaX_error, double thetaY_error, double thetaZ_error,
            double[] trueCoords)
        {
            double thetaX = thetaX_measured - thetaX_error;
            double thetaY = thetaY_measured - thetaY_error;
            double thetaZ = thetaZ_measured - thetaZ_error;

            double[] director = new double[3];
            // Direction from the two tilt angles: (sin Y·cos X, −sin X, cos Y·cos X). Its squared
            // length is sin²Y·cos²X + sin²X + cos²Y·cos²X = 1, so the normalisation below leaves
            // it unchanged up to rounding.
            director[0] = Math.Sin(thetaY) * Math.Cos(thetaX);
            director[1] = -Math.Sin(thetaX);
            director[2] = Math.Cos(thetaY) * Math.Cos(thetaX);

            double norm = Math.Sqrt(director[0] * director[0] + director[1] * director[1] + director[2] * director[2]);
            director[0] /= norm;
            director[1] /= norm;
            director[2] /= norm;

            double cosTheta = Math.Cos(thetaZ);
            double sinTheta = Math.Sin(thetaZ);

            // thetaZ turns the direction about the Z axis within the XY plane, and the Z component
            // is not changed.
            double newDirX = director[0] * cosTheta - director[1] * sinTheta;
            double newDirY = director[0] * sinTheta + director[1] * cosTheta;
            double newDirZ = director[2];

            double[] displacement = { newDirX * length, newDirY * length, newDirZ * length };
            // The tip is found by stepping back from (x, y, z) along the direction by length. For
            // example, all angles zero give direction (0, 0, 1), and a length of 2 gives (x, y, z
            // − 2).
            double[] calculatedCoords = { x - displacement[0], y - displacement[1], z - displacement[2] };

            // Squared distance to the known point, so trueCoords must hold at least three values.
            // A smaller value means a better candidate.
            return Math.Pow(calculatedCoords[0] - trueCoords[0], 2) +
                   Math.Pow(calculatedCoords[1] - trueCoords[1], 2) +
                   Math.Pow(calculatedCoords[2] - trueCoords[2], 2);
        }
    }

    [Serializable]
    public class ImuCalibrationData
    {
        // Добавляем свойства
        public double ThetaXError { get; set; }
        public double ThetaYError { get; set; }
        public double ThetaZError { get; set; }

        // Конструкторы
        public ImuCalibrationData()
        {
            ThetaXError = 0;
            ThetaYError = 0;
            ThetaZError = 0;
        }



        public ImuCalibrationData(double xError, double yError, double zError)
        {
            ThetaXError = xError;
            ThetaYError = yError;
            ThetaZError = zError;
        }

        // Методы управления
        public void Reset()
        {
            ThetaXError = 0;
            ThetaYError = 0;
            ThetaZError = 0;
        }

        public bool IsCalibrated()
        {
            // Any nonzero offset counts as calibrated, so offsets that are all exactly zero read
            // as not calibrated.
            return (ThetaXError != 0 || ThetaYError != 0) || ThetaZError != 0;
        }

        public override string ToString()
        {
            return $"Calibration Data [X: {ThetaXError:F6}, Y: {ThetaYError:F6}, Z: {ThetaZError:F6}]";
        }
    }
}
