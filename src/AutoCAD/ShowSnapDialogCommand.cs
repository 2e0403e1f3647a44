namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для показа диалога привязок
    /// </summary>
    public class ShowSnapDialogCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters.
            acadInstance.ShowSnapDialog();
        }
    }
}
