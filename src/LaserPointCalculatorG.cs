/*
 * Computes the geodetic point hit by a laser beam from a known position, using rotation matrices.
 * CalculatePointL builds a device attitude matrix and a separate matrix for the laser's mounting
 * angles. It rotates the lever arm by the attitude alone and the beam by both, then adds the two
 * as an East-North-Up vector. That vector is turned into Earth-centred Cartesian form with the
 * transposed ENU matrix and added to the start point's Cartesian position. The result is converted
 * back to latitude, longitude and height by an iteration that runs until latitude stops changing.
 */
using System;

namespace TelteVio
{
    public class LaserPointCalculatorG
    {
        // Константы WGS84
        private const double a = 6378137.0;          // Экваториальный радиус
        private const double f = 1.0 / 298.257223563; // Сжатие
        private const double e2 = 2 * f - f * f;      // Квадрат эксцентриситета

        /// <summary>
        /// Основной метод: Находит координаты точки T, в которую попадает луч
        /// </summary>
        public (double lat, double lon, double alt) CalculatePointL(
            (double lat, double lon, double alt) pointA,
            double pitch, double yaw, double roll,
            double dPitch, double dYaw, double dRoll,
            double dX, double dY, double dZ,
            double L, double dL)
        {
            // 1. Матрица поворота ENU
            double[,] enuMatrix = GetEnuMatrix(pointA.lat, pointA.lon);

            // 2. Матрица поворота устройства
            double[,] R_orientation = GetRotationMatrix(pitch, yaw, roll);
            // 3. Матрица поворота лазерный

            double[,] r_laser = GetDeviceRotation(dPitch, dYaw, dRoll);

            // 4. Комбинированная матрица ориентации луча в мире ENU
            double[,] combinedRot = Multiply(R_orientation , r_laser);

            // 4. Вектор смещения лазера (в осях устройства)
            double[] leverArm = Multiply(R_orientation, new double[] { dX, dY, dZ });

            // 5. Вектор луча (в осях устройства). Длина луча — диагональ от центра до лазерного сигнала.
            double totalL = L + dL;
            // The beam runs along the negative Z axis of the laser frame, so with every angle zero
            // and totalL = 10 the beam is (0, 0, -10) in ENU, 10 m straight below the lever-arm
            // end.
            double[] beamVector = Multiply(combinedRot, new double[] { 0, 0, -totalL });

            // Суммарный вектор от АН до точки T
            double[] totalVectorENU = new double[3];
            // Lever arm and beam are both in ENU axes at this point, so they add component by
            // component.
            for (int i = 0; i < 3; i++) totalVectorENU[i] = leverArm[i] + beamVector[i];

            // 6. Переход в ECEF
            double[] originECEF = BLHToECEF(pointA);
            // The ENU matrix is orthonormal, so its transpose is its inverse and takes ENU
            // components back to ECEF axes.
            double[,] enuToEcefMatrix = Transpose(enuMatrix); // Транспонированная для обратного преобразования

            double[] totalVectorECEF = Multiply(enuToEcefMatrix, totalVectorENU);
            double[] tECEF = new double[3];
            for (int i = 0; i < 3; i++) tECEF[i] = originECEF[i] + totalVectorECEF[i];

            // 7. Возвращаем геодезические координаты
            return ECEFToBLH(tECEF);
        }

        // --- Геодезические вычисления ---

        /// <summary>
        /// Широта, долгота, высота (градусы, метры) -> ECEF (Декартовы координаты)
        /// </summary>
        private double[] BLHToECEF((double lat, double lon, double alt) blh)
        {
            double latRad = DegToRad(blh.lat);
            double lonRad = DegToRad(blh.lon);
            double alt = blh.alt;

            // Prime vertical radius of curvature; latitude and longitude arrive in degrees and are
            // converted first.
            double n = a / Math.Sqrt(1 - e2 * Math.Sin(latRad) * Math.Sin(latRad));

            double x = (n + alt) * Math.Cos(latRad) * Math.Cos(lonRad);
            double y = (n + alt) * Math.Cos(latRad) * Math.Sin(lonRad);
            double z = (n * (1 - e2) + alt) * Math.Sin(latRad);

            return new double[] { x, y, z };
        }

        /// <summary>
        /// ECEF -> Широта, долгота, высота (итерационный метод)
        /// </summary>
        private (double lat, double lon, double alt) ECEFToBLH(double[] ecef)
        {
            double x = ecef[0];
            double y = ecef[1];
            double z = ecef[2];

            double lon = Math.Atan2(y, x);
            double p = Math.Sqrt(x * x + y * y);

            // Итерационный расчет широты
            double lat = Math.Atan2(z, p * (1 - e2));
            double latPrev;
            do
            {
                latPrev = lat;
                double n = a / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
                // Each pass rebuilds latitude from the ellipsoid-corrected Z; the loop stops once
                // a pass moves latitude by no more than 1e-12 radians, so the iteration count
                // depends on the input.
                lat = Math.Atan2(z + e2 * n * Math.Sin(lat), p);
            } while (Math.Abs(lat - latPrev) > 1e-12);

            double nFin = a / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
            // Height above the ellipsoid is taken along the normal using the converged latitude.
            double alt = p / Math.Cos(lat) - nFin;

            return (RadToDeg(lat), RadToDeg(lon), alt);
        }

        /// <summary>
        /// Матрица вращения из ECEF в ENU для данной точки
        /// </summary>
        private double[,] GetEnuMatrix(double latDeg, double lonDeg)
        {
            double lat = DegToRad(latDeg);
            double lon = DegToRad(lonDeg);

            double sinLat = Math.Sin(lat);
            double cosLat = Math.Cos(lat);
            double sinLon = Math.Sin(lon);
            double cosLon = Math.Cos(lon);

            // Строки: East, North, Up
            return new double[,]
            {
            { -sinLon,          cosLon,           0 },
            { -sinLat * cosLon, -sinLat * sinLon, cosLat },
            { cosLat * cosLon,  cosLat * sinLon,  sinLat }
            };
        }

        /// <summary>
        /// Матрица ориентации (Yaw-Roll-Pitch)
        /// </summary>
        private double[,] GetRotationMatrix(double pitch, double yaw, double roll)
        {
            // Pitch (X), Roll (Y), Yaw (Z)
            double[,] rx = {
            { 1, 0, 0 },
            { 0, Math.Cos(pitch), -Math.Sin(pitch) },
            { 0, Math.Sin(pitch), Math.Cos(pitch) }
        };
            double[,] ry = {
            { Math.Cos(roll), 0, Math.Sin(roll) },
            { 0, 1, 0 },
            { -Math.Sin(roll), 0, Math.Cos(roll) }
        };
            double[,] rz = {
            { Math.Cos(yaw), -Math.Sin(yaw), 0 },
            { Math.Sin(yaw), Math.Cos(yaw), 0 },
            { 0, 0, 1 }
        };

            // Applies pitch about X first, then roll about Y, then yaw about Z to a vector; angles
            // are radians because they go straight into Math.Cos and Math.Sin.
            return Multiply(Multiply(rz, ry), rx);
        }

        // --- Математика матриц ---

        private double[] Multiply(double[,] m, double[] v)
        {
            return new double[] {
            m[0,0] * v[0] + m[0,1] * v[1] + m[0,2] * v[2],
            m[1,0] * v[0] + m[1,1] * v[1] + m[1,2] * v[2],
            m[2,0] * v[0] + m[2,1] * v[1] + m[2,2] * v[2]
        };
        }

        /// <summary>
        /// Inside this overload the parameter a hides the class's equatorial radius constant, so a
        /// here is always the left matrix.
        /// </summary>
        private double[,] Multiply(double[,] a, double[,] b)
        {
            // A new array starts at zero, which the += accumulation below relies on.
            double[,] res = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        res[i, j] += a[i, k] * b[k, j];
            return res;
        }

        private double[,] Transpose(double[,] m)
        {
            double[,] res = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    res[i, j] = m[j, i];
            return res;
        }

        /// <summary>
        /// Latitude and longitude enter and leave in degrees while every trigonometric step uses
        /// radians.
        /// </summary>
        private double DegToRad(double d) => d * Math.PI / 180.0;
        private double RadToDeg(double r) => r * 180.0 / Math.PI;

        /// <summary>
        /// Матрица вращения лазера относительно устройства
        /// </summary>
        private double[,] GetDeviceRotation(double pitch, double yaw, double roll)
        {
            double[,] rx = {
            { 1, 0, 0 },
            { 0, Math.Cos(pitch), -Math.Sin(pitch) },
            { 0, Math.Sin(pitch), Math.Cos(pitch) }
        };
            double[,] ry = {
            { Math.Cos(roll), 0, Math.Sin(roll) },
            { 0, 1, 0 },
            { -Math.Sin(roll), 0, Math.Cos(roll) }
        };
            double[,] rz = {
            { Math.Cos(yaw), -Math.Sin(yaw), 0 },
            { Math.Sin(yaw), Math.Cos(yaw), 0 },
            { 0, 0, 1 }
        };

            // Unlike GetRotationMatrix, this applies roll about Y first, then pitch about X, then
            // yaw about Z, so equal angles give a different matrix here.
            return Multiply(Multiply(rz, rx), ry);
        }

    
}
}
