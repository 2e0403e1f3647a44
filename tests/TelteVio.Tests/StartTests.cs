/*
 * Starts the main window twice against the same app-data folder: it checks the default tab layout
 * and radio button, changes a setting and closes the window, then checks that settings.txt carries
 * the change into the next start.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TelteVio.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowLaysOutItsTabsAndKeepsSettingsAcrossStarts()
        {
            var form = TestEnv.NewMainForm();
            // The default layout has 4 and 6 tabs, with Button17 and button19 sitting in their
            // layout panels.
            Assert.Equal(4, form.TabControl1.TabPages.Count);
            Assert.Equal(6, form.TabControl2.TabPages.Count);
            Assert.Same(form.tableLayoutPanel9, form.Button17.Parent);
            Assert.Same(form.tableLayoutPanel15, form.button19.Parent);
            // A fresh start selects RadioButton3.
            Assert.True(form.RadioButton3.Checked);

            form.RadioButton4.Checked = true;
            form.TextBox13.Text = "57";
            TestEnv.Close(form);
            // Closing the window writes the settings as Name.Property=Value lines.
            Assert.Contains("RadioButton4.Checked=True", File.ReadAllLines(Path.Combine(TestEnv.AppData, "settings.txt")));

            var next = TestEnv.NewMainForm();
            Assert.True(next.RadioButton4.Checked);
            // The next start uses the dark theme.
            Assert.False(next.main_isLightTheme);
            // Put back so later tests start from the default.
            next.RadioButton3.Checked = true;
            TestEnv.Close(next);
        }
    }
}
