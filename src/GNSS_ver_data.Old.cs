/*
 * Holds one process-wide set of GNSS receiver values as static properties: three strings and five
 * doubles, which Reset returns to empty strings and zeros. The static constructor runs before the
 * first member access and makes the invariant culture the default for threads that have not set
 * their own culture, so number formatting and parsing follow invariant rules once this class is
 * touched.
 */
using System.Globalization;

namespace TelteVio
{
    public static class GNSS_ver_data
    {
        // ============ СТАТИЧЕСКИЙ КОНСТРУКТОР ДЛЯ УСТАНОВКИ ЛОКАЛИ ============
        static GNSS_ver_data()
        {
            // Фиксируем локаль инвариантную для всего домена GNSS_ver_data
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }
        // ============ КОНЕЦ СТАТИЧЕСКОГО КОНСТРУКТОРА ============

        public static string board { get; set; }
        public static string oem { get; set; }
        public static string name { get; set; }
        public static double R { get; set; }
        public static double H { get; set; }
        public static double HL1 { get; set; }
        public static double HL2 { get; set; }
        public static double INS_AntennaHeight { get; set; }

        /// <summary>
        /// Before the first call the strings are null by default; after Reset they are empty, so
        /// readers can use them without null checks.
        /// </summary>
        public static void Reset()
        {
            board = "";
            oem = "";
            name = "";
            R = 0.0;
            H = 0.0;
            HL1 = 0.0;
            HL2 = 0.0;
            INS_AntennaHeight = 0.0;
        }
    }
}
