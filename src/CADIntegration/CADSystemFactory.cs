using System;

namespace TelteVio.CADIntegration
{
    public static class CADSystemFactory
    {
        /// <summary>
        /// AutoCAD requires an acad instance as args[0]; any other argument is ignored. ValreTia
        /// ignores args and returns an unconnected instance, so the caller must call ConnectAsync.
        /// NanoCAD and CustomEditor always throw.
        /// </summary>
        public static ICADSystem CreateSystem(CADSystemType systemType, params object[] args)
        {
            switch (systemType)
            {
                case CADSystemType.AutoCAD:
                    if (args.Length >= 1 && args[0] is acad acadApp)
                    {
                        return new AutoCADIntegration(acadApp);
                    }
                    else
                    {
                        throw new ArgumentException("Для AutoCAD требуется передать экземпляр класса acad");
                    }

                case CADSystemType.ValreTia:
                    return new ValreTiaIntegration();

                case CADSystemType.NanoCAD:
                    throw new NotImplementedException("NanoCAD пока не поддерживается");

                case CADSystemType.CustomEditor:
                    throw new NotImplementedException("Собственный редактор пока не поддерживается");

                default:
                    throw new ArgumentException($"Неизвестный тип CAD-системы: {systemType}");
            }
        }
    }
}
