namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для создания нового чертежа
    /// </summary>
    public class CreateNewDrawingCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.CreateNewDrawing();
        }
    }
}
