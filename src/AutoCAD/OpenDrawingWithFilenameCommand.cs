namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для открытия чертежа по имени файла
    /// </summary>
    public class OpenDrawingWithFilenameCommand : IAutoCADCommand
    {
        public string FullFilename { get; set; }

        public void Execute(acad acadInstance)
        {
            // FullFilename is passed through without checks.
            acadInstance.OpenDrawing_filename(FullFilename);
        }
    }
}
