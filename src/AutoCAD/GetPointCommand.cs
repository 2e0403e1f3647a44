/*
 * Asks the user for a point through acad.GetPoint with PromptMessage and keeps the result on the
 * command for the caller to read after Execute. A null point counts as a cancellation; an
 * exception sets Success false and stores its message.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для выбора точки в AutoCAD и возврата результата
    /// </summary>
    public class GetPointCommand : IAutoCADCommand
    {
        public string PromptMessage { get; set; } = "Укажите точку:";
        public double[] SelectedPoint { get; private set; }
        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                // Получаем точку
                double[] point;
                acadInstance.GetPoint(out point, PromptMessage);

                SelectedPoint = point;
                // Success depends only on a non-null array; the logs below cover lengths of 3 or
                // more and of 2, and a shorter array is accepted with no log line.
                Success = (point != null);

                if (Success)
                {
                    if (point.Length >= 3)
                    {
                        System.Console.WriteLine($"Получена 3D точка: [{point[0]:F2}, {point[1]:F2}, {point[2]:F2}]");
                    }
                    else if (point.Length >= 2)
                    {
                        System.Console.WriteLine($"Получена 2D точка: [{point[0]:F2}, {point[1]:F2}]");
                    }
                }
                else
                {
                    ErrorMessage = "Выбор точки отменен";
                    System.Console.WriteLine("Пользователь отменил выбор точки");
                }
            }
            catch (System.Exception ex)
            {
                Success = false;
                ErrorMessage = ex.Message;
                System.Console.WriteLine("Ошибка получения точки: " + ex.Message);

                // Если ошибка связана с отменой выбора
                if (ex.Message.Contains("cancel") || ex.Message.Contains("отмен"))
                {
                    SelectedPoint = null;
                }
            }
        }
    }
}
