// Part of the stand-in for GDAL's OSGeo.OSR (and the base of the DotSpatial.Projections stand-in):
// a coordinate reference system held as a ProjNET coordinate system, read from the PROJ strings,
// EPSG codes and WKT1 that the program writes and reads. The maths is ProjNET's.
using System;
using System.Collections.Generic;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace OSGeo.OSR
{
    internal sealed class ProjCrs
    {
        private static readonly CoordinateSystemFactory Factory = new CoordinateSystemFactory();

        private ProjCrs(CoordinateSystem cs, bool northFirst)
        {
            Cs = cs;
            NorthFirst = northFirst;
        }

        /// <summary>ProjNET's view of the system; ProjNET always takes (lon, lat) or (E, N).</summary>
        public CoordinateSystem Cs { get; }

        /// <summary>True when points are given as (lat, lon) or (N, E), as GDAL 3 orders EPSG:4326.</summary>
        public bool NorthFirst { get; }

        public GeographicCoordinateSystem Geographic =>
            Cs as GeographicCoordinateSystem ?? ((ProjectedCoordinateSystem)Cs).GeographicCoordinateSystem;

        public bool IsProjected => Cs is ProjectedCoordinateSystem;

        /// <summary>
        /// Whether the datum is tied to WGS84 (TOWGS84 given, or WGS84 itself). As PROJ does, a datum
        /// shift is made only between two tied datums; otherwise latitude and longitude pass unchanged.
        /// </summary>
        public bool HasWgs84Link
        {
            get
            {
                HorizontalDatum datum = Geographic.HorizontalDatum;
                if (datum.Wgs84Parameters != null)
                    return true;
                string name = (datum.Name ?? "").Replace("_", "").Replace(" ", "").ToUpperInvariant();
                return name == "WGS84" || name == "WGS1984" || name == "DWGS1984" || name == "WORLDGEODETICSYSTEM1984";
            }
        }

        public static ProjCrs Wgs84(bool northFirst)
        {
            return new ProjCrs(GeographicCoordinateSystem.WGS84, northFirst);
        }

        /// <summary>EPSG codes known here: 4326 only. Null for any other code.</summary>
        public static ProjCrs FromEpsg(int code, bool northFirst)
        {
            return code == 4326 ? Wgs84(northFirst) : null;
        }

        /// <summary>WKT1 through ProjNET; the axis order is the one the WKT gives (ProjNET's default when absent).</summary>
        public static ProjCrs FromWkt(string wkt)
        {
            CoordinateSystem cs = Factory.CreateFromWkt(wkt);
            // GDAL also reads geocentric, vertical and compound WKT; here any system other than
            // GEOGCS or PROJCS is refused.
            if (!(cs is GeographicCoordinateSystem) && !(cs is ProjectedCoordinateSystem))
                throw new NotSupportedException("Only GEOGCS and PROJCS are supported.");
            AxisOrientationEnum first = cs.GetAxis(0).Orientation;
            return new ProjCrs(cs, first == AxisOrientationEnum.North || first == AxisOrientationEnum.South);
        }

        /// <summary>A geographic system (lat, lon) as OSR SetGeogCS makes it. invFlattening 0 is a sphere.</summary>
        public static ProjCrs FromGeogCS(string geogName, string datumName, string ellipsoidName,
            double semiMajor, double invFlattening, string pmName, double pmOffset, string angularUnits, double convertToRadians)
        {
            Ellipsoid ellipsoid = invFlattening == 0
                ? Factory.CreateEllipsoid(ellipsoidName, semiMajor, semiMajor, LinearUnit.Metre)
                : Factory.CreateFlattenedSphere(ellipsoidName, semiMajor, invFlattening, LinearUnit.Metre);
            HorizontalDatum datum = Factory.CreateHorizontalDatum(datumName, DatumType.HD_Geocentric, ellipsoid, null);
            var unit = new AngularUnit(convertToRadians);
            PrimeMeridian pm = Factory.CreatePrimeMeridian(pmName, unit, pmOffset);
            GeographicCoordinateSystem gcs = Factory.CreateGeographicCoordinateSystem(geogName, unit, datum, pm,
                new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
            return new ProjCrs(gcs, true);
        }

        /// <summary>This system's geographic base with a Transverse Mercator on it (OSR SetTM).</summary>
        public ProjCrs WithTransverseMercator(double centerLat, double centerLong, double scale, double falseEasting, double falseNorthing)
        {
            var parameters = new List<ProjectionParameter>
            {
                new ProjectionParameter("latitude_of_origin", centerLat),
                new ProjectionParameter("central_meridian", centerLong),
                new ProjectionParameter("scale_factor", scale),
                new ProjectionParameter("false_easting", falseEasting),
                new ProjectionParameter("false_northing", falseNorthing),
            };
            // OSR SetTM changes its SpatialReference in place; here a new ProjCrs is returned and
            // this one is left as it was, and the result is always (E, N) whatever this one's
            // order.
            return new ProjCrs(Project(Geographic, "Transverse_Mercator", parameters, "unnamed"), false);
        }

        /// <summary>
        /// Reads a PROJ string: +proj=tmerc|utm|longlat|lcc|omerc, +lat_0 +lon_0 +k|+k_0 +x_0 +y_0,
        /// +zone +south, +lat_1 +lat_2, +lonc +alpha +gamma, +ellps=krass|WGS84|GRS80 or +a with +rf|+b,
        /// +datum=WGS84, +towgs84 (3 or 7 values), +units=m. Other terms are ignored, as PROJ does.
        /// Throws FormatException or NotSupportedException on what it cannot read.
        /// </summary>
        public static ProjCrs FromProj4(string proj4)
        {
            var terms = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string token in proj4.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string term = token.TrimStart('+');
                int eq = term.IndexOf('=');
                string key = eq < 0 ? term : term.Substring(0, eq);
                if (key.Length > 0 && !terms.ContainsKey(key))
                    terms[key] = eq < 0 ? "" : term.Substring(eq + 1);
            }

            if (!terms.TryGetValue("proj", out string proj))
                throw new FormatException("No +proj term.");
            // PROJ also takes units such as ft, us-ft or km and converts them; here any unit but m
            // throws, and the match is case-sensitive.
            if (terms.TryGetValue("units", out string units) && units != "m")
                throw new NotSupportedException("Only +units=m is supported.");

            GeographicCoordinateSystem gcs = ReadGeographic(terms);
            var parameters = new List<ProjectionParameter>();
            string projection;
            switch (proj)
            {
                case "longlat":
                case "latlong":
                case "lonlat":
                case "latlon":
                    return new ProjCrs(gcs, false);

                case "tmerc":
                    projection = "Transverse_Mercator";
                    parameters.Add(new ProjectionParameter("latitude_of_origin", Number(terms, "lat_0", 0)));
                    parameters.Add(new ProjectionParameter("central_meridian", Number(terms, "lon_0", 0)));
                    parameters.Add(new ProjectionParameter("scale_factor", Number(terms, "k_0", Number(terms, "k", 1))));
                    parameters.Add(new ProjectionParameter("false_easting", Number(terms, "x_0", 0)));
                    parameters.Add(new ProjectionParameter("false_northing", Number(terms, "y_0", 0)));
                    break;

                case "utm":
                    projection = "Transverse_Mercator";
                    double zone = terms.ContainsKey("zone")
                        ? Number(terms, "zone", 0)
                        : Math.Floor((Number(terms, "lon_0", 0) + 180) / 6) + 1;
                    parameters.Add(new ProjectionParameter("latitude_of_origin", 0));
                    parameters.Add(new ProjectionParameter("central_meridian", zone * 6 - 183));
                    parameters.Add(new ProjectionParameter("scale_factor", 0.9996));
                    parameters.Add(new ProjectionParameter("false_easting", 500000));
                    parameters.Add(new ProjectionParameter("false_northing", terms.ContainsKey("south") ? 10000000 : 0));
                    break;

                case "lcc":
                    projection = "Lambert_Conformal_Conic_2SP";
                    double lat1 = Number(terms, "lat_1", 0);
                    parameters.Add(new ProjectionParameter("standard_parallel_1", lat1));
                    parameters.Add(new ProjectionParameter("standard_parallel_2", Number(terms, "lat_2", lat1)));
                    parameters.Add(new ProjectionParameter("latitude_of_origin", Number(terms, "lat_0", 0)));
                    parameters.Add(new ProjectionParameter("central_meridian", Number(terms, "lon_0", 0)));
                    parameters.Add(new ProjectionParameter("false_easting", Number(terms, "x_0", 0)));
                    parameters.Add(new ProjectionParameter("false_northing", Number(terms, "y_0", 0)));
                    break;

                case "omerc":
                    projection = "Hotine_Oblique_Mercator_Azimuth_Center";
                    double alpha = Number(terms, "alpha", 0);
                    parameters.Add(new ProjectionParameter("latitude_of_center", Number(terms, "lat_0", 0)));
                    parameters.Add(new ProjectionParameter("longitude_of_center", Number(terms, "lonc", 0)));
                    parameters.Add(new ProjectionParameter("azimuth", alpha));
                    parameters.Add(new ProjectionParameter("rectified_grid_angle", Number(terms, "gamma", alpha)));
                    parameters.Add(new ProjectionParameter("scale_factor", Number(terms, "k_0", Number(terms, "k", 1))));
                    parameters.Add(new ProjectionParameter("false_easting", Number(terms, "x_0", 0)));
                    parameters.Add(new ProjectionParameter("false_northing", Number(terms, "y_0", 0)));
                    break;

                default:
                    throw new NotSupportedException("+proj=" + proj + " is not supported.");
            }
            return new ProjCrs(Project(gcs, projection, parameters, "unknown"), false);
        }

        private static GeographicCoordinateSystem ReadGeographic(Dictionary<string, string> terms)
        {
            // Of the +datum names only WGS84 is recognised; PROJ also knows names such as NAD83 or
            // NAD27, which here fall back to the default ellipsoid with no WGS84 link, so
            // ProjTransform makes no datum shift for them.
            bool datumWgs84 = terms.TryGetValue("datum", out string datumName) && datumName.Equals("WGS84", StringComparison.OrdinalIgnoreCase);

            Ellipsoid ellipsoid;
            if (terms.ContainsKey("a"))
            {
                double a = Number(terms, "a", 0);
                if (terms.ContainsKey("rf"))
                    ellipsoid = Factory.CreateFlattenedSphere("unknown", a, Number(terms, "rf", 0), LinearUnit.Metre);
                else
                    ellipsoid = Factory.CreateEllipsoid("unknown", a, Number(terms, "b", a), LinearUnit.Metre);
            }
            else
            {
                string ellps = terms.TryGetValue("ellps", out string e) ? e : (datumWgs84 ? "WGS84" : "GRS80");
                switch (ellps)
                {
                    case "krass":
                        ellipsoid = Factory.CreateFlattenedSphere("Krassowsky 1940", 6378245.0, 298.3, LinearUnit.Metre);
                        break;
                    case "WGS84":
                        ellipsoid = Ellipsoid.WGS84;
                        break;
                    case "GRS80":
                        ellipsoid = Ellipsoid.GRS80;
                        break;
                    default:
                        // PROJ knows many more ellipsoid names, such as bessel, clrk66 or intl;
                        // only krass, WGS84 and GRS80 are built here, and any other throws.
                        throw new NotSupportedException("+ellps=" + ellps + " is not supported.");
                }
            }

            Wgs84ConversionInfo toWgs84 = null;
            if (terms.TryGetValue("towgs84", out string towgs84))
            {
                string[] parts = towgs84.Split(',');
                if (parts.Length != 3 && parts.Length != 7)
                    throw new FormatException("+towgs84 needs 3 or 7 values.");
                var v = new double[7];
                for (int i = 0; i < parts.Length; i++)
                    v[i] = double.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
                toWgs84 = new Wgs84ConversionInfo(v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
            }
            else if (datumWgs84)
            {
                toWgs84 = new Wgs84ConversionInfo();
            }

            HorizontalDatum datum = Factory.CreateHorizontalDatum(datumWgs84 ? "WGS_1984" : "unknown",
                DatumType.HD_Geocentric, ellipsoid, toWgs84);
            return Factory.CreateGeographicCoordinateSystem("unknown", AngularUnit.Degrees, datum, PrimeMeridian.Greenwich,
                new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
        }

        private static ProjectedCoordinateSystem Project(GeographicCoordinateSystem gcs, string projection,
            List<ProjectionParameter> parameters, string name)
        {
            IProjection p = Factory.CreateProjection(projection, projection, parameters);
            return Factory.CreateProjectedCoordinateSystem(name, gcs, p, LinearUnit.Metre,
                new AxisInfo("Easting", AxisOrientationEnum.East), new AxisInfo("Northing", AxisOrientationEnum.North));
        }

        private static double Number(Dictionary<string, string> terms, string key, double fallback)
        {
            return terms.TryGetValue(key, out string value)
                ? double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture)
                : fallback;
        }
    }

    /// <summary>
    /// Source to target in ProjNET order ((lon, lat) or (E, N), height in metres): unproject, datum
    /// shift through geocentric coordinates when both datums are tied to WGS84, project.
    /// </summary>
    internal sealed class ProjTransform
    {
        private readonly List<MathTransform> _steps = new List<MathTransform>();

        public ProjTransform(ProjCrs source, ProjCrs target)
        {
            var factory = new CoordinateTransformationFactory();
            if (source.IsProjected)
                _steps.Add(factory.CreateFromCoordinateSystems(source.Cs, source.Geographic).MathTransform);
            if (source.HasWgs84Link && target.HasWgs84Link)
                _steps.Add(factory.CreateFromCoordinateSystems(source.Geographic, target.Geographic).MathTransform);
            if (target.IsProjected)
                _steps.Add(factory.CreateFromCoordinateSystems(target.Geographic, target.Cs).MathTransform);
        }

        public void Transform(ref double x, ref double y, ref double z)
        {
            foreach (MathTransform step in _steps)
                step.Transform(ref x, ref y, ref z);
        }
    }
}
