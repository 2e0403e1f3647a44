/*
 * Deletes one AutoCAD object of unknown static type by testing it against interop types (block
 * reference, text, line, lightweight and 3D polylines) and calling Delete on the match, with a
 * late-bound Delete for anything else. Success tells callers such as DeleteMultipleObjectsCommand,
 * which counts deletions by it, whether the call got through.
 */
using Autodesk.AutoCAD.Interop.Common;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Команда для удаления объекта
    /// </summary>
    public class DeleteObjectCommand : IAutoCADCommand
    {
        public object ObjectToDelete { get; set; }
        /// <summary>
        /// Left unchanged when ObjectToDelete is null, so it keeps its earlier value, false on a
        /// new instance.
        /// </summary>
        public bool Success { get; private set; }

        public void Execute(acad acadInstance)
        {
            try
            {
                if (ObjectToDelete != null)
                {
                    // Пробуем удалить в зависимости от типа объекта
                    if (ObjectToDelete is AcadBlockReference blockRef)
                    {
                        blockRef.Delete();
                        System.Console.WriteLine("Удален блок");
                    }
                    else if (ObjectToDelete is AcadText text)
                    {
                        text.Delete();
                        System.Console.WriteLine("Удален текст");
                    }
                    else if (ObjectToDelete is AcadLine line)
                    {
                        line.Delete();
                        System.Console.WriteLine("Удалена линия");
                    }
                    else if (ObjectToDelete is AcadLWPolyline polyline)
                    {
                        polyline.Delete();
                        System.Console.WriteLine("Удалена полилиния");
                    }
                    else if (ObjectToDelete is Acad3DPolyline polyline3D)
                    {
                        polyline3D.Delete();
                        System.Console.WriteLine("Удалена 3D полилиния");
                    }
                    else
                    {
                        // Пробуем общий метод
                        try
                        {
                            // dynamic resolves Delete at run time, so any COM object exposing it
                            // can be removed; if the call fails, the inner catch only logs.
                            dynamic dynamicObj = ObjectToDelete;
                            dynamicObj.Delete();
                            System.Console.WriteLine($"Удален объект типа: {ObjectToDelete.GetType().Name}");
                        }
                        catch
                        {
                            System.Console.WriteLine($"Не удалось удалить объект типа: {ObjectToDelete.GetType().Name}");
                        }
                    }

                    // Reached even when the dynamic fallback failed, because its catch swallows
                    // the error, so Success is true for any non-null object whose typed Delete did
                    // not throw.
                    Success = true;
                }
            }
            catch (System.Exception ex)
            {
                Success = false;
                System.Console.WriteLine("Ошибка удаления объекта: " + ex.Message);
            }
        }
    }
}
