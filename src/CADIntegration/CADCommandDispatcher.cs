/*
 * Routes drawing and view commands from the application to the ICADSystem that is currently set.
 * Each call is guarded by a connection check, and failures become results instead of exceptions.
 * Most commands go through ExecuteCommandAsync, which returns a CADCommandResult. SavePointAsync
 * is separate because it returns the backend's SavePointResult, or null on failure. Every step is
 * logged through OnLogMessage and the debug output. The active system is the only shared state:
 * SetActiveSystem replaces it, and Dispose releases it so that later commands report no active
 * system.
 */
using System;
using System.Threading.Tasks;
using TelteVio.AutoCAD;

namespace TelteVio.CADIntegration
{
    public class CADCommandDispatcher : IDisposable
    {
        private ICADSystem _activeSystem;
        public event Action<string> OnLogMessage;

        public ICADSystem ActiveSystem => _activeSystem;
        public bool HasActiveSystem => _activeSystem != null && _activeSystem.IsConnected;
        public string ActiveSystemName => _activeSystem?.SystemName ?? "Нет";
        /// <summary>
        /// Falls back to AutoCAD when no system is set, so this property alone cannot tell an
        /// AutoCAD session from an empty dispatcher; check HasActiveSystem as well.
        /// </summary>
        public CADSystemType ActiveSystemType => _activeSystem?.SystemType ?? CADSystemType.AutoCAD;

        public CADCommandDispatcher() { }

        public CADCommandDispatcher(ICADSystem cadSystem)
        {
            SetActiveSystem(cadSystem);
        }

        /// <summary>
        /// A connected previous system is asked to disconnect, but the returned task is not
        /// awaited, so this method returns before the disconnect finishes. The previous instance is
        /// not disposed here. Passing null clears the active system without logging.
        /// </summary>
        public void SetActiveSystem(ICADSystem newSystem)
        {
            if (_activeSystem != null && _activeSystem.IsConnected)
            {
                Log($"Отключение от {_activeSystem.SystemName}");
                _activeSystem.DisconnectAsync();
            }

            _activeSystem = newSystem;
            if (_activeSystem != null)
                Log($"Установлена система: {_activeSystem.SystemName}");
        }

        public async Task<CADCommandResult> InsertSurveyPointAsync(string name, double north, double east,
            double height, string description = null)
        {
            return await ExecuteCommandAsync(async () =>
                await _activeSystem.InsertPointAsync(name, north, east, height, description), $"InsertPoint: {name}");
        }

        /// <summary>
        /// Bypasses ExecuteCommandAsync and returns null when no connected system is set or the
        /// backend throws, with the reason only in the log. Otherwise it passes the backend's
        /// result through unchanged, which may itself be null.
        /// </summary>
        public async Task<AutoCADService.SavePointResult> SavePointAsync(
            double x, double y, double z,
            string pointNumber, string code, string attribute,
            bool is3DView, bool is3DLine,
            object polylineRef = null, object polyline3DRef = null,
            object mlineRef = null, bool relief = false, bool center = false)
        {
            if (_activeSystem == null || !_activeSystem.IsConnected)
            {
                Log("SavePoint: нет активной CAD-системы");
                return null;
            }

            try
            {
                // Coordinates are logged to three decimals with the current culture's separator;
                // for example, x = 1.23456 shows as 1.235.
                Log($"SavePoint: {pointNumber} [{x:F3}, {y:F3}, {z:F3}] код={code} relief={relief} center={center}");

                return await _activeSystem.SavePointAsync(x, y, z, pointNumber, code, attribute,
                    is3DView, is3DLine, polylineRef, polyline3DRef, mlineRef, relief, center);
            }
            catch (Exception ex)
            {
                Log($"SavePoint ошибка: {ex.Message}");
                return null;
            }
        }

        public async Task<CADCommandResult> ZoomInAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.ZoomInAsync(), "ZoomIn");
        }

        public async Task<CADCommandResult> ZoomOutAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.ZoomOutAsync(), "ZoomOut");
        }

        public async Task<CADCommandResult> ZoomExtentsAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.ZoomExtentsAsync(), "ZoomExtents");
        }

        public async Task<CADCommandResult> UpdateViewAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.UpdateViewAsync(), "UpdateView");
        }

        public async Task<CADCommandResult> SetTopViewAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.SetTopViewAsync(), "SetTopView");
        }

        public async Task<CADCommandResult> CenterViewAsync(double north, double east)
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.CenterViewAsync(north, east),
                $"CenterView: {north}, {east}");
        }

        /// <summary>
        /// The null check must come before the connection check, because the second one reads
        /// IsConnected and SystemName. A success result carries no ReturnValue. An exception
        /// becomes Success = false, keeping only its message.
        /// </summary>
        private async Task<CADCommandResult> ExecuteCommandAsync(
            Func<Task> command,
            string commandDescription)
        {
            if (_activeSystem == null)
            {
                var error = "Нет активной CAD-системы";
                Log($"Ошибка {commandDescription}: {error}");
                return new CADCommandResult { Success = false, ErrorMessage = error };
            }

            if (!_activeSystem.IsConnected)
            {
                var error = $"CAD-система {_activeSystem.SystemName} не подключена";
                Log($"Ошибка {commandDescription}: {error}");
                return new CADCommandResult { Success = false, ErrorMessage = error };
            }

            try
            {
                Log($"Выполнение: {commandDescription}");
                // Awaited inside the try so that synchronous throws and faulted tasks from the
                // backend both reach the catch.
                await command();
                return new CADCommandResult { Success = true };
            }
            catch (Exception ex)
            {
                Log($"Ошибка {commandDescription}: {ex.Message}");
                return new CADCommandResult { Success = false, ErrorMessage = ex.Message };
            }
        }

        private void Log(string message)
        {
            OnLogMessage?.Invoke(message);
            System.Diagnostics.Debug.WriteLine($"[CADDispatcher] {message}");
        }

        /// <summary>
        /// Disposing the system also closes a ValreTiaIntegration connection. The field is nulled
        /// so later commands return the no-system result instead of touching a disposed object.
        /// </summary>
        public void Dispose()
        {
            if (_activeSystem != null)
            {
                _activeSystem.Dispose();
                _activeSystem = null;
            }
        }

        /// <summary>
        /// The factor is passed through unchanged; ValreTiaIntegration sends it rounded to three
        /// decimals.
        /// </summary>
        public async Task<CADCommandResult> ZoomScaledAsync(double scaleFactor)
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.ZoomScaledAsync(scaleFactor),
                $"ZoomScaled: {scaleFactor}");
        }

        public async Task<CADCommandResult> WindowLeftAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.WindowLeftAsync(), "WindowLeft");
        }

        public async Task<CADCommandResult> WindowRightAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.WindowRightAsync(), "WindowRight");
        }

        public async Task<CADCommandResult> SaveProjectAsync()
        {
            return await ExecuteCommandAsync(async () => await _activeSystem.SaveProjectAsync(), "SaveProject");
        }
    }
}
