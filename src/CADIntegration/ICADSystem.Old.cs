/*
 * Declares the asynchronous contract for a disposable CAD back end. It covers connecting and
 * disconnecting, inserting survey points, and building linear and area objects point by point. It
 * also covers view navigation, drawing primitives, clearing, undo and saving. Every operation
 * returns a Task, and ConnectAsync reports success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelteVio.CADIntegration
{
    public interface ICADSystem : IDisposable
    {
        string SystemName { get; }
        /// <summary>
        /// SystemType ties each implementation to one value of CADSystemType.
        /// </summary>
        CADSystemType SystemType { get; }
        bool IsConnected { get; }

        Task<bool> ConnectAsync(string connectionString = null);
        Task DisconnectAsync();

        Task InsertPointAsync(string name, double north, double east, double height, string description = null);
        Task InsertPointsAsync(IEnumerable<SurveyPoint> points);

        /// <summary>
        /// Linear and area objects are built over three calls, and each call carries the
        /// description string. The add calls also carry the point name and the north, east and
        /// height coordinates.
        /// </summary>
        Task StartLinearObjectAsync(string description);
        Task AddLinearPointAsync(string description, string pointName, double north, double east, double height);
        Task EndLinearObjectAsync(string description);

        Task StartAreaObjectAsync(string description);
        Task AddAreaPointAsync(string description, string pointName, double north, double east, double height);
        Task EndAreaObjectAsync(string description);

        Task ZoomExtentsAsync();
        Task ZoomToPointAsync(double north, double east);
        Task ZoomInAsync();
        Task ZoomOutAsync();
        Task PanToPointAsync(double north, double east);
        Task SetTopViewAsync();
        Task CenterViewAsync(double north, double east);
        Task UpdateViewAsync();

        Task CreateTextAsync(double north, double east, double height, string text, double textHeight, int colorIndex);
        Task CreateBlockAsync(string blockFilePath, double north, double east, double height, double scale, double rotation = 0);
        Task CreateLineAsync(double north1, double east1, double height1, double north2, double east2, double height2);
        Task CreatePolylineAsync(IEnumerable<SurveyPoint> points, bool closed = false);

        Task ClearAllAsync();
        Task UndoAsync();

        /// <summary>
        /// Unlike the other point methods, this one takes x, y and z. Its result type is nested in
        /// AutoCADService, so the interface depends on that class.
        /// </summary>
        Task<TelteVio.AutoCAD.AutoCADService.SavePointResult> SavePointAsync(double x, double y, double z, string pointNumber, string code, string attribute, bool is3DView, bool is3DLine, object polylineRef = null, object polyline3DRef = null, object mlineRef = null, bool relief = false, bool center = false);

        Task ZoomScaledAsync(double scaleFactor);
        Task WindowLeftAsync();
        Task WindowRightAsync();
        Task SaveProjectAsync();
    }
}
