/*
 * Inserts drawing files as block references into model space of the document held in the shared
 * doc field, each at a given point with uniform scale and zero rotation. InsertBlock and
 * InsertBlock2 return null when no document is open or insertion throws. Topolib inserts the file
 * named by topolib at the origin. ZoomToObject frames an entity's bounding box.
 */
using System;

namespace TelteVio
{
    public partial class acad
    {

        public dynamic InsertBlock(string filePath, double x, double y, double z, double scale)
        {
            if (doc == null)
                return null;
            try
            {
                var insertPoint = new double[] { x, y, z };
                // The same scale is passed for X, Y and Z, and the final 0 is the rotation angle.
                dynamic block = doc.ModelSpace.InsertBlock(insertPoint, filePath, scale, scale, scale, 0);

                return block;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка: " + ex.Message);
                return null;
            }
        }

        private void ZoomToObject(Autodesk.AutoCAD.Interop.Common.AcadEntity entity)
        {
            try
            {
                // Получаем границы объекта
                object min, max;
                entity.GetBoundingBox(out min, out max);

                // Делаем зум к объекту
                doc.Application.ZoomWindow((double[])min, (double[])max);

                // Немного уменьшаем масштаб, чтобы объект не занимал весь экран
                doc.Application.ZoomScaled(0.85, Autodesk.AutoCAD.Interop.Common.AcZoomScaleType.acZoomScaledRelative);
            }
            catch
            {
                // Failures from GetBoundingBox or the array casts are not rethrown; the display is
                // only refreshed.
                doc.Application.Update(); // Обновляем отображение
            }


        }
        public Autodesk.AutoCAD.Interop.Common.AcadBlockReference InsertBlock2(string filePath, double x, double y, double z, double scale)
        {
            if (doc != null)
            {
                try
                {
                    Autodesk.AutoCAD.Interop.Common.AcadBlockReference block = doc.ModelSpace.InsertBlock(new double[] { x, y, z }, filePath, scale, scale, scale, 0);

                    return block;
                }
                catch (Exception)
                {
                    // Errors yield null, just as a missing document does, so callers cannot tell
                    // the two apart.
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        public void Topolib()
        {
            if (doc != null)
            {
                try
                {
                    // Вставляем блок (путь к блоку должен быть указан корректно)
                    doc.ModelSpace.InsertBlock(new double[] { 0, 0, 0 }, topolib, 1, 1, 1, 0);
                }
                catch (Exception ex)
                {
                    // A failure is only logged to the console, and the method returns nothing, so
                    // callers get no signal.
                    Console.WriteLine("Error inserting block: " + ex.Message);
                }
            }
        }

    }
}
