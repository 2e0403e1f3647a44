namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для операции отмены
    /// </summary>
    public class UndoCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.Undo();
        }
    }
}
