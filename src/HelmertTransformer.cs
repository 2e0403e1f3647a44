using System;

namespace TelteVio
{
    /// <summary>
    /// Converts WGS84 geodetic coordinates to a local ellipsoid in three steps: geodetic to
    /// geocentric XYZ, a seven-parameter Helmert shift, then back to geodetic on the local
    /// ellipsoid.
    /// </summary>
    public class HelmertTransformer
    {
        private readonly SevenParameters _p;
        private readonly EllipsoidParameters _ellipsoid;

        public HelmertTransformer(SevenParameters parameters, EllipsoidParameters ellipsoid)
        {
            // Both arguments are required and are kept by reference, so later edits to their
            // properties change the results of this instance.
            _p = parameters ?? throw new ArgumentNullException(nameof(parameters));
            _ellipsoid = ellipsoid ?? throw new ArgumentNullException(nameof(ellipsoid));
        }

        /// <summary>
        /// Преобразует координаты из WGS84 в локальные (например, Krasovsky), используя метод Гельмерта.
        /// </summary>
        public (double Lat, double Lon, double Height) TransformFromWgs84(double latDeg, double lonDeg, double h)
        {
            // Параметры WGS84
            double aWgs = 6378137.0;
            // WGS84 flattening is about 0.0033528, which gives a squared eccentricity of about
            // 0.00669438 through e2 = 2f - f².
            double fWgs = 1.0 / 298.257223563;

            // Параметры локального эллипсоида
            double aLoc = _ellipsoid.Axis;
            // Flat holds the inverse flattening (for example 298.3), so it must be non-zero; zero
            // gives an infinite flattening.
            double fLoc = 1.0 / _ellipsoid.Flat;

            // 1. Перевод из геодезических координат (lat, lon, h) в геоцентрические X, Y, Z
            var (X, Y, Z) = GeodeticToGeocentric(latDeg, lonDeg, h, aWgs, fWgs);

            // 2. Применение параметров Гельмерта (перевод между системами координат)
            double X2 = -_p.DX;
            // The translations and the rotations below are negated, so the stored parameter set is
            // applied in the opposite direction to its sign convention.
            double Y2 = -_p.DY;
            double Z2 = -_p.DZ;

            double rx = -_p.RX;
            double ry = -_p.RY;
            double rz = -_p.RZ;

            // K is the scale offset, and the multiplier is 1 + K, so K = 1e-6 scales by one part
            // per million.
            double k = 1 + _p.K;

            // This is the small-angle linearised rotation, so the rotations must be in radians and
            // small; larger angles make it drift from a true rotation.
            double X1 = k * (X + (-rz * Y + ry * Z)) + X2;
            double Y1 = k * (Y + (rz * X - rx * Z)) + Y2;
            double Z1 = k * (Z + (-ry * X + rx * Y)) + Z2;

            // 3. Обратный перевод из геоцентрических X1, Y1, Z1 в геодезические координаты (lat2, lon2, h2) указанного эллипсоида
            return GeocentricToGeodetic(X1, Y1, Z1, aLoc, fLoc);
        }

        /// <summary>
        /// Перевод из геодезических координат (lat, lon, h) в геоцентрические X, Y, Z.
        /// </summary>
        private (double X, double Y, double Z) GeodeticToGeocentric(
            double latDeg,
            double lonDeg,
            double h,
            double a,
            double f)
        {
            double lat = DegToRad(latDeg);
            double lon = DegToRad(lonDeg);

            double e2 = 2.0 * f - (f * f);
            // This is the prime-vertical radius of curvature; at the equator it equals a and it
            // grows toward the poles.
            double v = a / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));

            double X = (v + h) * Math.Cos(lat) * Math.Cos(lon);
            double Y = (v + h) * Math.Cos(lat) * Math.Sin(lon);
            // The (1 - e2) factor puts Z on the ellipsoid instead of on a sphere of radius v.
            double Z = ((1 - e2) * v + h) * Math.Sin(lat);

            return (X, Y, Z);
        }

        /// <summary>
        /// Обратный перевод из геоцентрических X, Y, Z в геодезические (lat, lon, h).
        /// </summary>
        private (double Lat, double Lon, double Height) GeocentricToGeodetic(
            double X,
            double Y,
            double Z,
            double a,
            double f)
        {
            double e2 = 2.0 * f - f * f;

            // Итерационный метод
            double lon = Math.Atan2(Y, X);
            double p = Math.Sqrt(X * X + Y * Y);
            // The starting latitude assumes h = 0, so the loop needs only a few passes for
            // near-surface points.
            double lat = Math.Atan2(Z, p * (1 - e2));

            double prevLat;
            double N;
            do
            {
                prevLat = lat;
                double sinLat = Math.Sin(lat);
                N = a / Math.Sqrt(1 - e2 * sinLat * sinLat);
                // This is a fixed-point refinement that uses N from the previous latitude. It
                // stops when the change falls below 1e-12 rad, which is about 6 µm on the ground.
                lat = Math.Atan2(Z + e2 * N * Math.Sin(lat), p);
            }
            while (Math.Abs(lat - prevLat) > 1e-12);

            // The height depends on the final N and lat from the loop, so this line must stay
            // after it.
            double height = p / Math.Cos(lat) - N;

            return (RadToDeg(lat), RadToDeg(lon), height);
        }

        // Конвертация градусов <-> радианы
        private double DegToRad(double d) => d * Math.PI / 180.0;
        private double RadToDeg(double r) => r * 180.0 / Math.PI;

        /// <summary>
        /// Параметры семипараметрической трансформации Гельмерта
        /// </summary>
        public class SevenParameters
        {
            /// <summary>
            /// Использование семи параметров преобразования Гельмерта.
            /// </summary>
            public bool Use { get; set; }

            /// <summary>
            /// Параметр DX для трансформации Гельмерта.
            /// </summary>
            public double DX { get; set; }

            /// <summary>
            /// Параметр DY для трансформации Гельмерта.
            /// </summary>
            public double DY { get; set; }

            /// <summary>
            /// Параметр DZ для трансформации Гельмерта.
            /// </summary>
            public double DZ { get; set; }

            /// <summary>
            /// Параметр RX для трансформации Гельмерта.
            /// </summary>
            public double RX { get; set; }

            /// <summary>
            /// Параметр RY для трансформации Гельмерта.
            /// </summary>
            public double RY { get; set; }

            /// <summary>
            /// Параметр RZ для трансформации Гельмерта.
            /// </summary>
            public double RZ { get; set; }

            /// <summary>
            /// Параметр масштаба для трансформации Гельмерта.
            /// </summary>
            public double K { get; set; }
        }

        /// <summary>
        /// Параметры эллипсоида
        /// </summary>
        public class EllipsoidParameters
        {
            /// <summary>
            /// Название эллипсоида
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Длина большой полу-оси эллипсоида (a)
            /// </summary>
            public double Axis { get; set; }

            /// <summary>
            /// Обратное сплюснутости эллипсоида (1 / f)
            /// </summary>
            public double Flat { get; set; }
        }
    }
}
