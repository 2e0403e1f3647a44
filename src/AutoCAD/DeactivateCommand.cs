namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для снятия фокуса с окна AutoCAD
    /// </summary>
    public class DeactivateCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.Deactivate();
        }
    }
}
