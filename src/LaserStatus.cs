/*
 * Lists laser and measurement states, with Unknown as the zero default.
 */
namespace TelteVio
{
    public enum LaserStatus
    {
        Unknown = 0,
        LaserOn = 1,
        LaserOff = 2,
        MeasurementStarted = 3,
        MeasurementResult = 4
    }
}
