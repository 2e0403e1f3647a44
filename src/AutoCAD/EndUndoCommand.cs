namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для конца группы операций Undo
    /// </summary>
    public class EndUndoCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Closes the group opened by StartUndoCommand.
            acadInstance.EndUndo();
        }
    }
}
