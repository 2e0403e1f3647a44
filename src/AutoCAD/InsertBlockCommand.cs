/*
 * Inserts a block from FilePath at (X, Y, Z) with one uniform Scale via acad.InsertBlock and keeps
 * the returned reference in InsertedBlock for callers to use after Execute.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для вставки блока
    /// </summary>
    public class InsertBlockCommand : IAutoCADCommand
    {
        public string FilePath { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Scale { get; set; }
        public AcadBlockReference InsertedBlock { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                InsertedBlock = acadInstance.InsertBlock(FilePath, X, Y, Z, Scale);
                if (InsertedBlock != null)
                {
                    System.Console.WriteLine("Блок вставлен: " + FilePath);
                }
            }
            catch (System.Exception ex)
            {
                // InsertedBlock is not reset here, so it may still hold a block from an earlier
                // Execute.
                System.Console.WriteLine("Ошибка вставки блока: " + ex.Message);
            }
        }
    }
}
