/*
 * Turns a laser range reading taken from a known geodetic point into the geodetic coordinates of
 * the hit point. CalculatePointL rotates a unit beam along the device Z axis, and a lever-arm
 * offset, through roll, pitch and yaw. It then scales the beam by the measured length plus its
 * correction and adds the two. The sum is read as a local East-North-Up vector and passed to
 * ConvertENUtoBLH, which goes through Earth-centred Cartesian coordinates on the WGS84 ellipsoid
 * and back to latitude, longitude and height.
 */
using System;

namespace TelteVio
{
    public class LaserPointCalculator
    {
        private GpsData currentGpsData;

        // WGS84 эллипсоид
        private const double a = 6378137.0;
        private const double f = 1 / 298.257223563;
        /// <summary>
        /// First eccentricity squared, derived from the flattening and shared by the forward and
        /// inverse ellipsoid conversions.
        /// </summary>
        private const double e2 = 2 * f - f * f;

        /// <summary>
        /// Angles must be in radians and pointA latitude and longitude in degrees; L and dL are
        /// summed, so they share one length unit with dX, dY and dZ.
        /// </summary>
        public (double lat, double lon, double alt) CalculatePointL(
        (double lat, double lon, double alt) pointA,
        double roll, double pitch, double yaw,
        double dRoll, double dPitch, double dYaw,
        double dX, double dY, double dZ,
        double L, double dL)
        {
            // Углы задаются в радианах
            double rollRad = roll;
            double pitchRad = pitch;
            double yawRad = yaw;

            // Полная длина луча от центра АН до точки T
            double totalL = L + dL;

            // Исходный луч от АН (в ее собственных осях): единичный вектор [0, 0, 1]
            double rayX = 0;
            double rayY = 0;
            double rayZ = 1;

            // Применяем повороты устройства: крен, тангаж, рысканье
            double rotatedX1 = rayX;
            // Roll turns about X first, then pitch about Y, then yaw about Z; changing this order
            // moves the beam for any non-zero mix of angles.
            double RotatedY1 = rayY * Math.Cos(rollRad) - rayZ * Math.Sin(rollRad);
            double RotatedZ1 = rayY * Math.Sin(rollRad) + rayZ * Math.Cos(rollRad);

            double rotatedX2 = rotatedX1 * Math.Cos(pitchRad) + RotatedZ1 * Math.Sin(pitchRad);
            double RotatedY2 = RotatedY1;
            double RotatedZ2 = -rotatedX1 * Math.Sin(pitchRad) + RotatedZ1 * Math.Cos(pitchRad);

            double rotatedX3 = rotatedX2 * Math.Cos(yawRad) - RotatedY2 * Math.Sin(yawRad);
            double RotatedY3 = rotatedX2 * Math.Sin(yawRad) + RotatedY2 * Math.Cos(yawRad);
            double RotatedZ3 = RotatedZ2;

            // Смещения
            double dX1 = dX;
            // The offset goes through the same three rotations in the same order, so it stays
            // fixed to the device body as it turns.
            double dY1 = dY * Math.Cos(rollRad) - dZ * Math.Sin(rollRad);
            double dZ1 = dY * Math.Sin(rollRad) + dZ * Math.Cos(rollRad);

            double dX2 = dX1 * Math.Cos(pitchRad) + dZ1 * Math.Sin(pitchRad);
            double dY2 = dY1;
            double dZ2 = -dX1 * Math.Sin(pitchRad) + dZ1 * Math.Cos(pitchRad);

            double dX3 = dX2 * Math.Cos(yawRad) - dY2 * Math.Sin(yawRad);
            double dY3 = dX2 * Math.Sin(yawRad) + dY2 * Math.Cos(yawRad);
            double dZ3 = dZ2;

            // Итоговый вектор от точки А до точки T
            double finalLaserX = dX3 + rotatedX3 * totalL;
            double finalLaserY = dY3 + RotatedY3 * totalL;
            double finalLaserZ = dZ3 + RotatedZ3 * totalL;


            // The device frame is read as North, East, Down: X becomes North, Y becomes East and Z
            // is negated into Up. With all angles zero, totalL = 10 and no offset, the vector is
            // (0, 0, 10), so ENU is (0, 0, -10) and the point lies 10 m below A.
            Vector3D localVec = new Vector3D(
        finalLaserY,  // East
        finalLaserX,   // North
       -finalLaserZ);  // Up


            (double lat, double lon, double alt) pointT = ConvertENUtoBLH(localVec, pointA);

            return pointT;
        }


        private struct Vector3D
        {
            public double X { get; }
            public double Y { get; }
            public double Z { get; }

            public Vector3D(double x, double y, double z)
            {
                X = x; Y = y; Z = z;
            }
        }


        private (double lat, double lon, double alt) ConvertENUtoBLH(Vector3D enu,
        (double lat, double lon, double alt) refPoint)
        {
            // Конвертируем опорную точку из BLH в ECEF
            double latRad = refPoint.lat * Math.PI / 180.0;
            double lonRad = refPoint.lon * Math.PI / 180.0;
            double alt = refPoint.alt;

            double sinLat = Math.Sin(latRad);
            double cosLat = Math.Cos(latRad);
            double sinLon = Math.Sin(lonRad);
            double cosLon = Math.Cos(lonRad);

            // Prime vertical radius of curvature at the reference latitude.
            double N = a / Math.Sqrt(1 - e2 * sinLat * sinLat);

            double refX = (N + alt) * cosLat * cosLon;
            double refY = (N + alt) * cosLat * sinLon;
            double refZ = (N * (1 - e2) + alt) * sinLat;

            // Преобразуем ENU в ECEF
            double dx = enu.X;
            double dy = enu.Y;
            double dz = enu.Z;

            // Матрица преобразования из ENU в ECEF
            double pointX = refX - dx * sinLon - dy * sinLat * cosLon + dz * cosLat * cosLon;
            double pointY = refY + dx * cosLon - dy * sinLat * sinLon + dz * cosLat * sinLon;
            double pointZ = refZ + dy * cosLat + dz * sinLat;

            // Конвертируем ECEF обратно в BLH
            double lat, lon, height = 0;

            lon = Math.Atan2(pointY, pointX);
            double p = Math.Sqrt(pointX * pointX + pointY * pointY);

            // Итерационное решение для широты и высоты
            lat = Math.Atan2(pointZ, p * (1 - e2));
            double tmpN = 0;

            // Ten fixed passes refine latitude and height together with no convergence test; each
            // pass uses the latest height in the latitude formula.
            for (int i = 0; i < 10; i++)
            {
                double tmpSinLat = Math.Sin(lat);
                tmpN = a / Math.Sqrt(1 - e2 * tmpSinLat * tmpSinLat);
                height = p / Math.Cos(lat) - tmpN;
                lat = Math.Atan2(pointZ, p * (1 - e2 * tmpN / (tmpN + height)));
            }

            // Height is recomputed from the final latitude so it matches the returned latitude
            // instead of lagging one pass behind.
            sinLat = Math.Sin(lat);
            double finalN = a / Math.Sqrt(1 - e2 * sinLat * sinLat);
            height = p / Math.Cos(lat) - finalN;

            // Конвертируем в градусы
            double latResult = lat * 180.0 / Math.PI;
            double lonResult = lon * 180.0 / Math.PI;

            return (latResult, lonResult, height);
        }
    }
}
