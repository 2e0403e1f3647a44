/*
 * Fetches points from the acad instance as coordinate arrays into Points.
 */
using System;
using System.Collections.Generic;

namespace TelteVio.AutoCAD
{
    public class GetPointsInRadiusCommand : IAutoCADCommand
    {
        public List<double[]> Points { get; private set; } = new List<double[]>();

        public void Execute(acad acadInstance)
        {
            try
            {
                Points = acadInstance.GetPointsInRadius();
                
                Console.WriteLine($"GetPointsInRadiusCommand: получено {Points.Count} точек");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка GetPointsInRadiusCommand: {ex.Message}");
                // A throw, including the one a null result causes at the Count read, leaves Points
                // as an empty list.
                Points = new List<double[]>();
            }
        }
    }
}
