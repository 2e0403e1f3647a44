using System;
using System.Globalization;

namespace TelteVio
{
    /// <summary>
    /// Разбор лога SLANTAPA приемника Unicore (положение острия вехи с учетом наклона).
    /// Формат: #SLANTAPA,&lt;заголовок&gt;;lat,lon,hgt,slant angle,slant azimuth,valid flag,lat std,lon std,hgt std*crc
    /// Latitude and longitude are decimal degrees, height and the std values metres, the angles
    /// degrees. The checksum is not verified.
    /// </summary>
    public class SlantapParser
    {
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public double Height { get; private set; }
        public double SlantAngle { get; private set; }
        public double SlantAzimuth { get; private set; }
        public double LatStd { get; private set; }
        public double LonStd { get; private set; }
        public double HgtStd { get; private set; }

        /// <summary>
        /// True when the valid flag of the log is nonzero (the receiver has a tilt solution).
        /// </summary>
        public bool IsDataValid { get; private set; }

        /// <summary>
        /// Returns false when the line has no header separator ';' or fewer than 9 data fields, or
        /// a field is not a number.
        /// </summary>
        public bool Parse(string message)
        {
            IsDataValid = false;

            if (string.IsNullOrWhiteSpace(message))
                return false;

            // Убираем контрольную сумму после '*'
            int checksumPos = message.LastIndexOf('*');
            if (checksumPos > 0)
            {
                message = message.Substring(0, checksumPos);
            }

            // Заголовок отделен от данных символом ';'
            int headerEnd = message.IndexOf(';');
            if (headerEnd < 0)
                return false;

            string[] parts = message.Substring(headerEnd + 1).Split(',');
            if (parts.Length < 9)
                return false;

            double[] values = new double[9];
            for (int i = 0; i < 9; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            }

            Latitude = values[0];
            Longitude = values[1];
            Height = values[2];
            SlantAngle = values[3];
            SlantAzimuth = values[4];
            IsDataValid = values[5] != 0;
            LatStd = values[6];
            LonStd = values[7];
            HgtStd = values[8];

            return true;
        }
    }
}
