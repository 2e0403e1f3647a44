/*
 * Pins down small rules the jobs depend on, each in its own test. The licence cipher round-trips
 * and rejects altered input, and the daily log appends lines verbatim to a file named by the local
 * date. The nearest-object search scans every segment, the Nikon request text depends on the
 * form's mode, and the WGS84-to-local transformations match reference figures to a few
 * millimetres.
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

            // Flipping one bit inside the Base64-decoded ciphertext must make Decrypt throw rather
            // than return altered text. Input that Encrypt never produced throws the same
            // exception type.
            var bytes = Convert.FromBase64String(secret);
            bytes[20] ^= 1;
            Assert.Throws<CryptographicException>(() => EncryptionHelper.Decrypt(Convert.ToBase64String(bytes)));
            Assert.Throws<CryptographicException>(() => EncryptionHelper.Decrypt("2026-12-14"));
        }

        [Fact]
        public void DailyLogAppendsLinesAsGivenToTodaysFile()
        {
            // A fresh folder that does not exist yet, so AddToDailyLog has to create it, and no
            // two runs share a file.
            string folder = Path.Combine(Path.GetTempPath(), "teltevio-log-" + Guid.NewGuid());
            Logger.AddToDailyLog("1,ПК,2000.000,1000.000,150.000", folder);
            Logger.AddToDailyLog("2,ЗД,2001.000,1001.000,150.500", folder);
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            Assert.Equal(new[] { "1,ПК,2000.000,1000.000,150.000", "2,ЗД,2001.000,1001.000,150.500" }, File.ReadAllLines(file));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NearestLinearObjectIsTheClosestSegmentOfAllObjects()
        {
            var cache = new LinearObjectsCache();
            var finder = new NearestLinearObjectFinder(cache, new GeoCalc());
            Assert.Null(finder.FindNearest(new double[] { 0, 0, 0 }).nearestPoint);

            // For (6, 7) the first object's segment is 3 away, at (6, 10). The second object's
            // first segment is about 14.1 away, at (20, 5). Its second segment has the foot (6, 5)
            // at distance 2, nearer than its end vertex (4, 5) at 2.83, so the result comes from
            // inside a segment of a later object.
            cache.UpdateCache(new List<List<double[]>>
            {
                new List<double[]> { new double[] { 0, 10, 0 }, new double[] { 10, 10, 0 } },
                new List<double[]> { new double[] { 20, 0, 0 }, new double[] { 20, 5, 0 }, new double[] { 4, 5, 0 } },
            });
            var (distance, point) = finder.FindNearest(new double[] { 6, 7, 0 });
            Assert.Equal(2.0, distance, 6);
            Assert.Equal(new double[] { 6, 5 }, new[] { point[0], point[1] });

            var points = new PointCache();
            points.UpdateCache(new List<double[]> { new double[] { 5, 5, 0 }, new double[] { 1, 1, 0 } });
            // (1, 1) is nearer the origin than (5, 5), and the found point comes back as its
            // coordinate array.
            Assert.Equal(1, points.FindNearestPoint(new double[] { 0, 0, 0 })[0]);
        }

        [Fact]
        public void NikonMeasureRequestIsFramedPerPacketForTheMode()
        {
            var form = TestEnv.NewMainForm();
            try
            {
                var protocol = new TS_protocol("Nikon", null, form);
                // The mode is set after the protocol is built, so FormatCommand reads it at call
                // time.
                form.TS_mode.Text = "Трек";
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
            // On the central meridian (longitude 39 equals lon_0) the easting is x_0, 300000,
            // which the returned tuple holds in latitude; longitude holds the northing.
            Assert.Equal(300000.0, onMeridian.latitude, 3);
            Assert.Equal(588337.192, onMeridian.longitude, 2);

            var shifted = transformer.TransformFromWgs84(39.0, 55.0, 100.0, krass + " +towgs84=23.57,-140.95,-79.8,0,0.35,0.79,-0.22");
            // The +towgs84 shift moves the point about 116 m east and 6 m south.
            Assert.InRange(shifted.latitude, 300115.86, 300115.90);
            Assert.InRange(shifted.longitude, 588331.13, 588331.17);
        }

        [Fact]
        public void RtcmLambertParametersProjectWithLambertNotTransverseMercator()
        {
            // 1021 with a zero shift and 1026 (LCC 2SP on WGS84), as UniversalRTK hands them on.
            var transformer = new TelteVio.Devices.RtcmCoordTransformer();
            transformer.UpdateHelmertParameters(new TelteVio.Devices.HelmertParameters { UtilizedMessagesMask = 0x08 });
            transformer.UpdateProjectionParameters(new TelteVio.Devices.ProjectionParameters
            {
                OriginLatitude = 45, OriginLongitude = 39, StandardParallel1 = 44, StandardParallel2 = 46, FalseEasting = 500000
            });
            // EPSG Guidance Note 7-2 LCC 2SP formulas give 539280.043, 22344.614 (Transverse Mercator would give 539286.02, 22348.38).
            var local = transformer.TransformWgs84ToLocal(39.5, 45.2, 0);
            // Two-decimal precision separates the projections, whose results differ by about 6 m
            // in the first coordinate and 4 m in the second.
            Assert.Equal(539280.043, local[0], 2);
            Assert.Equal(22344.614, local[1], 2);
        }
    }
}
