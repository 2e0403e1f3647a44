/*
 * Plain data holders with no behaviour, one per message kind named in the summaries, filled by
 * callers field by field. The two residual classes share GridPoint as their element type, and
 * GridPoint carries both latitude/longitude and northing/easting residuals, so either container
 * can hold either pair. ProjectionParameters merges several message variants into one class, so
 * fields belonging to another variant simply stay at their default of zero.
 */
using System.Collections.Generic;

namespace TelteVio.Devices
{
    /// <summary>
    /// Ellipsoidal Grid Residuals (Message 1023)
    /// </summary>
    public class EllipsoidalGridResiduals
    {
        /// <summary>
        /// Nothing here checks this number against the message named in the summary, so the class
        /// does not enforce which message it holds.
        /// </summary>
        public int MessageNumber { get; set; }
        public int SystemId { get; set; }
        /// <summary>
        /// These flags are independent of Points; nothing links them to which residual fields of
        /// each GridPoint are filled.
        /// </summary>
        public bool HasHorizontalShifts { get; set; }
        public bool HasVerticalShifts { get; set; }

        public double OriginLatitude { get; set; }
        public double OriginLongitude { get; set; }
        public double ExtensionLatitude { get; set; }
        public double ExtensionLongitude { get; set; }

        public double MeanLatitudeOffset { get; set; }
        public double MeanLongitudeOffset { get; set; }
        public double MeanHeightOffset { get; set; }

        /// <summary>
        /// Starts as an empty list so callers can Add without a null check, but the public setter
        /// can replace it, even with null.
        /// </summary>
        public List<GridPoint> Points { get; set; } = new List<GridPoint>();

        public int HorizontalInterpolationMethod { get; set; }
        public int VerticalInterpolationMethod { get; set; }
        public int HorizontalGridQuality { get; set; }
        public int VerticalGridQuality { get; set; }
        /// <summary>
        /// None of these integer fields is range-checked or validated here.
        /// </summary>
        public int ModifiedJulianDay { get; set; }
    }

    /// <summary>
    /// Plane Grid Residuals (Message 1024)
    /// </summary>
    public class PlaneGridResiduals
    {
        public int MessageNumber { get; set; }
        public int SystemId { get; set; }
        public bool HasHorizontalShifts { get; set; }
        public bool HasVerticalShifts { get; set; }

        public double OriginNorthing { get; set; }
        public double OriginEasting { get; set; }
        public double ExtensionNorthing { get; set; }
        public double ExtensionEasting { get; set; }

        public double MeanNorthingOffset { get; set; }
        public double MeanEastingOffset { get; set; }
        public double MeanHeightOffset { get; set; }

        /// <summary>
        /// Uses the same GridPoint type as the ellipsoidal class, so its latitude and longitude
        /// residuals stay available even in this plane container.
        /// </summary>
        public List<GridPoint> Points { get; set; } = new List<GridPoint>();

        public int HorizontalInterpolationMethod { get; set; }
        public int VerticalInterpolationMethod { get; set; }
        public int HorizontalGridQuality { get; set; }
        public int VerticalGridQuality { get; set; }
        public int ModifiedJulianDay { get; set; }
    }

    /// <summary>
    /// Grid point with coordinate residuals
    /// </summary>
    public class GridPoint
    {
        /// <summary>
        /// Every residual defaults to 0.0, so an unset residual cannot be told apart from a true
        /// zero.
        /// </summary>
        public double LatitudeResidual { get; set; }
        public double LongitudeResidual { get; set; }
        public double HeightResidual { get; set; }
        public double NorthingResidual { get; set; }
        public double EastingResidual { get; set; }
    }

    /// <summary>
    /// Map Grid Projection Parameters (Messages 1025-1027)
    /// </summary>
    public class ProjectionParameters
    {
        public int MessageNumber { get; set; }
        public int SystemId { get; set; }
        /// <summary>
        /// A plain int with no check against the variant-specific fields below.
        /// </summary>
        public int ProjectionType { get; set; }

        // Common parameters
        public double OriginLatitude { get; set; }
        public double OriginLongitude { get; set; }
        public double ScaleFactor { get; set; }
        public double FalseEasting { get; set; }
        public double FalseNorthing { get; set; }

        // Message 1026 specific
        public double StandardParallel1 { get; set; }
        public double StandardParallel2 { get; set; }

        // Message 1027 specific
        public int RectificationFlag { get; set; }
        public double AzimuthInitialLine { get; set; }
        public double RectifiedGridAngle { get; set; }
    }
}
