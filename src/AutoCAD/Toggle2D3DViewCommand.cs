/*
 * Picks one of two view calls on acad by To2D: true calls SetTopView, false calls
 * SetIsometricView. Errors from either are only logged, so the caller cannot tell whether the
 * switch happened.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для переключения между 2D и 3D видом
    /// </summary>
    public class Toggle2D3DViewCommand : IAutoCADCommand
    {
        public bool To2D { get; set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                // bool defaults to false, so a new instance switches to the isometric view unless
                // To2D is set.
                if (To2D)
                {
                    // 2D вид - вид сверху
                    acadInstance.SetTopView();
                    System.Console.WriteLine("Установлен 2D вид (вид сверху)");
                }
                else
                {
                    // 3D вид - изометрия
                    acadInstance.SetIsometricView();
                    System.Console.WriteLine("Установлен 3D вид (изометрия)");
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Ошибка переключения вида: " + ex.Message);
            }
        }
    }
}
