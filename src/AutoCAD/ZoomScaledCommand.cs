/*
 * Zooms the view by ScaleFactor through a single acad.ZoomScaled call, with no checks or error
 * handling.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для масштабирования вида
    /// </summary>
    public class ZoomScaledCommand : IAutoCADCommand
    {
        public double ScaleFactor { get; set; }

        public void Execute(acad acadInstance)
        {
            acadInstance.ZoomScaled(ScaleFactor);
        }
    }
}
