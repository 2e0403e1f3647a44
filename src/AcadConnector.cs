using System.Collections.Generic;

namespace TelteVio
{
    /// <summary>
    /// Подключение к AutoCAD для AutoCADHelper: поверх подключения класса acad.
    /// </summary>
    public class AcadConnector
    {
        private readonly acad _acad = new acad();

        // ProgID разных версий AutoCAD, от новой к старой
        public static IEnumerable<string> AutoCADVersions => new[]
        {
            "AutoCAD.Application.26", "AutoCAD.Application.25", "AutoCAD.Application.24",
            "AutoCAD.Application.23", "AutoCAD.Application.22", "AutoCAD.Application.21",
            "AutoCAD.Application.20", "AutoCAD.Application.19", "AutoCAD.Application.18",
            "AutoCAD.Application.17", "AutoCAD.Application"
        };

        public bool Connect(bool createIfNotRunning)
        {
            return createIfNotRunning ? _acad.Connect(null) : _acad.TryConnectToRunning();
        }

        public string GetAutoCADVersion()
        {
            return _acad.IsConnected ? (string)_acad.AcadApp.Version : null;
        }
    }
}
