/*
 * Fetches linear objects from the acad instance, each a list of coordinate arrays, into
 * LinearObjects.
 */
using System;
using System.Collections.Generic;

namespace TelteVio.AutoCAD
{
    public class GetLinearObjectsInRadiusCommand : IAutoCADCommand
    {
        public List<List<double[]>> LinearObjects { get; private set; } = new List<List<double[]>>();

        public void Execute(acad acadInstance)
        {
            try
            {
                LinearObjects = acadInstance.GetLinearObjectsInRadius();
                  
                Console.WriteLine($"GetLinearObjectsInRadiusCommand: получено {LinearObjects.Count} объектов");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка GetLinearObjectsInRadiusCommand: {ex.Message}");
                // A throw or a null result ends here, since null makes the Count read above throw,
                // so LinearObjects is an empty list rather than null after Execute.
                LinearObjects = new List<List<double[]>>();
            }
        }
    }
}
