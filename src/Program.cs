using System;
using System.Windows.Forms;

namespace TelteVio
{
    internal static class Program
    {
        /// <summary>
        /// The licence is checked at every start, before the main window exists; when the check
        /// answers false the program ends. No GNSS time is known yet, so the check takes its
        /// time from the network (or the local clock).
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool licenseValid = LicenseManager.ValidateOnStartupAsync(string.Empty, string.Empty).GetAwaiter().GetResult();
            if (!licenseValid)
            {
                // Программа будет закрыта
                return;
            }

            Application.Run(new MainForm());
        }
    }
}
