/*
 * Defines laser status states and a flags enum of eleven single bits, 0 through 10. Because the
 * values are flags, several can be combined in one unsigned status word and tested separately.
 */
using System;
using System.Windows.Forms;
using TelteVio.Devices;

namespace TelteVio
{
    public enum LaserStatus
    {
        Unknown,
        LaserOn,
        LaserOff,
        MeasurementStarted,
        MeasurementResult
    }

    [Flags]
    public enum StatusBits : uint
    {
        Finit = 1u << 0,
        Ready = 1u << 1,
        Inaccurate = 1u << 2,
        TiltReject = 1u << 3,
        GnssReject = 1u << 4,
        FReset = 1u << 5,
        FixRlsStage1 = 1u << 6,
        FixRlsStage2 = 1u << 7,
        FixRlsStage3 = 1u << 8,
        FixRlsStage4 = 1u << 9,
        FixRlsOK = 1u << 10,
    }
}
