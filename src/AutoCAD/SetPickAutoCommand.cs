/*
 * Passes Value to acad.PICKAUTO and logs it; an exception is caught and logged together with the
 * attempted value, so a failure never reaches the caller.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для установки режима PICKAUTO
    /// </summary>
    public class SetPickAutoCommand : IAutoCADCommand
    {
        public int Value { get; set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                acadInstance.PICKAUTO(Value);
                System.Console.WriteLine($"PICKAUTO установлен в значение: {Value}");
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine($"Ошибка установки PICKAUTO({Value}): {ex.Message}");
            }
        }
    }
}
