using System;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда получения координат выбранного объекта; результат в свойстве Result
    /// </summary>
    public class SelectAndGetCoordinatesCommand : IAutoCADCommand
    {
        /// <summary>
        /// Null until the command has run.
        /// </summary>
        public SelectObjectResult Result { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                // The object must have been selected in AutoCAD before the call (pickfirst set).
                var (objectType, coordinates) = acadInstance.SelectAndGetCoordinates();

                Result = new SelectObjectResult
                {
                    Success = objectType != "Unknown",
                    ErrorMessage = objectType != "Unknown" ? null : "Объект не выбран или не поддерживается",
                    ObjectType = objectType,
                    Coordinates = coordinates
                };
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка получения координат объекта: " + ex.Message);
                Result = new SelectObjectResult { Success = false, ErrorMessage = ex.Message };
            }
        }
    }
}
