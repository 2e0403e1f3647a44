/*
 * Deletes each object in a list by running a separate DeleteObjectCommand per item, counts those
 * that report Success, then logs deleted versus total.
 */
using System.Collections.Generic;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для удаления нескольких объектов
    /// </summary>
    public class DeleteMultipleObjectsCommand : IAutoCADCommand
    {
        public List<object> ObjectsToDelete { get; set; } = new List<object>();

        public void Execute(acad acadInstance)
        {
            int deletedCount = 0;

            foreach (var obj in ObjectsToDelete)
            {
                if (obj != null)
                {
                    // A failure on one item is caught here so the loop goes on with the rest.
                    try
                    {
                        var deleteCommand = new DeleteObjectCommand { ObjectToDelete = obj };
                        deleteCommand.Execute(acadInstance);
                        if (deleteCommand.Success)
                        {
                            deletedCount++;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine($"Ошибка при удалении: {ex.Message}");
                    }
                }
            }

            // The total includes null entries, so a list of 3 with one null and two deletions logs
            // 2 of 3.
            System.Console.WriteLine($"Удалено объектов: {deletedCount} из {ObjectsToDelete.Count}");
        }
    }
}
