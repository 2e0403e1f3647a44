namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для удаления выделенных объектов
    /// </summary>
    public class DeleteSelectedObjectsCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters; acts on the current selection.
            acadInstance.DeleteSelectedObjects();
        }
    }
}
