/*
 * Holds one shared set of receiver and antenna details in static properties that any code can read
 * or write, and Reset returns the strings to empty and the numbers to zero. The static constructor
 * also makes the invariant culture the default for threads before the class is first used.
 */
using System.Globalization;
using System.Security.Policy;


namespace TelteVio
{
    public static class GNSS_ver_data
    {
        public static string board
        { get; set; }

        public static string protocol
        { get; set; }

        public static string imu_status { get; set; }
        public static string oem
        { get; set; }

        public static string name
        { get; set; }

        public static double R
        { get; set; }

        public static double H
        { get; set; }
        public static double HL1
        { get; set; }
        public static double HL2
        { get; set; }
        public static double INS_AntennaHeight
        { get; set; }
        static GNSS_ver_data()
        {
            // This runs once, before the first access to any member. It only sets the default for
            // threads that have not chosen their own culture.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        }
        public static void Reset()
        {
            imu_status = "";
            protocol = "";
            board = "";
            oem = "";
            name = "";
            R = 0;
            H = 0;
            HL1 = 0;
            HL2 = 0;
            INS_AntennaHeight = 0;
        }

    }

}
