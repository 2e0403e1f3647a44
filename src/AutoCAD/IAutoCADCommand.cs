/*
 * Defines a command contract whose Execute method receives an acad instance to act on.
 */
namespace TelteVio.AutoCAD
{
    public interface IAutoCADCommand
    {
        void Execute(acad acadInstance);
    }
}
