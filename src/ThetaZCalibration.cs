using System;

namespace TelteVio
{
    public class ThetaZCalibration
    {
        public static double[] ImuCalc(double x, double y, double z, double length, double thetaX, double thetaY, double thetaZ)
        {
            double[] direction = new double[3];
            // Angles are in radians. The vector components square-sum to 1, so the normalisation
            // below divides by about 1 and the magnitude is never zero. For example, thetaX =
            // thetaY = 0 gives (0, 0, 1), and the result is (x, y, z - length).
            direction[0] = Math.Sin(thetaY) * Math.Cos(thetaX);  // X component
            direction[1] = -Math.Sin(thetaX);                    // Y component
            direction[2] = Math.Cos(thetaY) * Math.Cos(thetaX);  // Z component

            double magnitude = Math.Sqrt(direction[0] * direction[0] + direction[1] * direction[1] + direction[2] * direction[2]);
            direction[0] /= magnitude;
            direction[1] /= magnitude;
            direction[2] /= magnitude;

            double cos_z = Math.Cos(thetaZ);
            double sin_z = Math.Sin(thetaZ);

            // Rotation about Z mixes only X and Y, so Z carries through unchanged.
            double dir_x_new = direction[0] * cos_z - direction[1] * sin_z;
            double dir_y_new = direction[0] * sin_z + direction[1] * cos_z;
            double dir_z_new = direction[2];

            double[] displacement = new double[3];
            displacement[0] = dir_x_new * length;
            displacement[1] = dir_y_new * length;
            displacement[2] = dir_z_new * length;

            // Subtracting moves from the measured tip back along the pole to the ground point.
            double true_X = x - displacement[0];
            double true_Y = y - displacement[1];
            double true_Z = z - displacement[2];

            return new double[] { true_X, true_Y, true_Z };
        }

        // Helper function to compute the error between calculated and true coordinates
        private static double CalculateError(double[] calculated, double[] trueCoords)
        {
            double dx = calculated[0] - trueCoords[0];
            double dy = calculated[1] - trueCoords[1];
            double dz = calculated[2] - trueCoords[2];
            // Squared distance ranks candidates the same way true distance does, without a square
            // root.
            return dx * dx + dy * dy + dz * dz;  // Euclidean error squared
        }

        // Main function to find the error in thetaZ
        public static double FindThetaZError(double x, double y, double z, double length, double thetaX, double thetaY, double thetaZ_measured, double[] trueCoords, double thetaZMin = -Math.PI, double thetaZMax = Math.PI, double tolerance = 1e-6, int maxIterations = 100)
        {
            // Bisects the offset range on the sign of a central-difference slope. This assumes a
            // single minimum inside [thetaZMin, thetaZMax]. The offset is added to
            // thetaZ_measured.
            double minError = double.MaxValue;
            double bestThetaZError = 0;

            for (int i = 0; i < maxIterations; i++)
            {
                // The range halves each pass. Starting from 2π, it drops below 1e-6 after 23
                // passes, since 2π / 2^23 ≈ 7.5e-7. That is well within maxIterations = 100.
                double currentThetaZ = (thetaZMin + thetaZMax) / 2;

                // Calculate the error for the current thetaZ
                double currentThetaZWithError = thetaZ_measured + currentThetaZ;
                double[] calculatedCoords = ImuCalc(x, y, z, length, thetaX, thetaY, currentThetaZWithError);
                double error = CalculateError(calculatedCoords, trueCoords);

                // Calculate the value of the error slightly around the current thetaZ
                double epsilon = tolerance;
                double thetaZPlusEpsilon = currentThetaZ + epsilon;
                double thetaZMinusEpsilon = currentThetaZ - epsilon;

                double[] calcWithPlus = ImuCalc(x, y, z, length, thetaX, thetaY, thetaZ_measured + thetaZPlusEpsilon);
                double[] calcWithMinus = ImuCalc(x, y, z, length, thetaX, thetaY, thetaZ_measured + thetaZMinusEpsilon);

                double errorPlus = CalculateError(calcWithPlus, trueCoords);
                double errorMinus = CalculateError(calcWithMinus, trueCoords);

                // Choose the direction where the error decreases
                if (errorPlus < errorMinus)
                {
                    thetaZMin = currentThetaZ;  // Narrow search to the right
                }
                else
                {
                    // On equal errors the search keeps the left half.
                    thetaZMax = currentThetaZ;  // Narrow search to the left
                }

                // Track the best error and the corresponding thetaZ
                if (error < minError)
                {
                    minError = error;
                    // The value returned is the best midpoint seen, which need not be the last
                    // one.
                    bestThetaZError = currentThetaZ;
                }

                // Stop if the interval is sufficiently small
                if (thetaZMax - thetaZMin < tolerance)
                {
                    break;
                }
            }

            // Return the best thetaZ error found
            return bestThetaZError;
        }



        // Modified ImuCalc method that adjusts thetaZ by the calculated error
        public static double[] ImuCalcWithThetaZError(double x, double y, double z, double length, double thetaX, double thetaY, double thetaZ_measured, double thetaZ_error)
        {
            // In this method the error is subtracted from the measured heading. The rest of the
            // geometry is identical to ImuCalc.
            double currentThetaZ = thetaZ_measured - thetaZ_error;  // Adjust thetaZ by the error

            // Direction calculation remains the same
            double[] direction = new double[3];
            direction[0] = Math.Sin(thetaY) * Math.Cos(thetaX);  // X component
            direction[1] = -Math.Sin(thetaX);                    // Y component
            direction[2] = Math.Cos(thetaY) * Math.Cos(thetaX);  // Z component

            // Normalize the direction vector
            double magnitude = Math.Sqrt(direction[0] * direction[0] + direction[1] * direction[1] + direction[2] * direction[2]);
            direction[0] /= magnitude;
            direction[1] /= magnitude;
            direction[2] /= magnitude;

            double cos_z = Math.Cos(currentThetaZ);  // Use the corrected thetaZ here
            double sin_z = Math.Sin(currentThetaZ);

            // Apply rotation around Z-axis using the corrected thetaZ
            double dir_x_new = direction[0] * cos_z - direction[1] * sin_z;
            double dir_y_new = direction[0] * sin_z + direction[1] * cos_z;
            double dir_z_new = direction[2];  // No change in Z direction

            // Displacement vector
            double[] displacement = new double[3];
            displacement[0] = dir_x_new * length;
            displacement[1] = dir_y_new * length;
            displacement[2] = dir_z_new * length;

            // Calculate the true XYZ by subtracting the displacement
            double true_X = x - displacement[0];
            double true_Y = y - displacement[1];
            double true_Z = z - displacement[2];

            return new double[] { true_X, true_Y, true_Z };
        }


        public static double CalibrateThetaZError(double x, double y, double z, double length, double thetaX, double thetaY, double thetaZ_measured, double[] trueCoords, double tolerance = 1e-6)
        {
            // Ternary search over the error value. It assumes the squared error has a single
            // minimum in [-π, π].
            double left = -Math.PI;
            double right = Math.PI;  // Range of thetaZ error (from -π to π)
            double minError = double.MaxValue;
            double bestThetaZError = 0;  // Start with a guess of 0 for the error

            // Perform a ternary search within the range [-π, π] for thetaZ error
            while (right - left > tolerance)
            {
                double mid1 = left + (right - left) / 3;
                double mid2 = right - (right - left) / 3;

                // Calculate error for mid1 and mid2
                double error1 = CalculateError(ImuCalcWithThetaZError(x, y, z, length, thetaX, thetaY, thetaZ_measured, mid1), trueCoords);
                double error2 = CalculateError(ImuCalcWithThetaZError(x, y, z, length, thetaX, thetaY, thetaZ_measured, mid2), trueCoords);

                // Narrow down the search range
                if (error1 < error2)
                {
                    // The side with the larger error is dropped. Ties drop the left third.
                    right = mid2;
                    // Only the winner of the pair is compared with the best so far, so the loser
                    // never becomes the result.
                    if (error1 < minError)
                    {
                        minError = error1;
                        bestThetaZError = mid1;  // Guessing thetaZ error instead of actual thetaZ
                    }
                }
                else
                {
                    left = mid1;
                    if (error2 < minError)
                    {
                        minError = error2;
                        bestThetaZError = mid2;  // Guessing thetaZ error instead of actual thetaZ
                    }
                }
            }

            // If the range never narrows, for example with a tolerance of 2π or more, the loop
            // body does not run and 0 is returned.
            return bestThetaZError;  // Return the best guessed error for thetaZ
        }


    }
}
