namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для сохранения чертежа с указанным именем
    /// </summary>
    public class SaveDrawingWithNameCommand : IAutoCADCommand
    {
        public string FullFileName { get; set; }

        public void Execute(acad acadInstance)
        {
            // FullFileName is passed through without checks.
            acadInstance.SaveDrawing_Name(FullFileName);
        }
    }
}
