namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для открытия диалога сохранения чертежа
    /// </summary>
    public class SaveDrawingDialogCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters; the name is chosen in the dialog.
            acadInstance.SaveDrawingDialog();
        }
    }
}
