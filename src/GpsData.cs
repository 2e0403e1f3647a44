using System;

namespace TelteVio
{
    /// <summary>
    /// One GNSS epoch as NmeaDataProcessor collects it from GGA, RMC, GST, battery, INS/SLANTAPA
    /// and $laser sentences. It is a value type: the processor keeps its own copy in a field and
    /// fills it sentence by sentence, and Survey.ProcessGNSSAsync gets a copy of it, so the pole
    /// height Survey takes off LocalZ stays in that copy and does not reach the next epoch.
    /// </summary>
    public struct GpsData
    {
        // GGA
        public double Time { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Altitude_geoid { get; set; }
        /// <summary>
        /// GGA fix quality (4 = FIX, 5 = Float, 15/16 = preliminary). 9999 marks a value already
        /// shown on the status label.
        /// </summary>
        public int Quality { get; set; }
        public int Sats { get; set; }
        public DateTime GpsTime { get; set; }
        public bool IsGpsValid { get; set; }

        // RMC
        public string DateRmc { get; set; }
        public DateTime RmcTime { get; set; }
        public bool IsRmcValid { get; set; }

        // GST: ошибки определения координат, м
        public double LatitudeError { get; set; }
        public double LongitudeError { get; set; }
        public double HeightError { get; set; }
        public DateTime GstTime { get; set; }
        public bool IsGstValid { get; set; }

        // Батарея приемника, %
        public double BatteryLevel { get; set; }
        public DateTime BatTime { get; set; }
        public bool IsBatValid { get; set; }

        // INS / SLANTAPA: положение с учетом наклона вехи
        public double Latitude_imu { get; set; }
        public double Longitude_imu { get; set; }
        public double Altitude_imu { get; set; }
        /// <summary>
        /// Pitch, roll and yaw are in radians; the tilt angle and direction are in degrees.
        /// </summary>
        public double pitch_imu { get; set; }
        public double roll_imu { get; set; }
        public double yaw_imu { get; set; }
        public double TiltAngleDeg_imu { get; set; }
        public double TiltDirectionDeg_imu { get; set; }
        /// <summary>
        /// 4 when the INS/SLANTAPA message carries a valid solution, otherwise 0.
        /// </summary>
        public int Quality_imu { get; set; }
        public DateTime ImuTime { get; set; }
        public bool IsImuValid { get; set; }

        // Местные координаты (выбранная СК)
        public double LocalX { get; set; }
        public double LocalY { get; set; }
        public double LocalZ { get; set; }

        // Лазерный дальномер
        public double Dist { get; set; }
        /// <summary>
        /// The laser hit point; null until a laser result has been turned into a point.
        /// </summary>
        public double? Latitude_laser { get; set; }
        public double? Longitude_laser { get; set; }
        public double? Altitude_laser { get; set; }
        public DateTime LaserTime { get; set; }
        public bool IsLaserValid { get; set; }

        /// <summary>
        /// Clears the laser point, so each computed point is handed on only once. Dist is kept.
        /// </summary>
        public void ResetLaserData()
        {
            Latitude_laser = null;
            Longitude_laser = null;
            Altitude_laser = null;
            LaserTime = default(DateTime);
            IsLaserValid = false;
        }
    }
}
