namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для первого подключения к AutoCAD и инициализации
    /// </summary>
    public class ConnectAutoCADCommand : IAutoCADCommand
    {
        public void Execute(acad acadInstance)
        {
            // Connect runs before Topolib_command, and the order is kept.
            acadInstance.Connect(null);
            acadInstance.Topolib_command();
        }
    }
}
