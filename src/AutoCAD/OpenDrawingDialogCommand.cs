namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для открытия диалога открытия чертежа
    /// </summary>
    public class OpenDrawingDialogCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Takes no parameters; the file is chosen in the dialog.
            acadInstance.OpenDrawingDialog();
        }
    }
}
