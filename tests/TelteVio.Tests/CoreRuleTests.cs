/*
 * Each test builds the object under check directly, with no CAD connection, and compares its
 * output with fixed figures or with its own earlier output. Only the framing test needs a
 * MainForm, closed in finally so a failing assertion does not leave it open. Ranges and
 * decimal-place precisions in the asserts are the tolerances the figures are held to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace TelteVio.Tests
{
    // Rules that the jobs rest on: the licence cipher, the daily survey log, the nearest-object
    // search of stake-out, the Nikon framing and the WGS84 → local CRS transformations.
    public class CoreRuleTests
    {
        [Fact]
        public void CipherReadsBackOnlyWhatItWrote()
        {
            string secret = EncryptionHelper.Encrypt("2026-12-14");
            Assert.NotEqual(secret, EncryptionHelper.Encrypt("2026-12-14")); // random IV
            Assert.Equal("2026-12-14", EncryptionHelper.Decrypt(secret));

            var bytes = Convert.FromBase64String(secret);
            // Flipping one bit of the decoded bytes must make Decrypt throw rather than return
            // other text.
            bytes[20] ^= 1;
            Assert.Throws<CryptographicException>(() => EncryptionHelper.Decrypt(Convert.ToBase64String(bytes)));
            // Plain text that is not a ciphertext must throw as well.
            Assert.Throws<CryptographicException>(() => EncryptionHelper.Decrypt("2026-12-14"));
        }

        [Fact]
        public void DailyLogAppendsLinesAsGivenToTodaysFile()
        {
            // A fresh folder per run, so the test never appends to an earlier file of today's log.
            string folder = Path.Combine(Path.GetTempPath(), "teltevio-log-" + Guid.NewGuid());
            Logger.AddToDailyLog("1,ПК,2000.000,1000.000,150.000", folder);
            Logger.AddToDailyLog("2,ЗД,2001.000,1001.000,150.500", folder);
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // Two calls give two lines in call order, unchanged.
            Assert.Equal(new[] { "1,ПК,2000.000,1000.000,150.000", "2,ЗД,2001.000,1001.000,150.500" }, File.ReadAllLines(file));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NearestLinearObjectIsTheClosestSegmentOfAllObjects()
        {
            var cache = new LinearObjectsCache();
            var finder = new NearestLinearObjectFinder(cache, new GeoCalc());
            // With an empty cache there is no nearest point.
            Assert.Null(finder.FindNearest(new double[] { 0, 0, 0 }).nearestPoint);

            cache.UpdateCache(new List<List<double[]>>
            {
                new List<double[]> { new double[] { 0, 10, 0 }, new double[] { 10, 10, 0 } },
                new List<double[]> { new double[] { 20, 0, 0 }, new double[] { 20, 5, 0 }, new double[] { 4, 5, 0 } },
            });
            // (6, 7) is 3 from the first object's segment on y = 10 but 2 from segment (20, 5)-(4,
            // 5) of the second, so the second wins with foot (6, 5).
            var (distance, point) = finder.FindNearest(new double[] { 6, 7, 0 });
            Assert.Equal(2.0, distance, 6);
            Assert.Equal(new double[] { 6, 5 }, new[] { point[0], point[1] });

            var points = new PointCache();
            points.UpdateCache(new List<double[]> { new double[] { 5, 5, 0 }, new double[] { 1, 1, 0 } });
            // (1, 1) is nearer the origin than (5, 5); index 0 is its x.
            Assert.Equal(1, points.FindNearestPoint(new double[] { 0, 0, 0 })[0]);
        }

        [Fact]
        public void NikonMeasureRequestIsFramedPerPacketForTheMode()
        {
            var form = TestEnv.NewMainForm();
            try
            {
                // Built with the form because the framing depends on TS_mode, set before
                // formatting.
                var protocol = new TS_protocol("Nikon", null, form);
                form.TS_mode.Text = "Трек";
                // In track mode the request is two packets, each led by \x02, with CR LF between
                // them.
                Assert.Equal("\x02$HTR\r\n\x02$DNX", protocol.FormatCommand("dist"));
            }
            finally { TestEnv.Close(form); }
        }

        [Fact]
        public void Wgs84PointReachesLocalTransverseMercatorWithDatumShift()
        {
            // Figures from PROJ's cs2cs, independent of the code under test.
            const string krass = "+proj=tmerc +lat_0=0 +lon_0=39 +k=1 +x_0=300000 +y_0=-5509000 +ellps=krass +units=m";
            var transformer = new UniversalCoordinateTransformer();
            // NmeaDataProcessor passes (longitude, latitude, height).
            var onMeridian = transformer.TransformFromWgs84(39.0, 55.0, 100.0, krass);
            // The result field named latitude holds the easting and longitude the northing: on the
            // central meridian the easting equals x_0.
            Assert.Equal(300000.0, onMeridian.latitude, 3);
            Assert.Equal(588337.192, onMeridian.longitude, 2);

            // The datum shift moves the point about 116 m east and 6 m south; ranges allow for its
            // rounding.
            var shifted = transformer.TransformFromWgs84(39.0, 55.0, 100.0, krass + " +towgs84=23.57,-140.95,-79.8,0,0.35,0.79,-0.22");
            Assert.InRange(shifted.latitude, 300115.86, 300115.90);
            Assert.InRange(shifted.longitude, 588331.13, 588331.17);
        }

        [Fact]
        public void XmlSystemWithFourParametersAlsoTakesItsCorrectionShifts()
        {
            string Xml(string correct) => "<CoordinateSystem><Name>T</Name><CoordinateSystem_EllipsoidParameter><Name>WGS84</Name><Axis>6378137</Axis>" +
                "<ReciprocalofFlatRate>298.257223563</ReciprocalofFlatRate></CoordinateSystem_EllipsoidParameter><CoordinateSystem_ProjectParameter>" +
                "<Type>221</Type><CentralMeridian>0.6806784082777885</CentralMeridian><Ty>500000</Ty><TK>1</TK></CoordinateSystem_ProjectParameter>" +
                "<CoordinateSystem_FourParameter><Use>1</Use><Ck>1</Ck></CoordinateSystem_FourParameter>" + correct + "</CoordinateSystem>";
            var transformer = new UniversalCoordinateTransformer();
            var plain = transformer.TransformFromWgs84(39.2, 55.0, 100.0, Xml(""));
            // Only the correction block differs between the two calls, so any change comes from
            // it.
            var shifted = transformer.TransformFromWgs84(39.2, 55.0, 100.0, Xml("<CoordinateSystem_CorrectParameter><Use>1</Use><Dx>1.5</Dx><Dy>1.5</Dy><Dh>0.25</Dh></CoordinateSystem_CorrectParameter>"));
            Assert.Equal(512798.817, plain.latitude, 3); // easting of 39.2°E, 55°N on the 39° meridian
            // Dx goes to the first coordinate, Dy to the second and Dh to the height, each added
            // exactly.
            Assert.Equal(plain.latitude + 1.5, shifted.latitude, 6);
            Assert.Equal(plain.longitude + 1.5, shifted.longitude, 6);
            Assert.Equal(plain.altitude + 0.25, shifted.altitude, 6);
        }

        [Fact]
        public void RtcmLambertParametersProjectWithLambertNotTransverseMercator()
        {
            // 1021 with a zero shift and 1026 (LCC 2SP on WGS84), as UniversalRTK hands them on.
            var transformer = new TelteVio.Devices.RtcmCoordTransformer();
            // Only the mask is set; the shift values stay at their defaults.
            transformer.UpdateHelmertParameters(new TelteVio.Devices.HelmertParameters { UtilizedMessagesMask = 0x08 });
            transformer.UpdateProjectionParameters(new TelteVio.Devices.ProjectionParameters
            {
                OriginLatitude = 45, OriginLongitude = 39, StandardParallel1 = 44, StandardParallel2 = 46, FalseEasting = 500000
            });
            // EPSG Guidance Note 7-2 LCC 2SP formulas give 539280.043, 22344.614 (Transverse Mercator would give 539286.02, 22348.38).
            var local = transformer.TransformWgs84ToLocal(39.5, 45.2, 0);
            // Two decimal places tell the projections apart, since their results differ by metres.
            Assert.Equal(539280.043, local[0], 2);
            Assert.Equal(22344.614, local[1], 2);
        }

        [Fact]
        public void RtcmGridHeightIsTakenAtThePosition()
        {
            // 1023: origin 45°N 39°E (raw units of 0.5"), 0.3° across, point i 0.001·i m high (i % 4 east, i / 4 north).
            var fields = new List<long> { 1023, 12, 1, 8, 0, 1, 1, 1, 45 * 7200, 21, 39 * 7200, 22, 2160, 12, 2160, 12, 0, 8, 0, 8, 0, 15 };
            // One group of six fields per grid point, sixteen points in all.
            for (int i = 0; i < 16; i++) fields.AddRange(new long[] { 0, 9, 0, 9, i * 10, 9 });
            fields.AddRange(new long[] { 0, 2, 0, 2, 0, 3, 0, 3, 0, 16 });
            // DeviceJobTests.Frame wraps the fields into a message that RtcmParser reads back as
            // grid residuals.
            var grid = (TelteVio.Devices.EllipsoidalGridResiduals)new TelteVio.Devices.RtcmParser().ParseMessage(DeviceJobTests.Frame(fields.ToArray()));

            // As UniversalRTK hands it on; the height correction of a grid point is its own.
            var converter = new TelteVio.Devices.RtcmToWktConverter();
            converter.UpdateEllipsoidalGrid(grid);
            // Each position lies near a grid point and takes that point's own height: 0 here,
            // 0.003 for the next.
            Assert.Equal(0.000, converter.InterpolateGridHeight(38.85, 44.85), 6);
            Assert.Equal(0.003, converter.InterpolateGridHeight(39.15, 44.85), 6);
        }
    }
}
