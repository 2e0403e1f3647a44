/*
 * Rotates a block reference by AngleRadians through acad.RotateBlock, optionally refreshing the
 * display afterwards; a null BlockRef or any exception is only logged.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для вращения блока
    /// </summary>
    public class RotateBlockCommand : IAutoCADCommand
    {
        public AcadBlockReference BlockRef { get; set; }
        public double AngleRadians { get; set; }
        /// <summary>
        /// When false, acad.update is not called after the rotation.
        /// </summary>
        public bool UpdateView { get; set; } = true;

        public void Execute(acad acadInstance)
        {
            try
            {
                if (BlockRef != null)
                {
                    // The angle is negated before the call, so 0.5 is passed as -0.5.
                    acadInstance.RotateBlock(BlockRef, -AngleRadians);
                    if (UpdateView)
                    {
                        acadInstance.update();
                    }
                    System.Console.WriteLine($"Блок повернут на угол: {AngleRadians:F4} рад ({-AngleRadians:F4} для AutoCAD)");
                }
                else
                {
                    System.Console.WriteLine("RotateBlockCommand: BlockRef равен null, вращение не выполнено");
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Ошибка вращения блока: " + ex.Message);
            }
        }
    }
}
