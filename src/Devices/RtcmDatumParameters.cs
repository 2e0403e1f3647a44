/*
 * Plain holders for the transformation parameters that RtcmParser decodes from RTCM 1021 and 1022
 * messages. The parser stores scaled values: origins and extensions are raw counts times 2,
 * translations are metres (raw × 0.001), rotations are raw × 0.00002, scale is raw × 0.00001, and
 * each semi-axis is a fixed base plus raw × 0.001 m.
 */
using System.Collections.Generic;

namespace TelteVio.Devices
{
    // ─── RTCM Message Structures ───

    public class HelmertParameters
    {
        /// <summary>
        /// The 1021 decoder skips the name bytes and sets neither MessageNumber nor
        /// ExpectedMessages, so these keep their defaults in HelmertParameters; only the numeric
        /// fields are filled.
        /// </summary>
        public int MessageNumber { get; set; }
        public string SourceName { get; set; }
        public string TargetName { get; set; }

        public int SystemId { get; set; }
        public int UtilizedMessagesMask { get; set; }
        public int PlateNumber { get; set; }
        public int ComputationIndicator { get; set; }
        public int HeightIndicator { get; set; }

        public double OriginLatitude { get; set; }
        public double OriginLongitude { get; set; }
        public double ExtensionLatitude { get; set; }
        public double ExtensionLongitude { get; set; }

        public double DeltaX { get; set; }
        public double DeltaY { get; set; }
        public double DeltaZ { get; set; }
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double ScaleCorrection { get; set; }

        public double SourceSemiMajorAxis { get; set; }
        public double SourceSemiMinorAxis { get; set; }
        public double TargetSemiMajorAxis { get; set; }
        public double TargetSemiMinorAxis { get; set; }

        public int HorizontalQuality { get; set; }
        public int VerticalQuality { get; set; }

        /// <summary>
        /// Initialised empty, so consumers can enumerate it without a null check.
        /// </summary>
        public List<int> ExpectedMessages { get; set; } = new List<int>();
    }

    public class MolodenskiBadekasParameters
    {
        public int MessageNumber { get; set; }
        public string SourceName { get; set; }
        public string TargetName { get; set; }

        public int SystemId { get; set; }
        public int UtilizedMessagesMask { get; set; }
        public int PlateNumber { get; set; }
        public int ComputationIndicator { get; set; }
        public int HeightIndicator { get; set; }

        public double OriginLatitude { get; set; }
        public double OriginLongitude { get; set; }
        public double ExtensionLatitude { get; set; }
        public double ExtensionLongitude { get; set; }

        public double DeltaX { get; set; }
        public double DeltaY { get; set; }
        public double DeltaZ { get; set; }
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double ScaleCorrection { get; set; }

        /// <summary>
        /// Rotation point of the Molodenski-Badekas model, decoded from 35-bit signed fields times
        /// 0.001.
        /// </summary>
        public double RotationPointX { get; set; }
        public double RotationPointY { get; set; }
        public double RotationPointZ { get; set; }

        public double SourceSemiMajorAxis { get; set; }
        public double SourceSemiMinorAxis { get; set; }
        public double TargetSemiMajorAxis { get; set; }
        public double TargetSemiMinorAxis { get; set; }

        public int HorizontalQuality { get; set; }
        public int VerticalQuality { get; set; }

        /// <summary>
        /// Filled by the 1022 decoder from the low five bits of the utilized-messages mask, listing
        /// whichever of the numbers 1023 to 1027 the mask flags.
        /// </summary>
        public List<int> ExpectedMessages { get; set; } = new List<int>();
    }

}
