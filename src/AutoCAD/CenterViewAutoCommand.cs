/*
 * Recenters the view on (X, Y) while keeping the current view size, which is read with
 * acad.Getviewsize just before ZoomCenter. The point (0,0) is skipped unless SkipZeroCheck is set,
 * and errors are only logged to the console.
 */
using System;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для центрирования вида на указанной точке
    /// </summary>
    public class CenterViewAutoCommand : IAutoCADCommand
    {
        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// When false, the default, X == 0 and Y == 0 together make Execute return without reading
        /// or changing the view; a single nonzero coordinate is enough to proceed.
        /// </summary>
        public bool SkipZeroCheck { get; set; } = false;

        public void Execute(acad acadInstance)
        {
            try
            {
                // Если (0,0), возможно нужно пропустить
                if (!SkipZeroCheck && X == 0 && Y == 0)
                {
                    System.Console.WriteLine("CenterViewCommand: координаты (0,0) - пропускаем");
                    return;
                }

                // Получаем текущий масштаб
                acadInstance.Getviewsize(out double scale);

                // Центрируем вид
                acadInstance.ZoomCenter(X, Y, scale);

                System.Console.WriteLine($"Центрирован вид на [{X:F2}, {Y:F2}] масштаб {scale:F2}");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Ошибка в CenterViewCommand: " + ex.Message);
            }
        }
    }
}
