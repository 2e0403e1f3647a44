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
            // The result is built as SelectAndGetCoordinatesCommand builds it, then handed to the caller.
            var command = new SelectAndGetCoordinatesCommand();
            command.Execute(acadInstance);
            _tcs.TrySetResult(command.Result);
        }
    }
}
