/*
 * Creates a batch of COGO points by calling the acad instance once for each item in Points, in
 * list order. Each success increments CreatedCount and is appended to CreatedPoints. A false
 * return or an exception increments FailedCount and adds a message to Errors, then the loop moves
 * on to the next point. Nothing is reset between runs, so calling Execute twice on one object
 * accumulates results.
 */
using System;
using System.Collections.Generic;

namespace TelteVio.AutoCAD
{

    /// Команда для создания нескольких точек COGO
    public class CreateMultipleCogoPointsCommand : IAutoCADCommand
    {
        public List<CogoPointData> Points { get; set; }
        public List<string> Errors { get; private set; } = new List<string>();
        public int CreatedCount { get; private set; }
        public List<CogoPointData> CreatedPoints { get; } = new List<CogoPointData>();
        public int FailedCount { get; private set; }

        public void Execute(acad acadInstance)
        {
            // A null or empty list returns before any call, leaving counters and lists unchanged.
            if (Points == null || Points.Count == 0)
            {
                Console.WriteLine($"[CreateMultipleCogoPointsCommand] Нет точек для создания");
                return;
            }

            Console.WriteLine($"[CreateMultipleCogoPointsCommand] Начинаю создание {Points.Count} точек...");

            foreach (var point in Points)
            {
                try
                {
                    bool success = acadInstance.CreateCogoPoint(
                        point.X, point.Y, point.Z, point.Description, point.PointGroupName);

                    if (success)
                    {
                        CreatedCount++;
                        CreatedPoints.Add(point);
                        Console.WriteLine($"[CreateMultipleCogoPointsCommand] Создана точка: {point.Description}");
                    }
                    else
                    {
                        FailedCount++;
                        Errors.Add($"Не удалось создать точку: {point.Description}");
                        Console.WriteLine($"[CreateMultipleCogoPointsCommand] Ошибка создания точки: {point.Description}");
                    }

                    // Waits 50 ms after each attempt that returns, whether it succeeded or not; an
                    // exception skips the wait.
                    System.Threading.Thread.Sleep(50);
                }
                catch (Exception ex)
                {
                    FailedCount++;
                    Errors.Add($"Ошибка: {ex.Message} - {point.Description}");
                    Console.WriteLine($"[CreateMultipleCogoPointsCommand] Исключение: {ex.Message}");
                }
            }

            // On a first run the two counts add up to Points.Count; for example, 5 points with 2
            // failures prints 3 and 2.
            Console.WriteLine($"[CreateMultipleCogoPointsCommand] Готово. Создано: {CreatedCount}, Ошибок: {FailedCount}");
        }
    }
}
