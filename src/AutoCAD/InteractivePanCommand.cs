namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для интерактивной панорамы
    /// </summary>
    public class InteractivePanCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters; the pan runs inside acad.
            acadInstance.InteractivePanWithCommand();
        }
    }
}
