namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для повтора операции
    /// </summary>
    public class RedoCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.Redo();
        }
    }
}
