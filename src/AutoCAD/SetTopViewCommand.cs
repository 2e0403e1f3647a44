/*
 * Switches to the top view through acad.SetTopView, recording Success and ErrorMessage rather than
 * throwing; ErrorMessage keeps earlier text after a later success because only failures assign it.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для установки вида сверху
    /// </summary>
    public class SetTopViewCommand : IAutoCADCommand
    {
        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                acadInstance.SetTopView();
                Success = true;
            }
            catch (System.Exception ex)
            {
                Success = false;
                ErrorMessage = ex.Message;
                System.Console.WriteLine("Ошибка установки вида сверху: " + ex.Message);
            }
        }
    }
}
