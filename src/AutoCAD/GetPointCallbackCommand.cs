using System;
using System.Threading.Tasks;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для выбора точки в AutoCAD с коллбэком через TaskCompletionSource
    /// </summary>
    public class GetPointCallbackCommand : IAutoCADCommand
    {
        private readonly TaskCompletionSource<double[]> _tcs;
        public string PromptMessage { get; set; }

        /// <summary>
        /// Создает команду для выбора точки с коллбэком
        /// </summary>
        /// <param name="tcs">TaskCompletionSource для передачи результата</param>
        /// <param name="promptMessage">Сообщение для пользователя</param>
        public GetPointCallbackCommand(TaskCompletionSource<double[]> tcs, string promptMessage = "Укажите точку:")
        {
            // The caller owns tcs and awaits its Task. tcs must not be null.
            _tcs = tcs;
            PromptMessage = promptMessage;
        }

        public void Execute(acad acadInstance)
        {
            try
            {
                // Получаем точку
                double[] point;
                acadInstance.GetPoint(out point, PromptMessage);

                // Сразу завершаем, когда получили точку
                _tcs.TrySetResult(point);

                if (point != null)
                {
                    // Assumes at least 2 elements whenever there are fewer than 3.
                    System.Console.WriteLine("Точка получена: " + (point.Length >= 3 ?
                        $"[{point[0]:F2}, {point[1]:F2}, {point[2]:F2}]" :
                        $"[{point[0]:F2}, {point[1]:F2}]"));
                }
                else
                {
                    System.Console.WriteLine("Выбор точки отменен пользователем");
                }
            }
            catch (Exception ex)
            {
                // Ошибку отмены выбора передаем как пустой результат
                if (ex.Message.Contains("0x80004005") || ex.Message.Contains("User") ||
                    ex.Message.Contains("cancel") || ex.Message.Contains("отмен"))
                {
                    System.Console.WriteLine("Выбор точки отменен");
                    _tcs.TrySetResult(null);
                }
                else
                {
                    System.Console.WriteLine("Ошибка в GetPointCallbackCommand: " + ex.Message);
                    // TrySet is used so that a task already completed earlier in this call is not
                    // completed again and no exception is thrown.
                    _tcs.TrySetException(ex);
                }
            }
        }
    }
}
