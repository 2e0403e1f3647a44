namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для интерактивного зума к точке
    /// </summary>
    public class InteractiveZoomPointCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters; the point is picked inside acad.
            acadInstance.InteractiveZoomPoint();
        }
    }
}
