using System;
using System.Collections.Generic;

namespace TelteVio.Devices
{
    /// <summary>
    /// RTCM 1021-1027 parser compliant with RTCM 10403.3 & Amendment 1 specifications
    /// </summary>
    public class RtcmParser
    {
        #region Constants
        /// <summary>
        /// Every frame must start with this byte; ParseMessage rejects anything else before reading
        /// further.
        /// </summary>
        private const byte RTCM_PREAMBLE = 0xD3;
        /// <summary>
        /// This 25-bit generator includes the x^24 term, so XORing it after a shift that sets bit
        /// 24 also clears that bit and keeps crc within 24 bits.
        /// </summary>
        private const uint CRC24Q_POLYNOMIAL = 0x1864CFB;
        #endregion

        #region Statistics
        /// <summary>
        /// Counts only messages that decoded to a non-null result; CRC failures, exceptions and
        /// unhandled numbers are not counted.
        /// </summary>
        public int MessagesParsed { get; private set; } = 0;
        /// <summary>
        /// The key is the message number and the value counts successful decodes of that type.
        /// </summary>
        public Dictionary<int, int> MessageStats { get; } = new Dictionary<int, int>();
        #endregion

        #region Main Parser
        /// <summary>
        /// Parse complete RTCM message from byte array
        /// </summary>
        public object ParseMessage(byte[] data)
        {
            // Six bytes is the least that holds the 3-byte header and the 3 CRC bytes. Null or
            // shorter input returns null without logging.
            if (data == null || data.Length < 6)
                return null;

            // Check preamble
            if (data[0] != RTCM_PREAMBLE)
                return null;

            // Extract message number
            int messageNumber = ExtractMessageNumber(data);

            // Validate CRC
            int length = ((data[1] & 0x03) << 8) | data[2];
            // The 10-bit length counts payload bytes only. The CRC covers the 3 header bytes plus
            // the payload, so length + 3 bytes are checked and the CRC sits in the three bytes
            // after them. Example: length 100 checks bytes 0..102 and reads the CRC from bytes
            // 103..105.
            if (!ValidateCrc24Q(data, length + 3))
            {
                // The message number is read before the CRC check only so that the failure can be
                // logged with it.
                System.Diagnostics.Debug.WriteLine($"❌ RTCM Parser: Ошибка CRC в сообщении {messageNumber}");
                return null;
            }


            // Stays null for message numbers outside 1021-1027, so those frames return null and
            // are not counted.
            object result = null;

            // An exception from any decoder is logged and becomes a null result, so callers get
            // one failure signal for every cause.
            try
            {
                switch (messageNumber)
                {
                    case 1021:
                        result = ParseMessage1021(data);
                        System.Diagnostics.Debug.WriteLine($"✅ RTCM 1021: Helmert/Abridged Molodenski parsed");
                        break;

                    case 1022:
                        result = ParseMessage1022(data);
                        System.Diagnostics.Debug.WriteLine($"✅ RTCM 1022: Molodenski-Badekas parsed");
                        break;

                    case 1023:
                        result = ParseMessage1023(data);
                        System.Diagnostics.Debug.WriteLine($"✅ RTCM 1023: Ellipsoidal Grid Residuals parsed");
                        break;

                    case 1024:
                        result = ParseMessage1024(data);
                        System.Diagnostics.Debug.WriteLine("✅ RTCM 1024: Plane Grid Residuals parsed");
                        break;

                    case 1025:
                        result = ParseMessage1025(data);
                        System.Diagnostics.Debug.WriteLine("✅ RTCM 1025: Projection parsed");
                        break;

                    case 1026:
                        result = ParseMessage1026(data);
                        System.Diagnostics.Debug.WriteLine($"✅ RTCM 1026: LCC2SP Projection parsed");
                        break;

                    case 1027:
                        result = ParseMessage1027(data);
                        System.Diagnostics.Debug.WriteLine($"✅ RTCM 1027: Oblique Mercator parsed");
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"❌ Error parsing message {messageNumber}: {ex.Message}");
                return null;
            }

            // MessagesParsed and MessageStats are updated together, so MessagesParsed equals the
            // sum of the MessageStats values unless something else writes to the dictionary.
            if (result != null)
            {
                MessagesParsed++;
                if (!MessageStats.ContainsKey(messageNumber))
                    MessageStats[messageNumber] = 0;
                MessageStats[messageNumber]++;
            }

            return result;
        }
        #endregion

        #region Message 1021 Parser (Table 2-4)
        /// <summary>
        /// Every field position depends on the two variable-length name strings and on the widths
        /// of all earlier fields, so one wrong width shifts every field after it.
        /// </summary>
        private HelmertParameters ParseMessage1021(byte[] data)
        {
            var result = new HelmertParameters();
            // 36 is the 24 frame-header bits plus the 12-bit message number.
            int bitOffset = 36; // Start after header
            
            System.Diagnostics.Debug.WriteLine($"=== RTCM 1021 RAW DATA ({data.Length} bytes) ===");
            
            // Print first 40 bytes in hex
            for (int i = 0; i < Math.Min(data.Length, 40); i++)
            {
                System.Diagnostics.Debug.Write($"{data[i]:X2} ");
                if ((i + 1) % 16 == 0) System.Diagnostics.Debug.WriteLine("");
            }

            // DF143: Source Name String Length (5 bits)
            int sourceNameLength = (int)ExtractBits(data, bitOffset, 5);
            System.Diagnostics.Debug.WriteLine($"DF143 (offset {bitOffset}): SourceNameLength={sourceNameLength}");
            // The name characters are skipped here, not decoded; only the length is needed to find
            // the next field. Example: length 4 moves the offset by 5 + 32 = 37 bits.
            bitOffset += 5 + (sourceNameLength * 8);

            // DF145: Target Name String Length
            int targetNameLength = (int)ExtractBits(data, bitOffset, 5);
            System.Diagnostics.Debug.WriteLine($"DF145 (offset {bitOffset}): TargetNameLength={targetNameLength}");
            bitOffset += 5 + (targetNameLength * 8);

            // DF147: System ID (8 bits)
            long systemId = ExtractBits(data, bitOffset, 8);
            System.Diagnostics.Debug.WriteLine($"DF147 (offset {bitOffset}): raw={systemId}");
            result.SystemId = (int)systemId; bitOffset += 8;

            // DF148: Utilized Messages Mask (10 bits)
            long utilizedMask = ExtractBits(data, bitOffset, 10);
            System.Diagnostics.Debug.WriteLine($"DF148 (offset {bitOffset}): raw={utilizedMask}");
            result.UtilizedMessagesMask = (int)utilizedMask; bitOffset += 10;

            // DF149: Plate Number (5 bits)
            long plateNumber = ExtractBits(data, bitOffset, 5);
            System.Diagnostics.Debug.WriteLine($"DF149 (offset {bitOffset}): raw={plateNumber}");
            result.PlateNumber = (int)plateNumber; bitOffset += 5;

            // DF150: Computation Indicator (4 bits)
            long computationIndicator = ExtractBits(data, bitOffset, 4);
            System.Diagnostics.Debug.WriteLine($"DF150 (offset {bitOffset}): raw={computationIndicator}");
            result.ComputationIndicator = (int)computationIndicator; bitOffset += 4;

            // DF151: Height Indicator (2 bits)
            long heightIndicator = ExtractBits(data, bitOffset, 2);
            System.Diagnostics.Debug.WriteLine($"DF151 (offset {bitOffset}): raw={heightIndicator}");
            result.HeightIndicator = (int)heightIndicator; bitOffset += 2;

            // DF152: Latitude of Transformation Origin (19 bits, w=2)
            long originLatRaw = ExtractSignedBits(data, bitOffset, 19);
            System.Diagnostics.Debug.WriteLine($"DF152 (offset {bitOffset}): raw={originLatRaw}, scaled={originLatRaw * 2.0}\"");
            // Raw units are 2 arc-seconds and the result is in arc-seconds, so raw -3 gives -6".
            result.OriginLatitude = originLatRaw * 2.0; bitOffset += 19;

            // DF153: Longitude of Transformation Origin (20 bits, w=2)
            long originLonRaw = ExtractSignedBits(data, bitOffset, 20);
            System.Diagnostics.Debug.WriteLine($"DF153 (offset {bitOffset}): raw={originLonRaw}, scaled={originLonRaw * 2.0}\"");
            result.OriginLongitude = originLonRaw * 2.0; bitOffset += 20;

            // DF154: Latitude Extension (14 bits, w=2, unsigned)
            long extLatRaw = ExtractBits(data, bitOffset, 14);
            System.Diagnostics.Debug.WriteLine($"DF154 (offset {bitOffset}): raw={extLatRaw}, scaled={extLatRaw * 2.0}\"");
            result.ExtensionLatitude = extLatRaw * 2.0; bitOffset += 14;

            // DF155: Longitude Extension (14 bits, w=2, unsigned)
            long extLonRaw = ExtractBits(data, bitOffset, 14);
            System.Diagnostics.Debug.WriteLine($"DF155 (offset {bitOffset}): raw={extLonRaw}, scaled={extLonRaw * 2.0}\"");
            result.ExtensionLongitude = extLonRaw * 2.0; bitOffset += 14;

            // DF156: ΔX Translational (23 bits, s=0.001m)
            long deltaXRaw = ExtractSignedBits(data, bitOffset, 23);
            System.Diagnostics.Debug.WriteLine($"DF156 dX (offset {bitOffset}): raw={deltaXRaw}, scaled={deltaXRaw * 0.001:F3}m");
            result.DeltaX = deltaXRaw * 0.001; bitOffset += 23;

            // DF157: ΔY Translational (23 bits, s=0.001m)
            long deltaYRaw = ExtractSignedBits(data, bitOffset, 23);
            System.Diagnostics.Debug.WriteLine($"DF157 dY (offset {bitOffset}): raw={deltaYRaw}, scaled={deltaYRaw * 0.001:F3}m");
            result.DeltaY = deltaYRaw * 0.001; bitOffset += 23;

            // DF158: ΔZ Translational (23 bits, s=0.001m)
            long deltaZRaw = ExtractSignedBits(data, bitOffset, 23);
            System.Diagnostics.Debug.WriteLine($"DF158 dZ (offset {bitOffset}): raw={deltaZRaw}, scaled={deltaZRaw * 0.001:F3}m");
            result.DeltaZ = deltaZRaw * 0.001; bitOffset += 23;

            // DF159: R1 = RX Rotational (32 bits, u=0.00002 arc-seconds)
            long rotationXRaw = ExtractSignedBits(data, bitOffset, 32);
            System.Diagnostics.Debug.WriteLine($"DF159 RX (offset {bitOffset}): raw={rotationXRaw}, scaled={rotationXRaw * 0.00002:F5}\"");
            // Result in arc-seconds: raw 50000 gives 1.0".
            result.RotationX = rotationXRaw * 0.00002; bitOffset += 32;

            // DF160: R2 = RY Rotational (32 bits, u=0.00002 arc-seconds)
            long rotationYRaw = ExtractSignedBits(data, bitOffset, 32);
            System.Diagnostics.Debug.WriteLine($"DF160 RY (offset {bitOffset}): raw={rotationYRaw}, scaled={rotationYRaw * 0.00002:F5}\"");
            result.RotationY = rotationYRaw * 0.00002; bitOffset += 32;

            // DF161: R3 = RZ Rotational (32 bits, u=0.00002 arc-seconds)
            long rotationZRaw = ExtractSignedBits(data, bitOffset, 32);
            System.Diagnostics.Debug.WriteLine($"DF161 RZ (offset {bitOffset}): raw={rotationZRaw}, scaled={rotationZRaw * 0.00002:F5}\"");
            result.RotationZ = rotationZRaw * 0.00002; bitOffset += 32;

            // DF162: S Scale Correction (25 bits, scale=0.00001 ppm)
            long scaleCorrectionRaw = ExtractSignedBits(data, bitOffset, 25);
            System.Diagnostics.Debug.WriteLine($"DF162 dS (offset {bitOffset}): raw={scaleCorrectionRaw}, scaled={scaleCorrectionRaw * 0.00001:F5} ppm");
            // Result in ppm: raw 150000 gives 1.5 ppm.
            result.ScaleCorrection = scaleCorrectionRaw * 0.00001; bitOffset += 25;

            // DF166: aS = Semi-major axis of source ellipsoid (24 bits, w=1, w2=6370000m - RTCM Amd 1)
            long aRaw = ExtractBits(data, bitOffset, 24);
            // The axis is sent as millimetres above 6,370,000 m. Raw 8137000 gives 6,378,137.000
            // m; 24 unsigned bits reach at most 16,777.215 m above the base.
            result.SourceSemiMajorAxis = 6370000.0 + (aRaw * 0.001);
            System.Diagnostics.Debug.WriteLine($"DF166 add aS (offset {bitOffset}): raw={aRaw}, aS={result.SourceSemiMajorAxis:F3}m");
            bitOffset += 24;

            // DF167: bS = Semi-minor axis of source ellipsoid (25 bits, w=1, w2=6350000m - RTCM Amd 1)
            long bRaw = ExtractBits(data, bitOffset, 25);
            // Base 6,350,000 m with 25 unsigned bits: raw 6752314 gives 6,356,752.314 m.
            result.SourceSemiMinorAxis = 6350000.0 + (bRaw * 0.001);
            System.Diagnostics.Debug.WriteLine($"DF167 add bS (offset {bitOffset}): raw={bRaw}, bS={result.SourceSemiMinorAxis:F3}m");
            bitOffset += 25;

            // DF168: aT = Semi-major axis of target ellipsoid (24 bits, w=1, w2=6370000m)
            long aTRaw = ExtractBits(data, bitOffset, 24);
            result.TargetSemiMajorAxis = 6370000.0 + (aTRaw * 0.001);
            System.Diagnostics.Debug.WriteLine($"DF168 add aT (offset {bitOffset}): raw={aTRaw}, aT={result.TargetSemiMajorAxis:F3}m");
            bitOffset += 24;

            // DF169: bT = Semi-minor axis of target ellipsoid (25 bits, w=1, w2=6350000m)
            long bTRaw = ExtractBits(data, bitOffset, 25);
            result.TargetSemiMinorAxis = 6350000.0 + (bTRaw * 0.001);
            System.Diagnostics.Debug.WriteLine($"DF169 add bT (offset {bitOffset}): raw={bTRaw}, bT={result.TargetSemiMinorAxis:F3}m");
            bitOffset += 25;

            // DF214-215: Quality Indicators (3 bits each)
            result.HorizontalQuality = (int)ExtractBits(data, bitOffset, 3);
            System.Diagnostics.Debug.WriteLine($"DF214 (offset {bitOffset}): HorizontalQuality={result.HorizontalQuality}");
            bitOffset += 3;
            // This is the last field, so the offset is not advanced afterwards.
            result.VerticalQuality = (int)ExtractBits(data, bitOffset, 3);
            System.Diagnostics.Debug.WriteLine($"DF215 (offset {bitOffset}): VerticalQuality={result.VerticalQuality}");

            return result;
        }
        #endregion

        #region Message 1022 Parser (Table 2-5)
        /// <summary>
        /// The layout matches 1021 up to the scale correction, followed by three rotation-point
        /// coordinates. Here the name strings are decoded and kept.
        /// </summary>
        private MolodenskiBadekasParameters ParseMessage1022(byte[] data)
        {
            var result = new MolodenskiBadekasParameters();
            int bitOffset = 36;
            result.MessageNumber = 1022;

            // Source Name (5 bits length + variable)
            int sourceNameLength = (int)ExtractBits(data, bitOffset, 5);
            bitOffset += 5;
            // The offset is already past the 5-bit length, so the characters start here. The skip
            // below must match the 8 bits per character that ExtractString reads.
            result.SourceName = ExtractString(data, bitOffset, sourceNameLength);
            bitOffset += sourceNameLength * 8;

            // Target Name (5 bits length + variable)
            int targetNameLength = (int)ExtractBits(data, bitOffset, 5);
            bitOffset += 5;
            result.TargetName = ExtractString(data, bitOffset, targetNameLength);
            bitOffset += targetNameLength * 8;

            // System ID (8 bits)
            result.SystemId = (int)ExtractBits(data, bitOffset, 8);
            bitOffset += 8;

            // Utilized Messages Mask (10 bits) - DF148
            result.UtilizedMessagesMask = (int)ExtractBits(data, bitOffset, 10);
            bitOffset += 10;

            // Decode which messages are actually transmitted
            result.ExpectedMessages = DecodeUtilizedMessagesMask(result.UtilizedMessagesMask);

            // Plate Number (5 bits)
            result.PlateNumber = (int)ExtractBits(data, bitOffset, 5);
            bitOffset += 5;

            // Computation Indicator (4 bits)
            result.ComputationIndicator = (int)ExtractBits(data, bitOffset, 4);
            bitOffset += 4;

            // Height Indicator (2 bits)
            result.HeightIndicator = (int)ExtractBits(data, bitOffset, 2);
            bitOffset += 2;

            // Origin coordinates (19, 20, 14, 14 bits)
            result.OriginLatitude = ExtractSignedBits(data, bitOffset, 19) * 2.0;
            bitOffset += 19;
            result.OriginLongitude = ExtractSignedBits(data, bitOffset, 20) * 2.0;
            bitOffset += 20;
            result.ExtensionLatitude = ExtractBits(data, bitOffset, 14) * 2.0;
            bitOffset += 14;
            result.ExtensionLongitude = ExtractBits(data, bitOffset, 14) * 2.0;
            bitOffset += 14;

            // Translation parameters (23 bits each)
            result.DeltaX = ExtractSignedBits(data, bitOffset, 23) * 0.001;
            bitOffset += 23;
            result.DeltaY = ExtractSignedBits(data, bitOffset, 23) * 0.001;
            bitOffset += 23;
            result.DeltaZ = ExtractSignedBits(data, bitOffset, 23) * 0.001;
            bitOffset += 23;

            // Rotation parameters (32 bits each)
            result.RotationX = ExtractSignedBits(data, bitOffset, 32) * 0.00002;
            bitOffset += 32;
            result.RotationY = ExtractSignedBits(data, bitOffset, 32) * 0.00002;
            bitOffset += 32;
            result.RotationZ = ExtractSignedBits(data, bitOffset, 32) * 0.00002;
            bitOffset += 32;

            // Scale correction (25 bits)
            result.ScaleCorrection = ExtractSignedBits(data, bitOffset, 25) * 0.00001;
            bitOffset += 25;

            // Rotation point coordinates (35 bits each)
            result.RotationPointX = ExtractSignedBits(data, bitOffset, 35) * 0.001;
            bitOffset += 35;
            result.RotationPointY = ExtractSignedBits(data, bitOffset, 35) * 0.001;
            bitOffset += 35;
            result.RotationPointZ = ExtractSignedBits(data, bitOffset, 35) * 0.001;
            bitOffset += 35;

            // Semi-axes of ellipsoids (RTCM Amd 1: w2 = 6,370,000m and 6,350,000m)
            long aSRaw = ExtractBits(data, bitOffset, 24);
            result.SourceSemiMajorAxis = 6370000.0 + (aSRaw * 0.001);
            bitOffset += 24;
            
            long bSRaw = ExtractBits(data, bitOffset, 25);
            result.SourceSemiMinorAxis = 6350000.0 + (bSRaw * 0.001);
            bitOffset += 25;

            long aTRaw = ExtractBits(data, bitOffset, 24);
            result.TargetSemiMajorAxis = 6370000.0 + (aTRaw * 0.001);
            bitOffset += 24;
            
            long bTRaw = ExtractBits(data, bitOffset, 25);
            result.TargetSemiMinorAxis = 6350000.0 + (bTRaw * 0.001);
            bitOffset += 25;

            // Quality Indicators (3 bits)
            result.HorizontalQuality = (int)ExtractBits(data, bitOffset, 3);
            bitOffset += 3;
            result.VerticalQuality = (int)ExtractBits(data, bitOffset, 3);

            return result;
        }
        #endregion

        #region Message 1023 Parser (Table 2-6)
        /// <summary>
        /// Without name strings, every field sits at a fixed bit position. The 108 bits before the
        /// grid put the first point at bit 144.
        /// </summary>
        private EllipsoidalGridResiduals ParseMessage1023(byte[] data)
        {
            var result = new EllipsoidalGridResiduals();
            int bitOffset = 36;
            result.MessageNumber = 1023;

            // DF147: System ID (8 bits)
            long systemId = ExtractBits(data, bitOffset, 8);
            result.SystemId = (int)systemId;
            System.Diagnostics.Debug.WriteLine($"1023 DF147 (offset {bitOffset}): SystemId={result.SystemId}");
            bitOffset += 8;

            // DF190: Horizontal Shifts Included (1 bit)
            result.HasHorizontalShifts = ExtractBits(data, bitOffset, 1) == 1;
            // DF191 is the bit right after DF190, so both are read first and the offset then moves
            // by 2.
            result.HasVerticalShifts = ExtractBits(data, bitOffset + 1, 1) == 1;
            System.Diagnostics.Debug.WriteLine($"1023 DF190-191 (offset {bitOffset}): Horiz={result.HasHorizontalShifts}, Vert={result.HasVerticalShifts}");
            bitOffset += 2;

            // DF192: Latitude of Transformation Origin φ0 (21 bits signed, scale=0.5 arc-second)
            long originLatRaw = ExtractSignedBits(data, bitOffset, 21);
            // Stored in degrees: raw 7200 gives 1°.
            result.OriginLatitude = originLatRaw * 0.5 / 3600.0;
            System.Diagnostics.Debug.WriteLine($"1023 DF192 φ0 (offset {bitOffset}): raw={originLatRaw}, scaled={result.OriginLatitude}°");
            bitOffset += 21;

            // DF193: Longitude of Transformation Origin λ0 (22 bits signed, scale=0.5 arc-second)
            long originLonRaw = ExtractSignedBits(data, bitOffset, 22);
            result.OriginLongitude = originLonRaw * 0.5 / 3600.0;
            System.Diagnostics.Debug.WriteLine($"1023 DF193 λ0 (offset {bitOffset}): raw={originLonRaw}, scaled={result.OriginLongitude}°");
            bitOffset += 22;

            // DF194: Latitude Extension Δφ (12 bits unsigned, scale=0.5 arc-second)
            long extLatRaw = ExtractBits(data, bitOffset, 12);
            result.ExtensionLatitude = extLatRaw * 0.5 / 3600.0;
            bitOffset += 12;

            // DF195: Longitude Extension Δλ (12 bits unsigned, scale=0.5 arc-second)
            long extLonRaw = ExtractBits(data, bitOffset, 12);
            result.ExtensionLongitude = extLonRaw * 0.5 / 3600.0;
            System.Diagnostics.Debug.WriteLine($"1023 DF194-195 (offset {bitOffset - 12}): Δφ={result.ExtensionLatitude}°, Δλ={result.ExtensionLongitude}°");
            bitOffset += 12;

            // DF196: Mean ΔXB (8 bits signed, scale=0.01 arc-second)
            long meanLatRaw = ExtractSignedBits(data, bitOffset, 8);
            result.MeanLatitudeOffset = meanLatRaw * 0.01;
            bitOffset += 8;

            // DF197: Mean ΔYB (8 bits signed, scale=0.01 arc-second)
            long meanLonRaw = ExtractSignedBits(data, bitOffset, 8);
            result.MeanLongitudeOffset = meanLonRaw * 0.01;
            bitOffset += 8;

            // DF198: Mean ΔZB (15 bits signed, scale=0.0001 m)
            long meanHeightRaw = ExtractSignedBits(data, bitOffset, 15);
            result.MeanHeightOffset = meanHeightRaw * 0.0001;
            // 31 is the 8 + 8 + 15 bits of DF196-DF198, so the logged offset is where DF196
            // started.
            System.Diagnostics.Debug.WriteLine($"1023 DF196-198 (offset {bitOffset - 31}): MeanΔφ={result.MeanLatitudeOffset}″, MeanΔλ={result.MeanLongitudeOffset}″, MeanΔH={result.MeanHeightOffset}m");
            bitOffset += 15;

            // Grid points loop (typically 16 points for 4x4 grid)
            System.Diagnostics.Debug.WriteLine($"1023 Grid points (starting offset {bitOffset}):");
            // Always exactly 16 points of 27 bits (9 + 9 + 9), 432 bits in all; the trailing
            // fields start right after them.
            for (int i = 0; i < 16; i++)
            {
                var point = new GridPoint();

                // GridΔφ (9 bits signed, scale=0.01 arc-second)
                long gridLatRaw = ExtractSignedBits(data, bitOffset, 9);
                point.LatitudeResidual = gridLatRaw * 0.01;
                bitOffset += 9;

                // GridΔλ (9 bits signed, scale=0.01 arc-second)
                long gridLonRaw = ExtractSignedBits(data, bitOffset, 9);
                point.LongitudeResidual = gridLonRaw * 0.01;
                bitOffset += 9;

                // GridΔh (9 bits signed, scale=0.0001 m)
                long gridHeightRaw = ExtractSignedBits(data, bitOffset, 9);
                // 9 signed bits span raw -256..255; raw -5 gives -0.0005 m.
                point.HeightResidual = gridHeightRaw * 0.0001;
                bitOffset += 9;

                result.Points.Add(point);
                
                // Only the first five points are logged.
                if (i < 5) System.Diagnostics.Debug.WriteLine($"  Point {i}: Δφ={point.LatitudeResidual:F2}″, Δλ={point.LongitudeResidual:F2}″, ΔH={point.HeightResidual:F3}m");
            }

            // DF212: Horizontal Interpolation Method (2 bits)
            result.HorizontalInterpolationMethod = (int)ExtractBits(data, bitOffset, 2);
            // DF213 sits 2 bits after DF212; both are read before the offset moves by 4.
            result.VerticalInterpolationMethod = (int)ExtractBits(data, bitOffset + 2, 2);
            System.Diagnostics.Debug.WriteLine($"1023 DF212-213 (offset {bitOffset}): HInterp={result.HorizontalInterpolationMethod}, VInterp={result.VerticalInterpolationMethod}");
            bitOffset += 4;

            // DF214: Horizontal Quality (3 bits)
            result.HorizontalGridQuality = (int)ExtractBits(data, bitOffset, 3);
            // DF215 is read 3 bits further on, and the offset then skips both 3-bit fields at
            // once.
            result.VerticalGridQuality = (int)ExtractBits(data, bitOffset + 3, 3);
            bitOffset += 6;

            // DF051: Modified Julian Day (16 bits)
            result.ModifiedJulianDay = (int)ExtractBits(data, bitOffset, 16);
            System.Diagnostics.Debug.WriteLine($"1023 DF051 MJD (offset {bitOffset}): {result.ModifiedJulianDay}");

            return result;
        }
        #endregion

        #region Message 1024 Parser (Table 2-7)
        /// <summary>
        /// The header fields before the grid take 8+1+1+25+26+12+12+10+10+15 = 120 bits, so the
        /// first point starts at bit 156. Each field advances the offset on its own.
        /// </summary>
        private PlaneGridResiduals ParseMessage1024(byte[] data)
        {
            var result = new PlaneGridResiduals();
            int bitOffset = 36;
            result.MessageNumber = 1024;

            // System ID (8 bits)
            result.SystemId = (int)ExtractBits(data, bitOffset, 8);
            bitOffset += 8;

            // indh (1 bit) - HorizontalShifts included
            result.HasHorizontalShifts = ExtractBits(data, bitOffset, 1) == 1;
            bitOffset++;

            // indv (1 bit) - VerticalShifts included
            result.HasVerticalShifts = ExtractBits(data, bitOffset, 1) == 1;
            bitOffset++;

            // North_0 (25 bits signed, scale=0.001m)
            long northOriginRaw = ExtractSignedBits(data, bitOffset, 25);
            // 25 signed bits at 1 mm span about ±16,777 m.
            result.OriginNorthing = northOriginRaw * 0.001;
            bitOffset += 25;

            // East_0 (26 bits unsigned, scale=0.001m)
            long eastOriginRaw = ExtractBits(data, bitOffset, 26);
            // Unsigned, unlike the northing: raw 50,000,000 gives 50,000.000 m, and the maximum is
            // 67,108.863 m.
            result.OriginEasting = eastOriginRaw * 0.001;
            bitOffset += 26;

            // ΔNorth (12 bits unsigned, scale=0.001m)
            long extNorthRaw = ExtractBits(data, bitOffset, 12);
            result.ExtensionNorthing = extNorthRaw * 0.001;
            bitOffset += 12;

            // ΔEast (12 bits unsigned, scale=0.001m)
            long extEastRaw = ExtractBits(data, bitOffset, 12);
            result.ExtensionEasting = extEastRaw * 0.001;
            bitOffset += 12;

            // Δn (10 bits signed, scale=0.0001m)
            long meanNorthRaw = ExtractSignedBits(data, bitOffset, 10);
            result.MeanNorthingOffset = meanNorthRaw * 0.0001;
            bitOffset += 10;

            // Δe (10 bits signed, scale=0.0001m)
            long meanEastRaw = ExtractSignedBits(data, bitOffset, 10);
            result.MeanEastingOffset = meanEastRaw * 0.0001;
            bitOffset += 10;

            // Δh (15 bits signed, scale=0.0001m)
            long meanHeightRaw = ExtractSignedBits(data, bitOffset, 15);
            result.MeanHeightOffset = meanHeightRaw * 0.0001;
            bitOffset += 15;

            // Grid points loop (typically 16 points)
            for (int i = 0; i < 16; i++)
            {
                var point = new GridPoint();

                long gridNorthRaw = ExtractSignedBits(data, bitOffset, 9);
                // Plane residuals fill NorthingResidual and EastingResidual; the latitude and
                // longitude residuals of the point stay 0.
                point.NorthingResidual = gridNorthRaw * 0.0001;
                bitOffset += 9;

                long gridEastRaw = ExtractSignedBits(data, bitOffset, 9);
                point.EastingResidual = gridEastRaw * 0.0001;
                bitOffset += 9;

                long gridHeightRaw = ExtractSignedBits(data, bitOffset, 9);
                point.HeightResidual = gridHeightRaw * 0.0001;
                bitOffset += 9;

                result.Points.Add(point);
            }

            // Interpolation methods (2 bits each)
            result.HorizontalInterpolationMethod = (int)ExtractBits(data, bitOffset, 2);
            bitOffset += 2;
            result.VerticalInterpolationMethod = (int)ExtractBits(data, bitOffset, 2);
            bitOffset += 2;

            // Grid Quality (3 bits each)
            result.HorizontalGridQuality = (int)ExtractBits(data, bitOffset, 3);
            bitOffset += 3;
            result.VerticalGridQuality = (int)ExtractBits(data, bitOffset, 3);
            bitOffset += 3;

            // Modified Julian Day (16 bits)
            result.ModifiedJulianDay = (int)ExtractBits(data, bitOffset, 16);

            return result;
        }
        #endregion

        #region Message 1025 Parser (Table 2-8)
        private ProjectionParameters ParseMessage1025(byte[] data)
        {
            var result = new ProjectionParameters();
            int bitOffset = 36;
            result.MessageNumber = 1025;

            // System ID (8 bits)
            long systemId = ExtractBits(data, bitOffset, 8);
            result.SystemId = (int)systemId;
            System.Diagnostics.Debug.WriteLine($"1025 DF147 (offset {bitOffset}): SystemId={result.SystemId}");
            bitOffset += 8;

            // DF170: Projection Type (6 bits)
            long projType = ExtractBits(data, bitOffset, 6);
            result.ProjectionType = (int)projType;
            System.Diagnostics.Debug.WriteLine($"1025 DF170 (offset {bitOffset}): ProjectionType={result.ProjectionType}");
            bitOffset += 6;

            // DF171: Latitude of Natural Origin LaNO (34 bits signed, scale=1.1e-8 deg)
            long latNoRaw = ExtractSignedBits(data, bitOffset, 34);
            // Degrees: raw 100,000,000 gives 1.1°. 34 signed bits reach about ±94.5°.
            result.OriginLatitude = latNoRaw * 1.1e-8;
            System.Diagnostics.Debug.WriteLine($"1025 DF171 LaNO (offset {bitOffset}): raw={latNoRaw}, scaled={result.OriginLatitude}°");
            bitOffset += 34;

            // DF172: Longitude of Natural Origin LoNO (35 bits signed, scale=1.1e-8 deg)
            long lonNoRaw = ExtractSignedBits(data, bitOffset, 35);
            result.OriginLongitude = lonNoRaw * 1.1e-8;
            System.Diagnostics.Debug.WriteLine($"1025 DF172 LoNO (offset {bitOffset}): raw={lonNoRaw}, scaled={result.OriginLongitude}°");
            bitOffset += 35;

            // DF173: Scale Factor at Natural Origin SNO (30 bits unsigned)
            // Formula: SNO = (993000 ppm + Raw × 0.00001 ppm) × 1e-6
            long scaleRaw = ExtractBits(data, bitOffset, 30);
            // Example: raw 700,000,000 gives 7000 ppm, which becomes 1,000,000 ppm and a scale of
            // 1.0. Raw 600,000,000 gives 0.999. 30 bits cap the raw value at 1,073,741,823, which
            // is about 1.00374.
            double scaleLocal = scaleRaw * 0.00001;
            double scaleGlobal = 993000.0 + scaleLocal;
            result.ScaleFactor = scaleGlobal * 0.000001;
            System.Diagnostics.Debug.WriteLine($"1025 DF173 SNO (offset {bitOffset}): raw={scaleRaw}, scaled={result.ScaleFactor}");
            bitOffset += 30;

            // DF174: False Easting FE (36 bits unsigned, scale=0.001m)
            long faseRaw = ExtractBits(data, bitOffset, 36);
            // Unsigned metres: raw 500,000,000 gives 500,000.000 m.
            result.FalseEasting = faseRaw * 0.001;
            System.Diagnostics.Debug.WriteLine($"1025 DF174 FE (offset {bitOffset}): raw={faseRaw}, scaled={result.FalseEasting}m");
            bitOffset += 36;

            // DF175: False Northing FN (35 bits signed, scale=0.001m)
            long fanooRaw = ExtractSignedBits(data, bitOffset, 35);
            // Signed, so a false northing may be negative. This is the last field, so the offset
            // is not advanced.
            result.FalseNorthing = fanooRaw * 0.001;
            System.Diagnostics.Debug.WriteLine($"1025 DF175 FN (offset {bitOffset}): raw={fanooRaw}, scaled={result.FalseNorthing}m");

            return result;
        }
        #endregion

        #region Message 1026/1027 Parsers
        /// <summary>
        /// The two standard parallels use the same 34-bit, 1.1e-8 degree units as the origin
        /// latitude. No scale factor is read, so ScaleFactor stays 0 for this message.
        /// </summary>
        private ProjectionParameters ParseMessage1026(byte[] data)
        {
            var result = new ProjectionParameters();
            int bitOffset = 36;
            result.MessageNumber = 1026;

            // System ID (8 bits)
            result.SystemId = (int)ExtractBits(data, bitOffset, 8);
            bitOffset += 8;

            // Projection Type (6 bits)
            result.ProjectionType = (int)ExtractBits(data, bitOffset, 6);
            bitOffset += 6;

            // LaNO (34 bits)
            result.OriginLatitude = ExtractSignedBits(data, bitOffset, 34) * 1.1e-8;
            bitOffset += 34;

            // LoNO (35 bits)
            result.OriginLongitude = ExtractSignedBits(data, bitOffset, 35) * 1.1e-8;
            bitOffset += 35;

            // StdPar1 (34 bits) - φ1
            result.StandardParallel1 = ExtractSignedBits(data, bitOffset, 34) * 1.1e-8;
            bitOffset += 34;

            // StdPar2 (34 bits) - φ1' (eHat)
            result.StandardParallel2 = ExtractSignedBits(data, bitOffset, 34) * 1.1e-8;
            bitOffset += 34;

            // FE (36 bits)
            result.FalseEasting = ExtractBits(data, bitOffset, 36) * 0.001;
            bitOffset += 36;

            // FN (35 bits)
            result.FalseNorthing = ExtractSignedBits(data, bitOffset, 35) * 0.001;

            return result;
        }

        /// <summary>
        /// A 1-bit rectification flag comes before the origin, so every later field sits one bit
        /// further on than in 1025/1026.
        /// </summary>
        private ProjectionParameters ParseMessage1027(byte[] data)
        {
            var result = new ProjectionParameters();
            int bitOffset = 36;
            result.MessageNumber = 1027;

            // System ID (8 bits)
            result.SystemId = (int)ExtractBits(data, bitOffset, 8);
            bitOffset += 8;

            // Projection Type (6 bits)
            result.ProjectionType = (int)ExtractBits(data, bitOffset, 6);
            bitOffset += 6;

            // Rectification Indicator (1 bit)
            result.RectificationFlag = (int)ExtractBits(data, bitOffset, 1);
            bitOffset++;

            // LaNO (34 bits)
            result.OriginLatitude = ExtractSignedBits(data, bitOffset, 34) * 1.1e-8;
            bitOffset += 34;

            // LoNO (35 bits)
            result.OriginLongitude = ExtractSignedBits(data, bitOffset, 35) * 1.1e-8;
            bitOffset += 35;

            // AzmIL (35 bits) - α0
            result.AzimuthInitialLine = ExtractBits(data, bitOffset, 35) * 1.1e-8;
            bitOffset += 35;

            // GrdAng (26 bits) - β0
            result.RectifiedGridAngle = ExtractSignedBits(data, bitOffset, 26) * 1.1e-8;
            bitOffset += 26;

            // SNO (30 bits)
            result.ScaleFactor = (993000.0 + ExtractBits(data, bitOffset, 30) * 0.00001) * 0.000001;
            bitOffset += 30;

            // FE (36 bits)
            result.FalseEasting = ExtractBits(data, bitOffset, 36) * 0.001;
            bitOffset += 36;

            // FN (35 bits)
            result.FalseNorthing = ExtractSignedBits(data, bitOffset, 35) * 0.001;

            return result;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Extract message number from header (DF002)
        /// </summary>
        public int ExtractMessageNumber(byte[] data)
        {
            // Fewer than five bytes cannot hold the 12-bit number. The 0 returned here matches no
            // decoder case.
            if (data.Length < 5) return 0;
            // DF002 is the 12 bits after the 3-byte header: all of byte 3, then the high nibble of
            // byte 4. Example: bytes 0x3F 0xD0 give 0x3FD = 1021.
            return (data[3] << 4) | (data[4] >> 4);
        }

        /// <summary>
        /// Extract unsigned bits from byte array (MSB first per RTCM spec)
        /// </summary>
        public long ExtractBits(byte[] data, int bitOffset, int bitCount)
        {
            // Bits are taken most significant first and may cross byte boundaries. bitCount must
            // stay at most 63 for the result to fit a long. Example: offset 4, count 8 over 0xAB
            // 0xCD gives 0xBC.
            long result = 0;
            for (int i = 0; i < bitCount; i++)
            {
                int byteIndex = (bitOffset + i) / 8;
                int bitPosition = 7 - ((bitOffset + i) % 8);
                
                if (byteIndex < data.Length)
                {
                    int bit = (data[byteIndex] >> bitPosition) & 0x01;
                    result = (result << 1) | bit;
                }
            }
            return result;
        }

        /// <summary>
        /// Extract signed bits using two's complement sign extension
        /// </summary>
        public long ExtractSignedBits(byte[] data, int bitOffset, int bitCount)
        {
            // bitCount must be 1..63. Example: 9 bits reading 0x1FF has bit 8 set, so the mask
            // fills bits 9..63 and the result is -1; 0x0FF stays 255.
            long value = ExtractBits(data, bitOffset, bitCount);
            
            // Check MSB for sign
            if ((value & (1L << (bitCount - 1))) != 0)
            {
                // Negative number - extend sign
                long mask = ~((1L << bitCount) - 1);
                value |= mask;
            }
            
            return value;
        }

        /// <summary>
        /// Extract null-terminated string from byte array
        /// </summary>
        private string ExtractString(byte[] data, int bitOffset, int charCount)
        {
            // A zero or negative count returns an empty string without reading anything.
            if (charCount <= 0) return string.Empty;
            
            var chars = new char[charCount];
            for (int i = 0; i < charCount; i++)
            {
                // Each byte is cast straight to a char, so values 0-255 map to U+0000-U+00FF and
                // no text encoding is applied.
                chars[i] = (char)ExtractBits(data, bitOffset + (i * 8), 8);
            }
            // Only trailing NULs are removed; NULs inside the string stay.
            return new string(chars).TrimEnd('\0');
        }

        /// <summary>
        /// Decode utilized messages mask to list of message numbers
        /// </summary>
        private List<int> DecodeUtilizedMessagesMask(int mask)
        {
            // Only bits 0-4 of the 10-bit mask are mapped, in ascending message order. Example:
            // mask 0b00101 gives [1023, 1025].
            var messages = new List<int>();
            
            if ((mask & (1 << 0)) != 0) messages.Add(1023); // FGR bit 1
            if ((mask & (1 << 1)) != 0) messages.Add(1024); // PGR bit 2
            if ((mask & (1 << 2)) != 0) messages.Add(1025); // PR bit 3
            if ((mask & (1 << 3)) != 0) messages.Add(1026); // PR bit 4
            if ((mask & (1 << 4)) != 0) messages.Add(1027); // MR bit 5
            
            return messages;
        }

        #endregion

        #region CRC Validation
        public bool ValidateCrc24Q(byte[] data, int length)
        {
            // The buffer must hold the covered bytes plus three CRC bytes; a shorter buffer
            // returns false without indexing past its end.
            if (data.Length < length + 3) return false;

            uint calculatedCrc = CalculateCrc24Q(data, length);
            // The transmitted CRC is big-endian, high byte first.
            uint receivedCrc = (uint)((data[length] << 16) | (data[length + 1] << 8) | data[length + 2]);

            return calculatedCrc == receivedCrc;
        }

        private uint CalculateCrc24Q(byte[] data, int length)
        {
            // The register starts at 0 and gets no final XOR, so the raw register is compared with
            // the received value.
            uint crc = 0;
            for (int i = 0; i < length; i++)
            {
                // Each byte enters the top of the 24-bit register (bits 16-23) and is shifted out
                // most significant bit first.
                crc ^= (uint)data[i] << 16;
                for (int j = 0; j < 8; j++)
                {
                    crc <<= 1;
                    if ((crc & 0x1000000) != 0)
                        crc ^= CRC24Q_POLYNOMIAL;
                }
            }
            // The polynomial XOR in the loop already keeps crc below 2^24; the mask only
            // guarantees a 24-bit result.
            return crc & 0xFFFFFF;
        }
        #endregion
    }
}
