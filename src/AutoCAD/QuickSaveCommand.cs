namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для быстрого сохранения чертежа
    /// </summary>
    public class QuickSaveCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.SaveDrawing();
        }
    }
}
