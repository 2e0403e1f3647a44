/*
 * Members of the partial Survey class that work on COGO points and a block through an AutoCAD
 * layer, with messages logged to the console. Points wait in the shared _pendingPoints queue until
 * CreateBatchPointsAsync sends them to _autocadService as one batch and removes the ones that were
 * created, while ClearPendingPoints drops the queue without creating anything. Export, block
 * rotation, counter and default-group setters and a form reset sit beside the queue.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing; // Added for Point, Rectangle, and Control
using Point = System.Drawing.Point; // Added for alias
using System.Resources;
using Newtonsoft.Json;
using WindowsInput;
using System.Net.Http.Headers;
using System.Net.Http;
using WindowsInput.Native;
using TelteVio.AutoCAD;


namespace TelteVio
{
    public partial class Survey
    {
        /// <summary>
        /// Does nothing when blockRef is null, and any exception from the rotation is caught and
        /// logged, so the caller never sees a failure.
        /// </summary>
        private async Task FormMove(double angleRadians)
        {
            if (blockRef != null)
            {
                try
                {
                    // If blockRef is not an AcadBlockReference, the cast throws, and the catch
                    // below logs that error.
                    await _autocadService.RotateBlockAsync((Autodesk.AutoCAD.Interop.Common.AcadBlockReference)blockRef, angleRadians);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка поворота блока: {ex.Message}");
                }
            }
        }

        public async Task<AutoCADService.BatchPointResult> CreateBatchPointsAsync()
        {
            // With an empty queue the service is not called, and a successful result with default
            // counts is returned.
            if (_pendingPoints.Count == 0)
            {
                Console.WriteLine("Нет точек в очереди для создания");
                return new AutoCADService.BatchPointResult { Success = true };
            }

            Console.WriteLine($"Начинаю пакетное создание {_pendingPoints.Count} точек...");
            
            var result = await _autocadService.CreateCogoPointsAsync(_pendingPoints);
            
            // A partly failed batch still prunes the queue: with 10 queued, 7 created and 3
            // failed, 7 are removed and 3 stay. When nothing was created and Success is false, the
            // queue is left as it was.
            if (result.Success || result.CreatedCount > 0)
            {
                Console.WriteLine($"Пакетное создание завершено. Успешно: {result.CreatedCount}, Ошибок: {result.FailedCount}");
                
                // Очищаем обработанные точки из очереди. Points that failed stay queued for
                // another try.
                _pendingPoints.RemoveAll(result.CreatedPoints.Contains);
            }
            
            // Errors are listed whether or not any points were created.
            if (result.Errors.Count > 0)
            {
                Console.WriteLine("Ошибки при создании точек:");
                foreach (var error in result.Errors)
                {
                    Console.WriteLine($"  - {error}");
                }
            }
            
            // The whole result is returned, so the caller can check the counts and errors itself.
            return result;
        }

        public async Task<bool> ExportPointsAsync(string filePath, string pointGroupName = null)
        {
            try
            {
                Console.WriteLine($"Экспорт точек в файл: {filePath}");
                
                var result = await _autocadService.ExportCogoPointsAsync(filePath, pointGroupName);
                
                if (result.Success)
                {
                    Console.WriteLine($"Экспортировано {result.ExportedCount} точек в файл: {filePath}");
                }
                else
                {
                    Console.WriteLine($"Ошибка экспорта: {result.ErrorMessage}");
                }
                
                return result.Success;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Исключение при экспорте точек: {ex.Message}");
                // An exception returns false, the same value as a failure the service reports, so
                // callers cannot tell the two apart.
                return false;
            }
        }

        // Метод для установки группы точек по умолчанию
        public void SetDefaultPointGroup(string groupName)
        {
            // The value is stored unchecked, so null or empty is kept as given.
            _defaultPointGroup = groupName;
            Console.WriteLine($"Группа точек по умолчанию установлена: {groupName}");
        }

        // Метод для сброса счетчика точек
        public void ResetPointCounter(int startValue = 1)
        {
            // Any int is accepted, including zero or a negative value.
            _pointCounter = startValue;
            Console.WriteLine($"Счетчик точек сброшен. Начальное значение: {startValue}");
        }

        // Метод для очистки очереди без создания
        public void ClearPendingPoints()
        {
            // The count is read before Clear so the message reports how many points were dropped.
            int count = _pendingPoints.Count;
            _pendingPoints.Clear();
            Console.WriteLine($"Очередь точек очищена. Удалено {count} точек");
        }

        // Метод для получения количества точек в очереди
        public int GetPendingPointsCount()
        {
            return _pendingPoints.Count;
        }

        // Старый метод CreateCogoPoint (оставляем для обратной совместимости)
        public bool CreateCogoPointOld(double x, double y, double z, string description, string pointGroupName = null)
        {
            // Calls acadInstance at once and synchronously, without the queue or _autocadService.
            return acadInstance.CreateCogoPoint(x, y, z, description, pointGroupName);
        }

        /// <summary>
        /// Очистка полей формы съёмки после каждого сохранения
        /// </summary>
        private void ClearSurveyForm()
        {
            // Only Code and Atribute are reset, and other form fields keep their values.
            mainForm.Code = "";
            mainForm.Atribute = "";
        }



    }
}
