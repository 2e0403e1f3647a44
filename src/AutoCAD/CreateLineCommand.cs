/*
 * Draws a line between two points through acad.Createline with a color index defaulting to 1; if
 * either point array is null, Execute does nothing and reports nothing.
 */
namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для создания линии в AutoCAD
    /// </summary>
    public class CreateLineCommand : IAutoCADCommand
    {
        public double[] StartPoint { get; set; }
        public double[] EndPoint { get; set; }
        public int Color { get; set; } = 1;

        public void Execute(acad acadInstance)
        {
            if (StartPoint != null && EndPoint != null)
            {
                acadInstance.Createline(StartPoint, EndPoint, Color);
            }
        }
    }
}
