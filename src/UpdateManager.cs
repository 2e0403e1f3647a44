/*
 * Checks a server XML file for a newer program version and, if the user agrees, downloads an
 * installer, starts it elevated and closes the program. CheckForUpdatesAsync downloads the XML,
 * parses it into an UpdateInfo and compares that version with the one given at construction.
 * Failures along the way end in an error message box rather than an exception. The installer is
 * saved to the temp folder and started with the arguments from the XML, after which the
 * application exits.
 */
using System;
using System.Net;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;

namespace TelteVio
{
    public class UpdateManager
    {
        // URL к XML файлу обновлений
        private readonly string _updateXmlUrl;
        /// <summary>
        /// Installed version, compared against the server's and shown in the update dialog.
        /// </summary>
        private readonly Version _currentVersion;

        public UpdateManager(string updateXmlUrl, Version currentVersion)
        {
            _updateXmlUrl = updateXmlUrl;
            _currentVersion = currentVersion;
        }

        /// <summary>
        /// Every path ends in a message box: no connection, bad XML, an update offer, already
        /// current, or an unexpected exception.
        /// </summary>
        public async Task CheckForUpdatesAsync()
        {
            try
            {
                var xmlContent = await DownloadXmlAsync(_updateXmlUrl);
                // DownloadXmlAsync turns any network failure into null, so a failed request and an
                // empty reply both get the connection error.
                if (string.IsNullOrEmpty(xmlContent))
                {
                    ShowError("Не удалось подключиться к серверу обновлений.");
                    return;
                }

                var updateInfo = ParseUpdateXml(xmlContent);
                if (updateInfo == null)
                {
                    ShowError("Ошибка в файле обновлений на сервере.");
                    return;
                }

                // Version compares component by component, so 1.2.10 is newer than 1.2.9. A
                // missing component counts as lower, so a server value of 1.2.0 is newer than an
                // installed 1.2.
                if (updateInfo.Version > _currentVersion)
                {
                    ShowUpdateAvailableDialog(updateInfo);
                }
                else
                {
                    ShowInfo("У вас установлена последняя версия программы.");
                }
            }
            catch (Exception ex)
            {
                ShowError("Ошибка при проверке обновлений: " + ex.Message);
            }
        }

        private async Task<string> DownloadXmlAsync(string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    return await client.DownloadStringTaskAsync(url);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Expects a root element named item with version and url children and an optional args
        /// child. A missing root, an empty required value, an unparsable version or malformed XML
        /// all yield null instead of throwing.
        /// </summary>
        private UpdateInfo ParseUpdateXml(string xmlContent)
        {
            try
            {
                var xdoc = XDocument.Parse(xmlContent);
                var item = xdoc.Element("item");
                if (item == null) return null;

                var version = item.Element("version")?.Value;
                var url = item.Element("url")?.Value;
                // An absent args element becomes an empty string, so the installer then starts
                // without arguments.
                var args = item.Element("args")?.Value ?? "";

                if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(url)) return null;

                Version ver;
                if (!Version.TryParse(version, out ver)) return null;

                return new UpdateInfo { Version = ver, Url = url, Args = args };
            }
            catch
            {
                return null;
            }
        }

        private void ShowUpdateAvailableDialog(UpdateInfo updateInfo)
        {
            string message = $"Доступна новая версия: {updateInfo.Version}\n" +
                             $"Установленная версия: {_currentVersion}\n\n" +
                             "Обновить сейчас?\n(Программа закроется и запустится установщик)";

            var result = MessageBox.Show(message, "Доступно обновление", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

            if (result == DialogResult.Yes)
            {
                // The download runs on a thread-pool task that is not awaited, so this method
                // returns as soon as the dialog closes.
                Task.Run(async () => await DownloadAndRunInstallerAsync(updateInfo));
            }
        }

        private async Task DownloadAndRunInstallerAsync(UpdateInfo updateInfo)
        {
            // Fixed file name in the temp folder, so each update overwrites the previous download.
            string tempPath = Path.Combine(Path.GetTempPath(), "TelteVio_Update.exe");

            try
            {
                using (var client = new WebClient())
                {
                    // The installer is launched from the completion event only when it reports no
                    // error, so a failed download is not run.
                    client.DownloadFileCompleted += (s, e) =>
                    {
                        if (e.Error != null)
                        {
                            ShowError("Ошибка скачивания: " + e.Error.Message);
                            return;
                        }

                        RunInstaller(tempPath, updateInfo.Args);
                    };

                    await client.DownloadFileTaskAsync(new Uri(updateInfo.Url), tempPath);
                }
            }
            catch (Exception ex)
            {
                ShowError("Ошибка при скачивании обновления: " + ex.Message);
            }
        }

        private void RunInstaller(string installerPath, string args)
        {
            try
            {
                // Shell execution is required for the runas verb, which asks Windows for
                // elevation. If the user declines, Process.Start throws and the program stays open
                // with an error message.
                var psi = new ProcessStartInfo
                {
                    FileName = installerPath,
                    Arguments = args,
                    UseShellExecute = true,
                    Verb = "runas"
                };

                Process.Start(psi);
                Application.Exit();
            }
            catch (Exception ex)
            {
                ShowError("Не удалось запустить установщик: " + ex.Message);
            }
        }

        private void ShowError(string message)
        {
            MessageBox.Show(message, "Ошибка обновления", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ShowInfo(string message)
        {
            MessageBox.Show(message, "Проверка обновлений", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Update details read from the server XML. ParseUpdateXml builds it only with a parsed
    /// Version, a non-empty Url and a non-null Args.
    /// </summary>
    public class UpdateInfo
    {
        public Version Version { get; set; }
        public string Url { get; set; }
        public string Args { get; set; }
    }
}
