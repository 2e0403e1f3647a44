/*
 * Collects vertex coordinates of line-like drawing entities near the current view of the open
 * document, using late-bound COM calls. It reads the view center and size, selects entities inside
 * a square window around the center through a temporary selection set, and then, per entity type,
 * keeps only the vertices that IsPointInRadius accepts. Each qualifying entity contributes one
 * list of points, so the outer list is indexed by entity, not by point. The selection set is
 * deleted on both the normal and the failure path, and an error on one entity is logged and
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelteVio
{
    // Класс запросов к AutoCAD через COM-object.
    public partial class acad
    {
        // Получает линейные объекты в радиусе через модель документа COM
        public List<List<double[]>> GetLinearObjectsInRadius()
        {
            // Every return path hands back this list, so callers get an empty list rather than
            // null when the document or the view parameters are unavailable.
            var result = new List<List<double[]>>();

            if (doc == null)
            {
                Console.WriteLine("[acad] Документ не доступен");
                return result;
            }

            // Declared outside the try so the outer catch can still delete the set if a later step
            // throws.
            dynamic selSet = null;
            try
            {
                // Получаем параметры области запроса из модели
                double[] viewCenter = TryGetVariable("VIEWCTR") as double[];
                object viewSize = TryGetVariable("VIEWSIZE");

                double radius = 0;
                if (viewSize != null)
                {
                    // The view size may arrive as a plain double or as an object array whose first
                    // element is a double; any other shape leaves radius at 0, which collapses the
                    // window to a single point at the center.
                    if (viewSize is double) radius = (double)viewSize;
                    else if (viewSize is object[] arr && arr.Length > 0 && arr[0] is double)
                        radius = (double)arr[0];
                }

                if (viewCenter == null || viewCenter.Length < 2)
                {
                    Console.WriteLine("[acad] Ошибка: неверные параметры запроса");
                    return result;
                }

                // The window is a square with half-side equal to radius around the view center;
                // for center (10, 20) and radius 5 the corners are (5, 15, 0) and (15, 25, 0),
                // with Z fixed at 0.
                double[] p1 = { viewCenter[0] - radius, viewCenter[1] - radius, 0 };
                double[] p2 = { viewCenter[0] + radius, viewCenter[1] + radius, 0 };

                // Используем COM-объекты AutoCAD напрямую
                dynamic selSets = GetProperty(doc, "SelectionSets");
                selSet = InvokeMethod(selSets, "Add", "TempSelection");

                // Выбираем все объекты в прямоугольной области
                object[] selectArgs = new object[] {
                    0, // выбор по прямоугольной области
                    p1, // Первая точка прямоугольника
                    p2 // Вторая точка прямоугольника
                };
                InvokeMethod(selSet, "Select", selectArgs);

                // Обработка выбранных объектов
                int count = 0;
                try
                {
                    // If Count cannot be read, count stays 0, the loop is skipped, and the set is
                    // still deleted below.
                    count = (int)GetProperty(selSet, "Count");
                }
                catch
                {
                    Console.WriteLine("[acad] Не удалось получить количество объектов");
                }

                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        dynamic item = InvokeMethod(selSet, "Item", i);

                        if (item == null) continue;

                        // Only the type names handled in the switch produce output; any other type
                        // leaves coords empty and the entity is dropped.
                        string type = GetEntityType(item);

                        List<double[]> coords = new List<double[]>();
                        bool doAdd = false;

                        switch (type)
                        {
                            case "AcDbLine":
                                // Линии - собираем точки начала и конца как отдельные пары
                                double[] p3 = GetPointProperty(item, "StartPoint");
                                double[] p4 = GetPointProperty(item, "EndPoint");

                                if (p3 != null && IsPointInRadius(p3, viewCenter, radius))
                                    coords.Add(p3);
                                if (p4 != null && IsPointInRadius(p4, viewCenter, radius))
                                    coords.Add(p4);

                                doAdd = coords.Count > 0;
                                break;

                            case "AcDbPolyline":
                                // Получаем координаты полилинии
                                object rawCoords = GetProperty(item, "Coordinates");

                                // Lightweight polyline coordinates are read as flat X,Y pairs, and
                                // a value that is not a double array leaves doAdd false. Each pair
                                // becomes a point with Z set to 0.0, so a 6-element array gives 3
                                // points.
                                double[] dblCoords = rawCoords as double[];

                                if (dblCoords != null)
                                {
                                    // Integer division drops a trailing unpaired value, so a
                                    // 7-element array still yields 3 points.
                                    for (int j = 0; j < dblCoords.Length / 2; j++)
                                    {
                                        double[] p5 = new double[] {
                                            dblCoords[j * 2],
                                            dblCoords[j * 2 + 1],
                                            0.0
                                        };

                                        if (IsPointInRadius(p5, viewCenter, radius))
                                        {
                                            coords.Add(p5);
                                        }
                                    }
                                    doAdd = coords.Count > 0;
                                }
                                break;

                            case "AcDb2dPolyline":
                            case "AcDb3dPolyline":
                                // 2D and 3D polylines are read as flat X,Y,Z triples: 9 values
                                // give 3 points, and a length under 3 yields nothing.
                                double[] coords3d = GetProperty(item, "Coordinates");

                                if (coords3d != null && coords3d.Length >= 3)
                                {
                                    for (int j = 0; j < coords3d.Length / 3; j++)
                                    {
                                        double[] p6 = new double[] {
                                            coords3d[j * 3],
                                            coords3d[j * 3 + 1],
                                            coords3d[j * 3 + 2]
                                        };

                                        if (IsPointInRadius(p6, viewCenter, radius))
                                        {
                                            coords.Add(p6);
                                        }
                                    }
                                    doAdd = coords.Count > 0;
                                }
                                break;

                            case "AcDbMline":
                                // Multi-линии
                                double[] multiCoords = GetProperty(item, "Coordinates");

                                if (multiCoords != null && multiCoords.Length >= 3)
                                {
                                    for (int j = 0; j < multiCoords.Length / 3; j++)
                                    {
                                        double[] p7 = new double[] {
                                            multiCoords[j * 3],
                                            multiCoords[j * 3 + 1],
                                            multiCoords[j * 3 + 2]
                                        };

                                        if (IsPointInRadius(p7, viewCenter, radius))
                                        {
                                            coords.Add(p7);
                                        }
                                    }
                                    doAdd = coords.Count > 0;
                                }
                                break;
                        }

                        // Each kept entity adds a list of only its in-range vertices, so an entity
                        // crossing the window edge contributes a partial list.
                        if (doAdd && coords.Count > 0)
                        {
                            result.Add(coords);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one entity is logged with its index, and the loop continues
                        // with the next item.
                        Console.WriteLine($"[acad] Ошибка обработки линейного объекта {i}: {ex.Message}");
                    }
                }

                // Очищаем выбор
                try
                {
                    // Deletes the temporary set on the success path; the outer catch handles
                    // deletion when an earlier step threw.
                    InvokeMethod(selSet, "Delete");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[acad] Ошибка удаления набора выбора: " + ex.Message);
                }

                Console.WriteLine($"[acad] Найдено {result.Count} линейных объектов в радиусе");
            }
            catch (Exception ex)
            {
                // Any earlier failure ends up here, which returns the points gathered so far; in
                // that case the selection set is deleted here if it was created.
                Console.WriteLine("[acad] Критическая ошибка в GetLinearObjectsInRadius: " + ex.Message);
                if (selSet != null)
                {
                    // Deletion errors are swallowed here so the method still returns the points
                    // collected so far.
                    try { InvokeMethod(selSet, "Delete"); } catch { }
                }
            }

            return result;
        }
    }
}
