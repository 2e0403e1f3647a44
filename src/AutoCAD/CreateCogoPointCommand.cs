/*
 * Creates one point from its own properties through the acad instance and records whether that
 * worked in Success.
 */
using System;

namespace TelteVio.AutoCAD
{

    /// Команда для создания одной точки COGO
    public class CreateCogoPointCommand : IAutoCADCommand
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string Description { get; set; }
        public string PointGroupName { get; set; }
        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                // An exception is caught here and becomes Success false, so the queue worker never
                // sees it and OnCommandError is not raised.
                Success = acadInstance.CreateCogoPoint(X, Y, Z, Description, PointGroupName);
            }
            catch (Exception ex)
            {
                Success = false;
                Console.WriteLine($"[CreateCogoPointCommand] Ошибка: {ex.Message}");
            }
        }
    }
}
