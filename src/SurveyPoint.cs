using System.Windows.Forms;
namespace TelteVio
{
    /// <summary>
    /// Survey point record. Is3D, InRelief, IsLinear, Order, BlockName, Scale and Rotation start at
    /// fixed defaults; Number, Code and Description stay null until set.
    /// </summary>
    public class SurveyPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public string Number { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Is3D { get; set; } = false;
        public bool InRelief { get; set; } = true;
        public bool IsLinear { get; set; } = false;
        public int Order { get; set; } = 0;
        public string BlockName { get; set; } = "";
        public double Scale { get; set; } = 1.0;
        public double Rotation { get; set; } = 0.0;
        /// <summary>
        /// Source defaults to TelteVio; the trailing note lists the other values in use.
        /// </summary>
        public string Source { get; set; } = "TelteVio"; // TelteVio, TXT, LISP, CSV
    }
}
