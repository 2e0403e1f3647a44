/*
 * Defines combinable uint status flags, one bit each; for example, Ready combined with Inaccurate
 * gives 6.
 */
using System;

namespace TelteVio
{
    [Flags]
    public enum StatusBits : uint
    {
        Finit = 1u,
        Ready = 2u,
        Inaccurate = 4u,
        TiltReject = 8u,
        GnssReject = 16u,
        FReset = 32u,
        FixRlsStage1 = 64u,
        FixRlsStage2 = 128u,
        FixRlsStage3 = 256u,
        FixRlsStage4 = 512u,
        FixRlsOK = 1024u
    }
}
