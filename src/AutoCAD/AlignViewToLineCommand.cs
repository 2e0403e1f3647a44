/*
 * Asks the acad instance to align the view to Line and reports the outcome through Success and
 * ErrorMessage rather than by throwing; a null Line and any exception from the call both end with
 * Success false.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для выравнивания вида перпендикулярно линии
    /// </summary>
    public class AlignViewToLineCommand : IAutoCADCommand
    {
        public AcadLine Line { get; set; }
        /// <summary>
        /// Assigned on every path through Execute, so a reused command always shows the latest
        /// result, but ErrorMessage is only written on failures and keeps earlier text after a
        /// success.
        /// </summary>
        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                if (Line != null)
                {
                    acadInstance.AlignViewOrthoToLine(Line);
                    Success = true;
                }
                else
                {
                    Success = false;
                    ErrorMessage = "Линия не указана";
                    System.Console.WriteLine("Ошибка: для выравнивания вида не указана линия");
                }
            }
            catch (System.Exception ex)
            {
                Success = false;
                ErrorMessage = ex.Message;
                System.Console.WriteLine("Ошибка выравнивания вида: " + ex.Message);
            }
        }
    }
}
