/*
 * Adapts an acad instance to the ICADSystem interface by forwarding view, zoom and save requests
 * to an AutoCADService that is created and started in the constructor. Most operations first check
 * IsConnected and return quietly when it is false, so callers get a completed task instead of an
 * error. DisconnectAsync and Dispose both stop the shared service. The remaining interface members
 * throw NotSupportedException.
 */
using TelteVio.AutoCAD;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelteVio.CADIntegration;

namespace TelteVio.CADIntegration
{
    /// <summary>
    /// Интеграция с AutoCAD
    /// </summary>
    public class AutoCADIntegration : ICADSystem
    {
        /// <summary>
        /// The wrapped AutoCAD handle. Its own IsConnected flag decides whether every guarded
        /// operation does anything.
        /// </summary>
        private readonly acad _acadInstance;
        /// <summary>
        /// One service per integration, built from the same acad instance. Zoom, centering, update,
        /// top view, save and quick-save calls all go through it.
        /// </summary>
        private readonly AutoCADService _autoCADService;

        public string SystemName => "AutoCAD";
        public CADSystemType SystemType => CADSystemType.AutoCAD;
        /// <summary>
        /// Both conditions must hold. The constructor rejects null, so in practice this reflects
        /// only the instance's own connection state.
        /// </summary>
        public bool IsConnected => _acadInstance != null && _acadInstance.IsConnected;

        public AutoCADIntegration(acad acadInstance)
        {
            // Null is rejected before the service is constructed, so AutoCADService never receives
            // a null instance.
            _acadInstance = acadInstance ?? throw new ArgumentNullException(nameof(acadInstance));
            _autoCADService = new AutoCADService(acadInstance);
            // The service is started here rather than in ConnectAsync, so guarded operations work
            // as soon as construction succeeds.
            _autoCADService.Start();
        }

        // ==================== ICADSystem Implementation ====================

        public Task<bool> ConnectAsync(string connectionString = null)
        {
            // No connection is attempted and connectionString is ignored. The task only reports
            // the state the acad instance already has.
            return Task.FromResult(IsConnected);
        }

        public Task DisconnectAsync()
        {
            // Stops the same service that Dispose stops. The acad instance itself is left
            // untouched.
            _autoCADService?.Stop();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Вставка точки (реализация ICADSystem)
        /// </summary>
        public async Task InsertPointAsync(string name, double north, double east, double height, string description = null)
        {
            // When disconnected, the method returns without an error, just like the other guarded
            // methods.
            if (!IsConnected) return;

            // Block paths are built by plain concatenation with a backslash. For example, a folder
            // of "C:\Data" gives "C:\Data\rc_target.dwg".
            string blockPath = Survey.folderPath + "\\rc_target.dwg";

            // The callback receives five references (block, text, line, stake block, stake line)
            // and only writes a debug message with the coordinates.
            var command = new UpdateMapCommand((blockRef, textRef, lineRef, stakeBlockRef, stakeLineRef) =>
            {
                System.Diagnostics.Debug.WriteLine($"AutoCAD: точка {name} вставлена в ({east}, {north}, {height})");
            })
            {
                // Survey axes map crosswise: east becomes X and north becomes Y, which is the
                // reverse of the parameter order.
                X = east,
                Y = north,
                Z = height,
                Quality = 4,
                BlockFilePath = blockPath,
                StakeBlockFilePath = Survey.folderPath + "\\rc_stake.dwg",
                Is3DView = false,
                CenterView = true,
                ResetAngle = false,
                ShowTSLine = false,
                IsStakeMode = false
            };
        }

        /// <summary>
        /// Увеличение масштаба (реализация ICADSystem)
        /// </summary>
        public async Task ZoomInAsync()
        {
            if (!IsConnected) return;
            // Zooming in and out are fixed cases of ZoomScaledAsync: a factor of 2.0 here and 0.5
            // in ZoomOutAsync.
            await _autoCADService.ZoomScaledAsync(2.0);
        }

        /// <summary>
        /// Уменьшение масштаба (реализация ICADSystem)
        /// </summary>
        public async Task ZoomOutAsync()
        {
            if (!IsConnected) return;
            await _autoCADService.ZoomScaledAsync(0.5);
        }

        /// <summary>
        /// Увеличение масштаба до размера всех объектов (реализация ICADSystem)
        /// </summary>
        public async Task ZoomExtentsAsync()
        {
            if (!IsConnected) return;
            await _autoCADService.ZoomExtentsAsync();
        }

        /// <summary>
        /// Обновление вида чертежа (реализация ICADSystem)
        /// </summary>
        public async Task UpdateViewAsync()
        {
            if (!IsConnected) return;
            await _autoCADService.UpdateAsync();
        }

        /// <summary>
        /// Переключение чертежа в режим вида сверху (реализация ICADSystem)
        /// </summary>
        public async Task SetTopViewAsync()
        {
            if (!IsConnected) return;
            await _autoCADService.SetTopViewAsync();
        }

        /// <summary>
        /// Центрирование по точке (реализация ICADSystem)
        /// </summary>
        public async Task CenterViewAsync(double north, double east)
        {
            if (!IsConnected) return;
            // The service takes east before north, matching the X/Y order used when inserting
            // points.
            await _autoCADService.CenterViewAutoAsync(east, north, false);
        }

        /// <summary>
        /// Увеличение масштаба к точке (реализация ICADSystem)
        /// </summary>
        public async Task ZoomToPointAsync(double north, double east)
        {
            // Only centers the view on the point; the zoom scale stays the same.
            await CenterViewAsync(north, east);
        }

        /// <summary>
        /// These are expression-bodied and not async, so the exception is thrown at the call itself
        /// rather than stored in a returned task.
        /// </summary>
        public Task InsertPointsAsync(IEnumerable<SurveyPoint> points) => throw new NotSupportedException();
        public Task StartLinearObjectAsync(string description) => throw new NotSupportedException();
        public Task AddLinearPointAsync(string description, string pointName, double north, double east, double height) => throw new NotSupportedException();
        public Task EndLinearObjectAsync(string description) => throw new NotSupportedException();
        public Task StartAreaObjectAsync(string description) => throw new NotSupportedException();
        public Task AddAreaPointAsync(string description, string pointName, double north, double east, double height) => throw new NotSupportedException();
        public Task EndAreaObjectAsync(string description) => throw new NotSupportedException();
        public Task PanToPointAsync(double north, double east) => throw new NotSupportedException();
        public Task CreateTextAsync(double north, double east, double height, string text, double textHeight, int colorIndex) => throw new NotSupportedException();
        public Task CreateBlockAsync(string blockFilePath, double north, double east, double height, double scale, double rotation = 0) => throw new NotSupportedException();
        public Task CreateLineAsync(double north1, double east1, double height1, double north2, double east2, double height2) => throw new NotSupportedException();
        public Task CreatePolylineAsync(IEnumerable<SurveyPoint> points, bool closed = false) => throw new NotSupportedException();
        public Task ClearAllAsync() => throw new NotSupportedException();
        public Task UndoAsync() => throw new NotSupportedException();

        public void Dispose()
        {
            // Performs the same stop as DisconnectAsync, so disposing after disconnecting calls
            // Stop a second time.
            _autoCADService?.Stop();
        }

        /// <summary>
        /// Сохранение точки с полилиниями
        /// </summary>
        public async Task<AutoCADService.SavePointResult> SavePointAsync(double x, double y, double z, string pointNumber,
            string code, string attribute, bool is3DView, bool is3DLine,
            dynamic polylineRef = null, dynamic polyline3DRef = null, dynamic mlineRef = null, bool relief = false, bool center = false)
        {
            // Returns null instead of a result when disconnected, so callers must check for null
            // before using the returned SavePointResult.
            if (!IsConnected) return null;

            return await _autoCADService.SavePointAsync(x, y, z, pointNumber, code, attribute,
                is3DView, is3DLine, polylineRef, polyline3DRef, mlineRef);
        }

        /// <summary>
        /// Увеличить/уменьшить текущее отображение на факторе (реализация ICADSystem)
        /// </summary>
        public async Task ZoomScaledAsync(double scaleFactor)
        {
            if (!IsConnected) return;
            // The factor is passed through unchanged; values above 1 zoom in and values below 1
            // zoom out, as the fixed 2.0 and 0.5 calls show.
            await _autoCADService.ZoomScaledAsync(scaleFactor);
        }

        public async Task WindowLeftAsync()
        {
            if (!IsConnected) return;
        }

        public async Task WindowRightAsync()
        {
            if (!IsConnected) return;
        }

        /// <summary>
        /// Сохранить проект (реализация ICADSystem)
        /// </summary>
        public async Task SaveProjectAsync()
        {
            if (!IsConnected) return;
            // Saving goes through the service's quick-save, so it is skipped silently when
            // disconnected.
            await _autoCADService.QuickSaveAsync();
        }
    }
}
