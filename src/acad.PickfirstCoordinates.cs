/*
 * Reads the active AutoCAD document's pickfirst (pre-selected) set through late-bound dynamic
 * calls and extracts vertex coordinates from the first object in it. SelectAndGetCoordinates gets
 * that object from GetSelectedObjectFromPickfirst and classifies it by substring tests on the name
 * GetObjectTypeName returns. It then hands the object to a per-type routine that appends points to
 * a list it shares with the caller. Errors raised inside the try blocks are written to the console
 * and, in SelectAndGetCoordinates, shown through ShowMessage instead of being rethrown.
 */
using System;
using System.Collections.Generic;

namespace TelteVio
{
    /// <summary>
    /// Класс для взаимодействия с AutoCAD
    /// </summary>
    public partial class acad
    {
        /// <summary>
        /// Returns only the first item of the pickfirst set, or null when doc is missing, the set
        /// is null or empty, or any call throws; any further selected objects are ignored.
        /// </summary>
        private dynamic GetSelectedObjectFromPickfirst()
        {
            try
            {
                if (doc == null)
                    return null;
                
                dynamic selSet = doc.PickfirstSelectionSet;
                if (selSet != null)
                {
                    int count = 0;
                    try
                    {
                        // The count is read directly first; if that late-bound access throws,
                        // GetObjectProperty is tried, and a non-int result leaves count at 0 so
                        // null is returned.
                        count = selSet.Count;
                    }
                    catch
                    {
                        object count2 = GetObjectProperty(selSet, "Count");
                        if (count2 is int)
                            count = (int)count2;
                    }
                    
                    if (count > 0)
                    {
                        return selSet.Item(0);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка получения выбранного объекта: {ex.Message}");
            }
            
            return null;
        }
        
        /// <summary>
        /// Получает координаты от выбранного объекта в AutoCAD
        /// </summary>
        public (string objectType, List<double[]> coordinates) SelectAndGetCoordinates()
        {
            // The list is created before the doc check, so every return path yields a non-null
            // list, possibly empty.
            var coordinates = new List<double[]>();
            string objectType = "Unknown";
            
            if (doc == null)
                return (objectType, coordinates);
            
            try
            {
                dynamic selectedObject = GetSelectedObjectFromPickfirst();
                
                if (selectedObject != null)
                {
                    string objectClassName = GetObjectTypeName(selectedObject);
                    Console.WriteLine($"Выбран объект типа: {objectClassName}");
                    
                    // The Contains tests are ordinal and case-sensitive, and the first matching
                    // branch wins, so this line test runs before the polyline tests.
                    if (objectClassName.Contains("AcDbLine") || objectClassName.Contains(".Line"))
                    {
                        objectType = "Line";
                        ProcessLine(selectedObject, coordinates);
                    }
                    else if (objectClassName.Contains("AcDbPolyline"))
                    {
                        // Within AcDbPolyline names, "Lightweight" or "LW" selects the lightweight
                        // routine; any other such name goes to ProcessPolyline.
                        if (objectClassName.Contains("Lightweight") || objectClassName.Contains("LW"))
                        {
                            objectType = "LWPolyline";
                            ProcessLWPolyline(selectedObject, coordinates);
                        }
                        else
                        {
                            objectType = "Polyline";
                            ProcessPolyline(selectedObject, coordinates);
                        }
                    }
                    else if (objectClassName.Contains("AcDb3dPolyline") || 
                             objectClassName.Contains("3dPolyline") ||
                             objectClassName.Contains("3DPolyline"))
                    {
                        objectType = "3DPolyline";
                        Process3DPolyline(selectedObject, coordinates);
                    }
                    else if (objectClassName.Contains("AcDbMline") || 
                             objectClassName.Contains("MLine"))
                    {
                        objectType = "Multiline";
                        ProcessMLine(selectedObject, coordinates);
                    }
                    else
                    {
                        Console.WriteLine($"Неподдерживаемый тип: {objectClassName}");
                        ShowMessage($"Выбранный объект ({objectClassName}) не поддерживается");
                        // An unsupported type leaves objectType as "Unknown" and the list empty.
                        return (objectType, coordinates);
                    }
                    
                    // The count is whatever the chosen routine appended.
                    Console.WriteLine($"Успешно получено {coordinates.Count} точек");
                }
                else
                {
                    ShowMessage("Сначала выберите объект в AutoCAD (щелкните по нему)");
                    Console.WriteLine("Объект не выбран");
                }
            }
            catch (Exception ex)
            {
                // objectType is set before its routine runs, so a failure there returns that type
                // with any points added before the exception.
                Console.WriteLine($"Ошибка: {ex.Message}");
                ShowMessage($"Ошибка обработки: {ex.Message}");
            }
            
            return (objectType, coordinates);
        }
    }
}
