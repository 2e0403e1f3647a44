/*
 * Holds one point's coordinates, description and group name, which CreateMultipleCogoPointsCommand
 * reads when it creates points.
 */
namespace TelteVio.AutoCAD
{
     public class CogoPointData
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string Description { get; set; }
        public string PointGroupName { get; set; }
        public string RawDescription { get; set; }
        public int PointNumber { get; set; }

        public CogoPointData() { }

        /// <summary>
        /// RawDescription and PointNumber are not set here and keep their defaults, null and 0.
        /// </summary>
        public CogoPointData(double x, double y, double z, string description, string pointGroupName = null)
        {
            X = x;
            Y = y;
            Z = z;   
            Description = description;
            PointGroupName = pointGroupName;
        }
    }
}
