/*
 * Fetches the user's selected line through acad.SelectLine into SelectedLine; an exception is
 * logged and leaves SelectedLine null, so callers check for null rather than catching.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для получения выделенной линии
    /// </summary>
    public class GetSelectedLineCommand : IAutoCADCommand
    {
        public AcadLine SelectedLine { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                SelectedLine = acadInstance.SelectLine();
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Ошибка получения выделенной линии: " + ex.Message);
                SelectedLine = null;
            }
        }
    }
}
