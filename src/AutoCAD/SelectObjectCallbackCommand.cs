using System;
using System.Threading.Tasks;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда получения координат выбранного объекта с коллбэком через TaskCompletionSource
    /// </summary>
    public class SelectObjectCallbackCommand : IAutoCADCommand
    {
        private readonly TaskCompletionSource<SelectObjectResult> _tcs;

        /// <summary>
        /// The caller owns tcs and awaits its Task. tcs must not be null.
        /// </summary>
        public SelectObjectCallbackCommand(TaskCompletionSource<SelectObjectResult> tcs)
        {
            _tcs = tcs;
        }

        public void Execute(acad acadInstance)
        {
            try
            {
                // The object must have been selected in AutoCAD before the call (pickfirst set).
                var (objectType, coordinates) = acadInstance.SelectAndGetCoordinates();

                _tcs.TrySetResult(new SelectObjectResult
                {
                    Success = objectType != "Unknown",
                    ErrorMessage = objectType != "Unknown" ? null : "Объект не выбран или не поддерживается",
                    ObjectType = objectType,
                    Coordinates = coordinates
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка в SelectObjectCallbackCommand: " + ex.Message);
                _tcs.TrySetException(ex);
            }
        }
    }
}
