/*
 * Sets a block reference's Rotation property straight to AngleRadians and refreshes the display,
 * unlike RotateBlockCommand, which passes a negated angle to acad.RotateBlock.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для установки угла поворота блока
    /// </summary>
    public class SetBlockRotationCommand : IAutoCADCommand
    {
        public AcadBlockReference BlockRef { get; set; }
        public double AngleRadians { get; set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                if (BlockRef != null)
                {
                    // The value is assigned as given, without the sign change RotateBlockCommand
                    // applies; a null BlockRef skips this with no log.
                    BlockRef.Rotation = AngleRadians;
                    acadInstance.update();
                    System.Console.WriteLine($"Угол блока установлен на: {AngleRadians:F4} рад");
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Ошибка установки угла блока: " + ex.Message);
            }
        }
    }
}
