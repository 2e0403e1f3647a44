/*
 * Creates 3D polylines and multilines in the model space of the open drawing and puts each one on
 * a layer from GetOrCreateLayer. It also reads the layer of an entity and adds a point to an
 * entity by rebuilding its flat coordinate array. All calls go through dynamic COM objects. Errors
 * are caught and written to the console instead of being thrown. The two create methods need doc
 * to be set, while the other methods use only the entity passed in.
 */
namespace TelteVio
{
    using System;
    using Autodesk.AutoCAD.Interop.Common;

    public partial class acad
    {
        public dynamic Create3DPolyline(double[] coordinates, string layerName)
        {
            // With no open drawing the method returns null, so callers must check the result.
            if (doc == null) return null;

            try
            {
                // Создаем слой если его нет
                dynamic layer = GetOrCreateLayer(layerName);

                // Добавляем 3D полилинию
                dynamic polyline = doc.ModelSpace.Add3DPoly(coordinates);

                // Устанавливаем слой
                polyline.Layer = layer.Name;
                // The linetype is given the layer's name; if the drawing rejects that name, the
                // assignment throws and the linetype falls back to ByLayer.
                try { polyline.Linetype = layerName; } catch { polyline.Linetype = "ByLayer"; }

                return polyline;
            }
            catch (Exception ex)
            {
                // A failure in GetOrCreateLayer or Add3DPoly ends here, so the caller gets null
                // and no exception.
                Console.WriteLine($"Ошибка при создании 3D полилинии: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// AddMLine takes justification and style from the CMLJUST and CMLSTYLE system variables,
        /// so both are set before the call and stay changed in the drawing afterwards.
        /// </summary>
        public dynamic CreateMultiline(double[] coordinates, string layerName)
        {
            if (doc != null)
            {
                dynamic mline = null;

                // Создаем слой
                dynamic layer = GetOrCreateLayer(layerName);

                // Устанавливаем параметры для мультилинии
                doc.SetVariable("CMLJUST", 1); // По центру

                try
                {
                    // Используем стиль мультилинии с именем слоя
                    doc.SetVariable("CMLSTYLE", layerName);

                    mline = doc.ModelSpace.AddMLine(coordinates);

                    // Устанавливаем масштаб
                    mline.MLineScale = 0.5;

                    // Устанавливаем масштаб типа линии
                    mline.LinetypeScale = 0.5;

                    // Добавляем на соответствующий слой
                    mline.Layer = layerName;

                    return mline;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка при создании мультилинии: {ex.Message}");
                    // If the failure came after AddMLine, such as while setting the scale, the
                    // multiline already exists and is returned with only some of its properties
                    // set.
                    return mline;
                }
            }
            else
            {
                return null;
            }
        }

        public string GetPolLayer(dynamic polyline)
        {
            // A null argument gives null through the ?. operator, and any COM error also gives
            // null, without the console message that Get3DPolyLayer writes.
            try { return polyline?.Layer; }
            catch { return null; }
        }

        public string Get3DPolyLayer(dynamic polyline)
        {
            if (polyline == null) return null;

            try
            {
                return polyline.Layer;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка при получении слоя 3D полилинии: {ex.Message}");
                return null;
            }
        }

        public string GetMLayer(dynamic mline)
        {
            try { return mline?.Layer; }
            catch { return null; }
        }

        public void AddPointToPolyline(dynamic polyline, double x, double y)
        {
            try
            {
                if (polyline == null) return;

                // Получаем текущие координаты
                var currentCoords = polyline.Coordinates;
                // If Coordinates does not come back as double[], the method does nothing and
                // reports nothing.
                if (currentCoords is double[] coords)
                {
                    // Создаем массив с новой точкой
                    var newCoords = new double[coords.Length + 2];
                    Array.Copy(coords, newCoords, coords.Length);
                    newCoords[coords.Length] = x;
                    newCoords[coords.Length + 1] = y;
                    // The whole array is assigned back to set the vertices; the array that was
                    // read is not changed.
                    polyline.Coordinates = newCoords;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка добавления точки в полилинию: {ex.Message}");
            }
        }

        public void AddPointTo3DPolyline(dynamic polyline, double x, double y, double z)
        {
            try
            {
                if (polyline == null) return;

                // Получаем текущие координаты
                var currentCoords = polyline.Coordinates;
                if (currentCoords is double[] coords)
                {
                    // Создаем массив с новой точкой для 3D полилинии
                    var newCoords = new double[coords.Length + 3];
                    Array.Copy(coords, newCoords, coords.Length);
                    newCoords[coords.Length] = x;
                    newCoords[coords.Length + 1] = y;
                    newCoords[coords.Length + 2] = z;
                    polyline.Coordinates = newCoords;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка добавления точки в 3D полилинию: {ex.Message}");
            }
        }
    }
}
