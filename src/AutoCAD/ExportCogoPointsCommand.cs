/*
 * Exports the points of the named group to FilePath through the acad instance and leaves the
 * outcome in Success, ExportedCount and ErrorMessage.
 */
using System;

namespace TelteVio.AutoCAD
{
    /// Команда для экспорта точек COGO
     public class ExportCogoPointsCommand : IAutoCADCommand
    {
        public string FilePath { get; set; }
        public string PointGroupName { get; set; }
        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }
        public int ExportedCount { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                Success = acadInstance.ExportCogoPoints(FilePath, PointGroupName, out int count);
                // ExportedCount takes whatever count the call reported, even when it returned
                // false.
                ExportedCount = count;
                
                if (!Success)
                {
                    ErrorMessage = "Не удалось экспортировать точки";
                }
            }
            catch (Exception ex)
            {
                Success = false;
                // After an exception ExportedCount keeps its previous value, 0 on a fresh
                // instance.
                ErrorMessage = ex.Message;
                Console.WriteLine($"[ExportCogoPointsCommand] Ошибка: {ex.Message}");
            }
        }
    }
}
