namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для обновления отображения
    /// </summary>
    public class UpdateCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.update();
        }
    }
}
