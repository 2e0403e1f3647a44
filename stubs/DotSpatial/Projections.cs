// Stands in for DotSpatial.Projections (not served here): ProjectionInfo from a PROJ string or
// EPSG 4326, and Reproject.ReprojectPoints. As in DotSpatial, points are always (x, y) = (lon, lat)
// in degrees or (E, N) in metres. The maths is ProjNET's, through the OSGeo.OSR stand-in's reader.
using System;
using OSGeo.OSR;

namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        internal ProjCrs Crs;

        public static ProjectionInfo FromProj4String(string proj4String)
        {
            return new ProjectionInfo { Crs = ProjCrs.FromProj4(proj4String) };
        }

        public static ProjectionInfo FromEpsgCode(int epsgCode)
        {
            ProjCrs crs = ProjCrs.FromEpsg(epsgCode, false);
            if (crs == null)
                throw new ArgumentOutOfRangeException(nameof(epsgCode), "Unknown EPSG code " + epsgCode);
            return new ProjectionInfo { Crs = crs };
        }
    }

    public static class Reproject
    {
        /// <summary>Changes xy (x, y pairs) and z (may be null) in place for count points from startIndex.</summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest,
            int startIndex, int numPoints)
        {
            var transform = new ProjTransform(source.Crs, dest.Crs);
            for (int i = startIndex; i < startIndex + numPoints; i++)
            {
                double x = xy[2 * i];
                double y = xy[2 * i + 1];
                double h = z != null ? z[i] : 0;
                transform.Transform(ref x, ref y, ref h);
                xy[2 * i] = x;
                xy[2 * i + 1] = y;
                if (z != null)
                    z[i] = h;
            }
        }
    }
}
