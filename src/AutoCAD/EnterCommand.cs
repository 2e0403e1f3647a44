namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для отправки Enter в AutoCAD
    /// </summary>
    public class EnterCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.Enter();
        }
    }
}
