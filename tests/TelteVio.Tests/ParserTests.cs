/*
 * Checks the two GNSS line parsers on their own, without the window: a line is valid only when its
 * checksum after '*' matches, and the fields are still read when it does not.
 */
using TelteVio;
using Xunit;

namespace TelteVio.Tests
{
    // Rules the GNSS stream rests on: the $laser and $INS.NAVI checksums and fields.
    public class ParserTests
    {
        [Fact]
        public void LaserResultIsValidOnlyWithItsChecksum()
        {
            var parser = new LaserMessageParser();
            // Field 1 (5) gives the measurement-result status; the distance is the next field.
            var good = parser.ParseMessage("$laser,5,12.345,0.5,0.2,10.0,1.0,2.0,3.0,0.5,0,0,0*6E");
            Assert.True(good.IsValid);
            Assert.Equal(LaserStatus.MeasurementResult, good.Status);
            Assert.Equal(12.345, good.MeasurementResult.Distance, 3);

            // Only the last checksum character differs, so IsValid is false while the distance is
            // still parsed.
            var bad = parser.ParseMessage("$laser,5,12.345,0.5,0.2,10.0,1.0,2.0,3.0,0.5,0,0,0*6F");
            Assert.False(bad.IsValid);
            Assert.Equal(12.345, bad.MeasurementResult.Distance, 3);
        }

        [Fact]
        public void InsNaviLineGivesPositionAttitudeAndSolution()
        {
            var p = new InsNaviParser();
            // Parse returns true only for a matching checksum, then fills position, heading in
            // radians and solution state.
            Assert.True(p.Parse("$INS.NAVI,345600.00,55.752057,37.609463,150.123,0.01,0.02,0.00,0.0100,0.0200,1.5708,0,0,0,0,0,0,0,0,1024,001E0400*1E"));
            Assert.Equal(55.752057, p.Latitude, 6);
            Assert.Equal(37.609463, p.Longitude, 6);
            Assert.Equal(1.5708, p.PathRad, 4);
            Assert.True(p.HasSolution);

            // One character changed on the line (…752058…): the checksum no longer matches.
            Assert.False(p.Parse("$INS.NAVI,345600.00,55.752058,37.609463,150.123,0.01,0.02,0.00,0.0100,0.0200,1.5708,0,0,0,0,0,0,0,0,1024,001E0400*1E"));
        }
    }
}
