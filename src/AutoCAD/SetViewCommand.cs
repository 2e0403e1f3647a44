/*
 * Sets the view direction from the vector (DirectionX, DirectionY, DirectionZ) through
 * acad.SetViewDirection; errors are only logged, and there is no success flag, unlike
 * SetTopViewCommand.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для установки вида
    /// </summary>
    public class SetViewCommand : IAutoCADCommand
    {
        public double DirectionX { get; set; }
        public double DirectionY { get; set; }
        public double DirectionZ { get; set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                acadInstance.SetViewDirection(DirectionX, DirectionY, DirectionZ);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Ошибка установки вида: " + ex.Message);
            }
        }
    }
}
