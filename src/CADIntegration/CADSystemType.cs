/*
 * Enumerates the CAD back ends, with fixed integer values from 0 to 3.
 */
namespace TelteVio.CADIntegration
{
    public enum CADSystemType
    {
        AutoCAD = 0,
        ValreTia = 1,
        NanoCAD = 2,
        CustomEditor = 3
    }
}
