namespace TelteVio
{
    /// <summary>
    /// A point known in both geodetic and local coordinates, used to fit a transformation; the Use
    /// flags select which components take part.
    /// </summary>
    public class ControlPoint
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double LocalX { get; set; }
        public double LocalY { get; set; }
        public double LocalZ { get; set; }
        public bool IsOutlier { get; set; }

        public double CorrectionX { get; set; }  // Поправка по X (dX)
        public double CorrectionY { get; set; }  // Поправка по Y (dY)
        public double CorrectionZ { get; set; }  // Поправка по Z (dZ)

        public double CorrectedX => LocalX + CorrectionX;    // Исправленная координата X
        public double CorrectedY => LocalY + CorrectionY;    // Исправленная координата Y  
        public double CorrectedZ => LocalZ + CorrectionZ;    // Исправленная координата Z

        public double CalculatedX { get; set; }
        public double CalculatedY { get; set; }
        public double CalculatedZ { get; set; }

        /// <summary>
        /// Correction is given minus computed; for LocalX 100.000 and CalculatedX 99.980 it is
        /// 0.020. CalculatedX/Y/Z must be set first.
        /// </summary>
        public void UpdateCorrections()
        {
            // Поправка = разница между заданными и вычисленными координатами
            CorrectionX = LocalX - CalculatedX;
            CorrectionY = LocalY - CalculatedY;
            CorrectionZ = LocalZ - CalculatedZ;
        }

        /// <summary>
        /// The XY and Z flags allow a point to serve in plan only or in height only.
        /// </summary>
        public bool UseInCalculation { get; set; } = true;  // Используется ли точка в расчетах

        public bool UseInXY { get; set; } = true;    // Использовать в расчетах XY
        public bool UseInZ { get; set; } = true;     // Использовать в расчетах Z
    }
}
