/*
 * Places a text string at (X, Y, Z) with the given height on a named layer, "0" by default, by
 * forwarding every property to acad.CreateText in one call with no error handling.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для создания текста в AutoCAD
    /// </summary>
    public class CreateTextCommand : IAutoCADCommand
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string Text { get; set; }
        public double Height { get; set; }
        public string Layer { get; set; } = "0";

        public void Execute(acad acadInstance)
        {
            acadInstance.CreateText(X, Y, Z, Text, Height, Layer);
        }
    }
}
