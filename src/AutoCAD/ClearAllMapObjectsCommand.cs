/*
 * Deletes a caller-supplied list of map objects by dropping null entries and handing the rest to
 * one DeleteMultipleObjectsCommand, which deletes them one at a time and logs its own count.
 */
using System.Collections.Generic;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для удаления всех объектов карты
    /// </summary>
    public class ClearAllMapObjectsCommand : IAutoCADCommand
    {
        public List<object> MapObjects { get; set; } = new List<object>();

        public void Execute(acad acadInstance)
        {
            // This count includes null entries, which are skipped below.
            System.Console.WriteLine($"Очистка карты: {MapObjects.Count} объектов");

            // Собираем объекты для удаления
            var deleteCommands = new List<object>();
            foreach (var obj in MapObjects)
            {
                if (obj != null)
                {
                    deleteCommands.Add(obj);
                }
            }

            // Выполняем удаление через DeleteMultipleObjectsCommand
            if (deleteCommands.Count > 0)
            {
                // Not reached for an empty or all-null list, so the inner command logs nothing in
                // that case.
                var deleteMultipleCommand = new DeleteMultipleObjectsCommand { ObjectsToDelete = deleteCommands };
                deleteMultipleCommand.Execute(acadInstance);
            }

            System.Console.WriteLine("Очистка карты завершена");
        }
    }
}
