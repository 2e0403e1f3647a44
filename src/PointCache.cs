using System.Collections.Generic;

namespace TelteVio
{
    /// <summary>
    /// Точки окна модели AutoCAD для выноса ближайшей точки (checkBox5).
    /// </summary>
    public class PointCache
    {
        // Replaced as a whole by UpdateCache, so a reader on another thread always sees one
        // complete list.
        private List<double[]> _points = new List<double[]>();

        public void UpdateCache(List<double[]> points)
        {
            _points = points;
        }

        /// <summary>
        /// Returns the cached point nearest in plan to p (X, Y), or null when the cache is empty.
        /// </summary>
        public double[] FindNearestPoint(double[] p)
        {
            var points = _points;
            double[] nearest = null;
            double minDistance = double.MaxValue;

            foreach (var point in points)
            {
                double distance = GeoCalc.HorizontalDistance(p, point);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearest = point;
                }
            }

            return nearest;
        }
    }
}
