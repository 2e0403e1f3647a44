namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для полного вида
    /// </summary>
    public class ZoomExtentsCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.ZoomExtents();
        }
    }
}
