using System.Collections.Generic;

namespace TelteVio
{
    /// <summary>
    /// Линейные объекты окна модели AutoCAD (вершины каждого объекта) для выноса ближайшей линии.
    /// </summary>
    public class LinearObjectsCache
    {
        // Replaced as a whole by UpdateCache, so a reader on another thread always sees one
        // complete list.
        private List<List<double[]>> _objects = new List<List<double[]>>();

        public void UpdateCache(List<List<double[]>> objects)
        {
            _objects = objects;
        }

        public int GetObjectsCount()
        {
            return _objects.Count;
        }

        /// <summary>
        /// The cached objects, read by NearestLinearObjectFinder.
        /// </summary>
        public List<List<double[]>> GetObjects()
        {
            return _objects;
        }
    }
}
