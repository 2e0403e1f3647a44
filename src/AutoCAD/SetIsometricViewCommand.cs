/*
 * Switches to an isometric view through acad.SetIsometricView and records the result in Success
 * and ErrorMessage instead of throwing; on failure the exception message is stored and logged.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для установки изометрического вида
    /// </summary>
    public class SetIsometricViewCommand : IAutoCADCommand
    {
        public bool Success { get; private set; }
        public string ErrorMessage { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                acadInstance.SetIsometricView();
                Success = true;
            }
            catch (System.Exception ex)
            {
                Success = false;
                ErrorMessage = ex.Message;
                System.Console.WriteLine("Ошибка установки изометрического вида: " + ex.Message);
            }
        }
    }
}
