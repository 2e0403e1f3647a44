/*
 * Exposes the application version as a compile-time string constant.
 */
namespace TelteVio
{
    public static class AppInfo
    {
        public const string Version = "3.0.0.23";
    }
}
