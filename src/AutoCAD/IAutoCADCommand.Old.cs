/*
 * Defines a single-method contract for commands run against an acad instance.
 */
namespace TelteVio.AutoCAD
{
    public interface IAutoCADCommand
    {
        void Execute(acad acadInstance);
    }
    
}
