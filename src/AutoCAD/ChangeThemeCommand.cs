/*
 * Switches the AutoCAD background between white and black according to IsWhiteTheme and logs the
 * result; exceptions from the call are caught and written to the console, so callers get no
 * failure signal.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для изменения темы AutoCAD
    /// </summary>
    public class ChangeThemeCommand : IAutoCADCommand
    {
        public bool IsWhiteTheme { get; set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                acadInstance.ChangeBackgroundToWhiteOrBlack(IsWhiteTheme);
                System.Console.WriteLine($"Тема AutoCAD изменена: {(IsWhiteTheme ? "белый фон" : "черный фон")}");
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine($"Ошибка смены темы AutoCAD: {ex.Message}");
            }
        }
    }
}
