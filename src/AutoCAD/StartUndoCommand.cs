namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для начала группы операций Undo
    /// </summary>
    public class StartUndoCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Pair each call with EndUndoCommand.
            acadInstance.StartUndo();
        }
    }
}
