namespace TelteVio
{
    /// <summary>
    /// Поиск ближайшей точки на линейных объектах кэша.
    /// </summary>
    public class NearestLinearObjectFinder
    {
        private readonly LinearObjectsCache _cache;
        private readonly GeoCalc _geoCalc;

        public NearestLinearObjectFinder(LinearObjectsCache cache, GeoCalc geoCalc)
        {
            _cache = cache;
            _geoCalc = geoCalc;
        }

        /// <summary>
        /// Checks every segment between consecutive vertices of every cached object with
        /// GeoCalc.FindNearestPointOnSegment and returns the smallest plan distance with its point
        /// (height interpolated along the segment). With no segment in the cache it returns
        /// (0, null). A zero-length segment gives NaN there and is never chosen.
        /// </summary>
        public (double distance, double[] nearestPoint) FindNearest(double[] p)
        {
            double minDistance = double.MaxValue;
            double[] nearestPoint = null;

            foreach (var vertices in _cache.GetObjects())
            {
                for (int i = 0; i < vertices.Count - 1; i++)
                {
                    var (distance, point) = _geoCalc.FindNearestPointOnSegment(p, vertices[i], vertices[i + 1]);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestPoint = point;
                    }
                }
            }

            return nearestPoint != null ? (minDistance, nearestPoint) : (0, null);
        }
    }
}
