using System;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда вывода окна AutoCAD на передний план
    /// </summary>
    public class ActivateAutoCADWindowCommand : IAutoCADCommand
    {
        private readonly acad _acadInstance;

        /// <summary>
        /// When set, this window is activated instead of the AutoCAD main window.
        /// </summary>
        public IntPtr WindowHandle { get; set; }

        public ActivateAutoCADWindowCommand()
        {
        }

        public ActivateAutoCADWindowCommand(acad acadInstance)
        {
            _acadInstance = acadInstance;
        }

        public void Execute(acad acadInstance)
        {
            try
            {
                IntPtr hWnd = WindowHandle;
                if (hWnd == IntPtr.Zero)
                {
                    var instance = _acadInstance ?? acadInstance;
                    if (instance?.AcadApp == null)
                        return;
                    hWnd = new IntPtr(instance.AcadApp.HWND);
                }

                acad.ActivateWindow(hWnd);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка при активации окна AutoCAD: {ex.Message}");
            }
        }
    }
}
