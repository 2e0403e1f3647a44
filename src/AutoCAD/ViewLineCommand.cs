/*
 * Does in one step what GetSelectedLineCommand and AlignViewToLineCommand do separately: it takes
 * the selected line from acad.SelectLine and aligns the view to it, reporting through Success,
 * ErrorMessage and SelectedLine.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для выполнения MacroAutoCADviewLine
    /// </summary>
    public class ViewLineCommand : IAutoCADCommand
    {
        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }
        public AcadLine SelectedLine { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                // Получаем выделенную линию
                SelectedLine = acadInstance.SelectLine();

                // No selection ends the command before any view change, with Success false.
                if (SelectedLine == null)
                {
                    Success = false;
                    ErrorMessage = "Нет выделенной линии";
                    System.Console.WriteLine("ViewLine: нет выделенной линии");
                    return;
                }

                System.Console.WriteLine("ViewLine: получена линия, выравниваем вид");

                // Выравниваем вид перпендикулярно линии
                acadInstance.AlignViewOrthoToLine(SelectedLine);

                Success = true;
                System.Console.WriteLine("ViewLine: вид успешно выровнен");
            }
            catch (System.Exception ex)
            {
                // An exception from either call lands here; SelectedLine still holds the line when
                // only the alignment failed.
                Success = false;
                ErrorMessage = ex.Message;
                System.Console.WriteLine("ViewLine ошибка: " + ex.Message);
            }
        }
    }
}
