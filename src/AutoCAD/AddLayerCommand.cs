namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для добавления слоя в AutoCAD
    /// </summary>
    public class AddLayerCommand : IAutoCADCommand
    {
        public string Name { get; set; }
        public int Color { get; set; }

        public void Execute(acad acadInstance)
        {
            // Name and Color are passed through without checks.
            acadInstance.add_layer(Name, Color);
        }
    }
}
