/*
 * Calibrates and applies constant offsets to three IMU angles given in Z, Y, X order; the angles
 * turn a pole of known length, and the pole's other end is computed from a base point. Calibrate
 * runs a coordinate search over the three offsets against one known end point and stores the
 * result in Errors. CalculateWithCalibration then feeds new readings through ImuCalcZYX with those
 * offsets subtracted. Before Calibrate is called, Errors holds zeros, so readings pass through
 * unchanged and IsCalibrated is false.
 */
using System;

namespace TelteVio
{
    public class ImuCalibrationSystem
    {
        public struct CalibrationErrors
        {
            public double thetaX_error;
            public double thetaY_error;
            public double thetaZ_error;
        }

        public CalibrationErrors Errors { get; private set; }
        public bool IsCalibrated { get; private set; }

        public void Calibrate(double x, double y, double z, double length,
                            double thetaZ_measured, double thetaY_measured, double thetaX_measured,
                            double[] trueCoords, double tolerance = 1e-6, int maxIterations = 100)
        {
            Errors = CalibrateErrorsZYX(x, y, z, length,
                thetaZ_measured, thetaY_measured, thetaX_measured,
                trueCoords, tolerance, maxIterations);
            IsCalibrated = true;
        }

        public double[] CalculateWithCalibration(double x, double y, double z, double length,
                                               double thetaZ_measured, 
                                               double thetaY_measured, 
                                               double thetaX_measured)
        {
            return ImuCalcZYX(x, y, z, length, 
                thetaZ_measured, thetaY_measured, thetaX_measured, Errors);
        }

        private static double[] ImuCalcZYX(double x, double y, double z, double length,
                                         double thetaZ_measured, 
                                         double thetaY_measured, double thetaX_measured,
                                         CalibrationErrors errors)
        {
            double thetaZ = thetaZ_measured - errors.thetaZ_error;
            double thetaY = thetaY_measured - errors.thetaY_error;
            double thetaX = thetaX_measured - errors.thetaX_error;
            // Pitch is clamped to ±89.1° (about ±1.555 rad) after the offset is removed, so the
            // pole is never treated as pointing straight up or down.
            thetaY = Math.Max(-89.1*Math.PI/180
                , Math.Min(89.1 * Math.PI / 180, thetaY));

            double dx, dy;
            // Near-zero X and Y angles take a shortcut that gives the same result as the full
            // matrix with those angles at zero, where the direction becomes (cos Z, sin Z, 0). For
            // example, Z = π/2 and length 2 give (x − 2, y, z).
            if (Math.Abs(thetaY) < 1e-6 && Math.Abs(thetaX) < 1e-6)
            {
                // Простая ZYX в плоскости XY
                dx = -Math.Sin(thetaZ) * length;
                dy = Math.Cos(thetaZ) * length;
                return new[] { x + dx, y + dy, z };
            }

            // Полная матрица ZYX
            double cosZ = Math.Cos(thetaZ), sinZ = Math.Sin(thetaZ);
            double cosY = Math.Cos(thetaY), sinY = Math.Sin(thetaY);
            double cosX = Math.Cos(thetaX), sinX = Math.Sin(thetaX);

            // R equals Rz·Ry·Rx. Multiplying it by (1, 0, 0) picks out its first column, (cos
            // Z·cos Y, sin Z·cos Y, −sin Y).
            double[,] R = {
                {cosZ * cosY, cosZ * sinY * sinX - sinZ * cosX, cosZ * sinY * cosX + sinZ * sinX},
                {sinZ * cosY, sinZ * sinY * sinX + cosZ * cosX, sinZ * sinY * cosX - cosZ * sinX},
                {-sinY,      cosY * sinX,                     cosY * cosX}
            };

            double[] forward = { 1, 0, 0 };
            double[] director = {
                R[0,0]*forward[0] + R[0,1]*forward[1] + R[0,2]*forward[2],
                R[1,0]*forward[0] + R[1,1]*forward[1] + R[1,2]*forward[2],
                R[2,0]*forward[0] + R[2,1]*forward[1] + R[2,2]*forward[2]
            };

            // The direction's X and Y are swapped with a sign change (a quarter turn in the XY
            // plane) and then scaled by length. The result is added to the base point, not
            // subtracted.
            dx = -director[1] * length;
            dy = director[0] * length;
            double dz = director[2] * length;

            return new[] { x + dx, y + dy, z + dz };
        }

        private static CalibrationErrors CalibrateErrorsZYX(double x, double y, double z, double length,
                                                           double thetaZ_measured, double thetaY_measured, double thetaX_measured,
                                                           double[] trueCoords, double tolerance, int maxIterations)
        {
            // Coordinate descent: each round searches Z, then Y, then X, keeping the other two
            // offsets at their best values so far. bestError is shared across all axes, so an axis
            // only changes when it beats the best score from any earlier axis or round.
            var bestErrors = new CalibrationErrors();
            double bestError = double.MaxValue;
            double minError = -Math.PI / 4;
            double maxError = Math.PI / 4;

            for (int i = 0; i < maxIterations; i++)
            {
                bool improved = false;

                // Adding bestErrors.thetaZ_error back cancels the subtraction that ImuCalcZYX
                // makes with bestErrors, so the tested angle is the measured one minus the
                // candidate err. OptimizeAxis writes current only after its scan, so the whole
                // scan sees one fixed set of offsets.
                improved |= OptimizeAxis(ref bestErrors.thetaZ_error, minError, maxError,
                    err => EvaluateError(x, y, z, length, thetaZ_measured - err + bestErrors.thetaZ_error, thetaY_measured, thetaX_measured,
                        bestErrors, trueCoords), ref bestError);

                improved |= OptimizeAxis(ref bestErrors.thetaY_error, minError, maxError,
                    err => EvaluateError(x, y, z, length, thetaZ_measured, thetaY_measured - err + bestErrors.thetaY_error, thetaX_measured,
                        bestErrors, trueCoords), ref bestError);

                improved |= OptimizeAxis(ref bestErrors.thetaX_error, minError, maxError,
                    err => EvaluateError(x, y, z, length, thetaZ_measured, thetaY_measured, thetaX_measured - err + bestErrors.thetaX_error,
                        bestErrors, trueCoords), ref bestError);

                // Stops as soon as a full round improves nothing; since no offset changed, another
                // round would score the same candidates again.
                if (!improved) break;
            }

            return bestErrors;
        }

        private static double EvaluateError(double x, double y, double z, double length,
                                          double thetaZ, double thetaY, double thetaX,
                                          CalibrationErrors currentErrors, double[] trueCoords)
        {
            // The struct is copied here. The score is the squared distance to trueCoords, which
            // must hold at least three values.
            var testErrors = currentErrors;
            var calculated = ImuCalcZYX(x, y, z, length, thetaZ, thetaY, thetaX, testErrors);

            double dx = calculated[0] - trueCoords[0];
            double dy = calculated[1] - trueCoords[1];
            double dz = calculated[2] - trueCoords[2];

            return dx * dx + dy * dy + dz * dz;
        }

        private static bool OptimizeAxis(ref double current, double min, double max,
                                       Func<double, double> errorFunc, ref double bestError)
        {
            // Eleven candidates are sampled from min to max in steps of (π/2)/10 ≈ 0.157 rad (9°),
            // with rounding deciding whether the last one is reached. Offsets therefore come out
            // only as grid points counted from −π/4.
            double step = (max - min) / 10;
            double bestAngle = current;
            double minCurrentError = bestError;
            bool improved = false;

            for (double angle = min; angle <= max; angle += step)
            {
                double error = errorFunc(angle);
                // Each candidate is compared against the caller's best score, not against this
                // scan's first sample. A scan with no strictly better candidate returns false and
                // leaves current and bestError untouched.
                if (error < minCurrentError)
                {
                    minCurrentError = error;
                    bestAngle = angle;
                    improved = true;
                }
            }

            if (improved)
            {
                current = bestAngle;
                bestError = minCurrentError;
            }

            return improved;
        }
    }
}
