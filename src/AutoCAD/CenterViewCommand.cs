namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для центрирования вида на точку
    /// </summary>
    public class CenterViewCommand : IAutoCADCommand
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Scale { get; set; }

        public void Execute(acad acadInstance)
        {
            // Passes X, Y and Scale straight through to ZoomCenter.
            acadInstance.ZoomCenter(X, Y, Scale);
        }
    }
}
