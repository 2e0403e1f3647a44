using System;
using System.Diagnostics;
using System.IO;

namespace TelteVio
{
    /// <summary>
    /// Запуск и остановка скрипта AutoHotkey режима Parsec (сенсорная панель для AutoCAD).
    /// The script "ParsecTouchpad.ahk" lies next to the exe and is run by AutoHotkey.exe from
    /// %ProgramFiles%\AutoHotkey.
    /// </summary>
    public class AhkScriptManager : IDisposable
    {
        private static readonly string ScriptPath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParsecTouchpad.ahk");
        private static readonly string AhkPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "AutoHotkey", "AutoHotkey.exe");

        private Process _process;

        /// <summary>
        /// Returns true when the script is running (already or now started), false when
        /// AutoHotkey or the script is missing or the process cannot be started.
        /// </summary>
        public bool StartScript()
        {
            if (_process != null && !_process.HasExited)
                return true;

            if (!File.Exists(AhkPath))
            {
                Console.WriteLine($"AutoHotkey не найден: {AhkPath}");
                return false;
            }

            if (!File.Exists(ScriptPath))
            {
                Console.WriteLine($"Скрипт AHK не найден: {ScriptPath}");
                return false;
            }

            try
            {
                _process = Process.Start(new ProcessStartInfo
                {
                    FileName = AhkPath,
                    Arguments = "\"" + ScriptPath + "\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
                return _process != null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка запуска скрипта AHK: {ex.Message}");
                _process = null;
                return false;
            }
        }

        public void StopScript()
        {
            if (_process == null)
                return;

            if (!_process.HasExited)
            {
                _process.Kill();
            }
            _process.Dispose();
            _process = null;
        }

        public void Dispose()
        {
            StopScript();
        }
    }
}
