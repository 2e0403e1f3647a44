using System.Collections.Generic;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Результат выбора объекта в AutoCAD
    /// </summary>
    public class SelectObjectResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// "Line", "LWPolyline", "Polyline", "3DPolyline", "Multiline", or "Unknown" when nothing
        /// usable was selected.
        /// </summary>
        public string ObjectType { get; set; }
        /// <summary>
        /// One X,Y,Z array per vertex.
        /// </summary>
        public List<double[]> Coordinates { get; set; }
    }
}
