/*
 * Creates text and inserts blocks in model space while the coordinate system is temporarily
 * switched to the current view, then switches it back with the "_Previous" UCS command. Also moves
 * and restyles an existing text object. Failures are written to the console; the creating methods
 * then return null.
 */
using System;

namespace TelteVio
{
    public partial class acad		
    {	
        public dynamic CreateText1(double x, double y, double z, string text, double height, string layerName)
        {
            if (doc == null) return null;
            try
            {
                var viewport = doc.ActiveViewport;

                // The view UCS is set before AddText so the point is taken in view-aligned
                // coordinates; the "_Previous" command below switches back.
                doc.SendCommand("_.UCS _View ");

                // Создаем текст
                dynamic t = doc.ModelSpace.AddText(text, new double[] { x, y, z }, height);

                // Создаем слой, если его нет и назначаем текст на него
                dynamic layer = GetOrCreateLayer(layerName);
                t.Layer = layer.Name;
                doc.SendCommand("_.UCS _Previous ");

                // Rotation is assigned only after the previous UCS is back, using the value
                // computed for the current view.
                t.Rotation = GetTextRotationForCurrentView();

                return t;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error creating text: " + ex.Message);
                return null;
            }
        }

        public void MoveText(dynamic txt,double x, double y, double z, string text, double height, int colorIndex)
        {
            try
            {

                // A null text only logs and returns. A failure on a later property is caught, and
                // the changes already made stay applied.
                if (txt == null)
                {
                    Console.WriteLine("Error: Text object is null.");
                    return;
                }

                // Move shifts by the difference between its two points, so using the current
                // insertion point puts it at (x, y, z). For example, (1,2,0) to (5,5,0) shifts by
                // (4,3,0).
                txt.Move(txt.InsertionPoint, new double[] { x, y, z });

                
                txt.TextString = text;
                txt.color = colorIndex;
                txt.Height = height;
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error moving text: " + ex.Message);
            }
        }

        public dynamic InsertBlock1(string filePath, double x, double y, double z, double scale)
        {
            if (doc == null) return null;

            try
            {
                var viewport = doc.ActiveViewport;

                // The block is inserted with the same scale on all three axes and zero rotation
                // while the view UCS is active.
                doc.SendCommand("_.UCS _View ");
                // Параметры вставки блока: имя файла, координаты, сдвиг относительно точки

                // Вставка блока в ModelSpace
                dynamic block = doc.ModelSpace.InsertBlock(new double[] { x, y, z }, filePath, scale, scale, scale, 0);
                doc.SendCommand("_.UCS _Previous ");

                return block; // Возвращаем вставленный объект
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка: " + ex.Message);
                return null;
            }
        }

    }
}
