namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для закрытия чертежа
    /// </summary>
    public class CloseDrawingCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.CloseDrawing();
        }
    }
}
