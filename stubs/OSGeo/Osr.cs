// Stands in for OSGeo.OSR (GDAL's spatial reference bindings, native GDAL/PROJ, not served here):
// the members the program calls, with GDAL 3 return codes (0 = OGRERR_NONE) and GDAL 3 axis order
// (EPSG:4326 and SetGeogCS systems take (lat, lon); PROJ strings and WKT1 without AXIS take (lon, lat)
// or (E, N)). The maths is ProjNET's (ProjCrs.cs).
using System;

namespace OSGeo.OSR
{
    public class SpatialReference : IDisposable
    {
        private const int OGRERR_NONE = 0;
        private const int OGRERR_CORRUPT_DATA = 5;
        private const int OGRERR_UNSUPPORTED_SRS = 7;

        internal ProjCrs Crs;

        public SpatialReference(string wkt)
        {
            if (!string.IsNullOrEmpty(wkt) && ImportFromWkt(ref wkt) != OGRERR_NONE)
                throw new ApplicationException("Cannot import WKT: " + wkt);
        }

        /// <summary>
        /// Only "WGS84" is accepted here, while GDAL also takes names such as "WGS72", "NAD27",
        /// "NAD83" and "EPSG:n".
        /// </summary>
        public int SetWellKnownGeogCS(string name)
        {
            if (!string.Equals(name, "WGS84", StringComparison.OrdinalIgnoreCase))
                return OGRERR_UNSUPPORTED_SRS;
            Crs = ProjCrs.Wgs84(true);
            return OGRERR_NONE;
        }

        public int ImportFromEPSG(int arg)
        {
            ProjCrs crs = ProjCrs.FromEpsg(arg, true);
            if (crs == null)
                return OGRERR_UNSUPPORTED_SRS;
            Crs = crs;
            return OGRERR_NONE;
        }

        public int ImportFromWkt(ref string ppszInput)
        {
            try
            {
                Crs = ProjCrs.FromWkt(ppszInput);
                return OGRERR_NONE;
            }
            catch (Exception)
            {
                return OGRERR_CORRUPT_DATA;
            }
        }

        public int ImportFromProj4(string ppszProj4)
        {
            try
            {
                Crs = ProjCrs.FromProj4(ppszProj4);
                return OGRERR_NONE;
            }
            catch (Exception)
            {
                return OGRERR_CORRUPT_DATA;
            }
        }

        /// <summary>"EPSG:n", a PROJ string or WKT.</summary>
        public int SetFromUserInput(string name)
        {
            // Only "EPSG:n", PROJ strings and WKT are read here; anything else goes to the WKT
            // reader, while GDAL also takes well-known names, URNs and file names.
            string text = (name ?? "").Trim();
            if (text.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase))
                return int.TryParse(text.Substring(5), out int code) ? ImportFromEPSG(code) : OGRERR_CORRUPT_DATA;
            if (text.StartsWith("+") || text.Contains("+proj="))
                return ImportFromProj4(text);
            return ImportFromWkt(ref text);
        }

        public int SetGeogCS(string pszGeogName, string pszDatumName, string pszEllipsoidName, double dfSemiMajor,
            double dfInvFlattening, string pszPMName, double dfPMOffset, string pszUnits, double dfConvertToRadians)
        {
            Crs = ProjCrs.FromGeogCS(pszGeogName, pszDatumName, pszEllipsoidName, dfSemiMajor, dfInvFlattening,
                pszPMName, dfPMOffset, pszUnits, dfConvertToRadians);
            return OGRERR_NONE;
        }

        /// <summary>Transverse Mercator on the current geographic system (WGS84 when there is none).</summary>
        public int SetTM(double clat, double clong, double scale, double fe, double fn)
        {
            Crs = (Crs ?? ProjCrs.Wgs84(true)).WithTransverseMercator(clat, clong, scale, fe, fn);
            return OGRERR_NONE;
        }

        /// <summary>Heights always pass through TransformPoint here, so there is nothing to promote.</summary>
        public int PromoteTo3D(string name)
        {
            return OGRERR_NONE;
        }

        public SpatialReference Clone()
        {
            return new SpatialReference("") { Crs = Crs };
        }

        public string GetName()
        {
            return Crs?.Cs.Name;
        }

        /// <summary>
        /// simplify is ignored here, while GDAL uses it to write a simplified WKT.
        /// </summary>
        public int ExportToPrettyWkt(out string argout, int simplify)
        {
            argout = Crs?.Cs.WKT ?? "";
            return OGRERR_NONE;
        }

        /// <summary>WKT1 whatever the options ask for; this stand-in reads it back.</summary>
        public int ExportToWkt(out string argout, string[] options)
        {
            argout = Crs?.Cs.WKT ?? "";
            return OGRERR_NONE;
        }

        /// <summary>
        /// Empty here, while GDAL's Dispose frees the native spatial reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CoordinateTransformationOptions
    {
    }

    public class CoordinateTransformation : IDisposable
    {
        private readonly ProjCrs _source;
        private readonly ProjCrs _target;
        private readonly ProjTransform _transform;

        public CoordinateTransformation(SpatialReference src, SpatialReference dst)
            : this(src, dst, null)
        {
        }

        /// <summary>
        /// options is ignored here, while GDAL applies it to choose the transformation.
        /// </summary>
        public CoordinateTransformation(SpatialReference src, SpatialReference dst, CoordinateTransformationOptions options)
        {
            if (src?.Crs == null || dst?.Crs == null)
                throw new ApplicationException("Cannot create coordinate transformation: empty spatial reference.");
            _source = src.Crs;
            _target = dst.Crs;
            _transform = new ProjTransform(_source, _target);
        }

        /// <summary>inout is {x, y[, z]} in the source axis order and is overwritten in the target order.</summary>
        public void TransformPoint(double[] inout)
        {
            double z = inout.Length > 2 ? inout[2] : 0;
            double[] result = new double[3];
            TransformPoint(result, inout[0], inout[1], z);
            inout[0] = result[0];
            inout[1] = result[1];
            if (inout.Length > 2)
                inout[2] = result[2];
        }

        public void TransformPoint(double[] argout, double x, double y, double z)
        {
            if (_source.NorthFirst)
            {
                double t = x;
                x = y;
                y = t;
            }

            _transform.Transform(ref x, ref y, ref z);

            if (_target.NorthFirst)
            {
                double t = x;
                x = y;
                y = t;
            }
            argout[0] = x;
            argout[1] = y;
            argout[2] = z;
        }

        public void Dispose()
        {
        }
    }
}
