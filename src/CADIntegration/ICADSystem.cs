/*
 * Defines the contract every CAD backend implements, with every operation returned as a task so
 * callers can await them uniformly: connection handling, point insertion, view navigation, linear
 * and area object building, entity creation, clearing and undo. CADCommandDispatcher checks
 * IsConnected before calling members, and CADSystemFactory picks an implementation by
 * CADSystemType. SurveyPoint carries point data for the batch and polyline methods.
 * CADCommandResult is what the dispatcher returns for each command.
 */
using TelteVio.AutoCAD;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelteVio.CADIntegration
{
    
    public interface ICADSystem : IDisposable
    {

        string SystemName { get; }


        CADSystemType SystemType { get; }


        bool IsConnected { get; }




        /// <summary>
        /// ValreTiaIntegration reads the string as host:port and returns false instead of throwing
        /// when the connection fails.
        /// </summary>
        Task<bool> ConnectAsync(string connectionString = null);


        Task DisconnectAsync();




        Task InsertPointAsync(string name, double north, double east, double height, string description = null);


        Task InsertPointsAsync(IEnumerable<SurveyPoint> points);


        /// <summary>
        /// ValreTiaIntegration sends y before x, putting y in the north slot and x in the east
        /// slot.
        /// </summary>
        Task<AutoCADService.SavePointResult> SavePointAsync(
            double x, double y, double z,
            string pointNumber, string code, string attribute,
            bool is3DView, bool is3DLine,
            object polylineRef = null, object polyline3DRef = null,
            object mlineRef = null, bool relief = false, bool center = false);




        Task ZoomInAsync();


        Task ZoomOutAsync();


        Task ZoomScaledAsync(double scaleFactor);


        Task ZoomExtentsAsync();


        Task UpdateViewAsync();


        Task SetTopViewAsync();


        Task CenterViewAsync(double north, double east);


        Task ZoomToPointAsync(double north, double east);


        Task PanToPointAsync(double north, double east);


        Task WindowLeftAsync();


        Task WindowRightAsync();


        Task SaveProjectAsync();




        Task StartLinearObjectAsync(string description);


        Task AddLinearPointAsync(string description, string pointName, double north, double east, double height);


        Task EndLinearObjectAsync(string description);


        Task StartAreaObjectAsync(string description);


        Task AddAreaPointAsync(string description, string pointName, double north, double east, double height);


        Task EndAreaObjectAsync(string description);




        Task CreateTextAsync(double north, double east, double height, string text,
            double textHeight, int colorIndex);


        Task CreateBlockAsync(string blockFilePath, double north, double east, double height,
            double scale, double rotation = 0);


        Task CreateLineAsync(double north1, double east1, double height1,
            double north2, double east2, double height2);


        Task CreatePolylineAsync(IEnumerable<SurveyPoint> points, bool closed = false);




        Task ClearAllAsync();


        Task UndoAsync();
    }




    /// <summary>
    /// CADSystemFactory builds only AutoCAD and ValreTia; NanoCAD and CustomEditor make it throw
    /// NotImplementedException.
    /// </summary>
    public enum CADSystemType
    {
        AutoCAD,
        ValreTia,
        NanoCAD,
        CustomEditor
    }




    public class SurveyPoint
    {

        public string Name { get; set; }


        public double North { get; set; }


        public double East { get; set; }


        public double Height { get; set; }


        public string Description { get; set; }


        public bool IsLinear { get; set; }


        public int LinearOrder { get; set; }


        public bool IsArea { get; set; }


        public int AreaOrder { get; set; }


        /// <summary>
        /// Starts as an empty dictionary, so a new point has non-null Properties unless null is
        /// assigned.
        /// </summary>
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }




    public class CADCommandResult
    {

        public bool Success { get; set; }


        public string ErrorMessage { get; set; }


        /// <summary>
        /// CADCommandDispatcher never sets this, so it is null in every result the dispatcher
        /// returns.
        /// </summary>
        public object ReturnValue { get; set; }
    }
}
