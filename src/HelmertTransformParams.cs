namespace TelteVio
{
    /// <summary>
    /// Seven-parameter Helmert set: three shifts, three rotations and one scale.
    /// </summary>
    public class HelmertTransformParams
    {
        public double Tx { get; set; }      // Сдвиг по X
        public double Ty { get; set; }      // Сдвиг по Y  
        public double Tz { get; set; }      // Сдвиг по Z
        public double Rx { get; set; }      // Поворот вокруг X
        public double Ry { get; set; }      // Поворот вокруг Y
        public double Rz { get; set; }      // Поворот вокруг Z
        public double Scale { get; set; }   // Масштаб
    }
}
