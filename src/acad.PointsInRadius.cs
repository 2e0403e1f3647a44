/*
 * Collects coordinates of drawing objects near the current view center of an open document and
 * returns them as a list of X,Y,Z arrays. The center and radius come from the VIEWCTR and VIEWSIZE
 * variables. A square box of that radius around the center fills a temporary selection set. Each
 * selected object then yields one or more characteristic points, depending on its entity type, and
 * a point is kept only if IsPointInRadius accepts it. Failures are written to the console rather
 * than thrown, so callers get an empty or partial list instead of an exception.
 */
using System;
using System.Collections.Generic;
using Microsoft.CSharp.RuntimeBinder;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Returns a new list on every call, with points in selection-set order and no
        /// deduplication, so a vertex shared by two lines is added twice. An empty list can mean no
        /// document, bad view parameters, a failed selection or simply no matching points; these
        /// cases can only be told apart from the console output.
        /// </summary>
        public List<double[]> GetPointsInRadius()
        {
            var points = new List<double[]>();

            if ((dynamic)doc == null)
            {
                Console.WriteLine("[acad] Документ не доступен");
                return points;
            }

            try
            {
                // Получаем параметры запроса
                double[] center = TryGetVariable("VIEWCTR") as double[];
                object viewSizeObj = TryGetVariable("VIEWSIZE");
                // Radius stays 0 when VIEWSIZE is missing or is neither a double nor an object
                // array whose first item is a double, and the box then collapses onto the center.
                double radius = 0;

                if (viewSizeObj != null)
                {
                    if (viewSizeObj is double)
                        radius = (double)viewSizeObj;
                    else if (viewSizeObj is object[] viewSizeArray && viewSizeArray.Length > 0 && viewSizeArray[0] is double)
                        radius = (double)viewSizeArray[0];
                }

                // Only X and Y of the center are used, so a two-element array is enough.
                if (center == null || center.Length < 2)
                {
                    Console.WriteLine("[acad] Ошибка: неверные параметры запроса");
                    return points;
                }

                Console.WriteLine($"[acad] Центр вида: X={center[0]}, Y={center[1]}, Радиус={radius}");

                // The box extends by radius in each direction at Z 0. For example, center (10,20)
                // and radius 5 give corners (5,15,0) and (15,25,0), a square 10 wide. Its corners
                // lie farther than radius from the center, so each candidate point is still passed
                // through IsPointInRadius below.
                double[] minPoint = new double[] { center[0] - radius, center[1] - radius, 0 };
                double[] maxPoint = new double[] { center[0] + radius, center[1] + radius, 0 };

                // Создаем набор выбора
                dynamic selectionSets = this.GetProperty(doc, "SelectionSets");
                // The selection set is deleted after the loop so that the next call can add the
                // same name again. If Select fails, the set is deleted before the error is passed
                // on.
                dynamic ss = this.InvokeMethod(selectionSets, "Add", "TempSelection");

                // Выбираем объекты в области
                object[] filterParams = new object[] { 0, minPoint, maxPoint };
                try
                {
                    this.InvokeMethod(ss, "Select", filterParams);
                }
                catch
                {
                    try { this.InvokeMethod(ss, "Delete"); } catch { }
                    // The rethrow lands in the outer catch at the end of the method, which logs it
                    // and returns the still empty list.
                    throw;
                }

                int processedCount = 0;
                int foundPoints = 0;
                int totalEntities = 0;

                try
                {
                    // If Count cannot be read, totalEntities stays 0, the loop is skipped, and the
                    // set is still deleted below.
                    totalEntities = (int)this.GetProperty(ss, "Count");
                }
                catch
                {
                    Console.WriteLine("[acad] Не удалось получить количество объектов в наборе выбора");
                }

                // Items are fetched by zero-based index. An exception for one item is logged and
                // the loop moves on, so points added earlier stay in the list.
                for (int i = 0; i < totalEntities; i++)
                {
                    try
                    {
                        dynamic entity = this.InvokeMethod(ss, "Item", i);
                        if (entity == null) continue;

                        // processedCount counts every non-null item, including types the switch
                        // ignores, so it can exceed the number of objects that yielded points.
                        processedCount++;

                        string entType = this.GetEntityType(entity);

                        // Entity types not listed here fall through with no points added.
                        switch (entType)
                        {
                            case "AcDbPoint":
                                // Одиночная точка
                                double[] pt = (double[])this.GetPointProperty(entity, "Coordinates");
                                if (pt != null && IsPointInRadius(pt, center, radius))
                                {
                                    points.Add(pt);
                                    foundPoints++;
                                }
                                break;

                            // Both endpoints are tested on their own, so a line that only crosses
                            // the area with both ends outside adds nothing.
                            case "AcDbLine":
                                // Линия - добавляем начальную и конечную точки
                                double[] startPt = (double[])this.GetPointProperty(entity, "StartPoint");
                                double[] endPt = (double[])this.GetPointProperty(entity, "EndPoint");

                                if (startPt != null && IsPointInRadius(startPt, center, radius))
                                {
                                    points.Add(startPt);
                                    foundPoints++;
                                }

                                if (endPt != null && IsPointInRadius(endPt, center, radius))
                                {
                                    points.Add(endPt);
                                    foundPoints++;
                                }
                                break;

                            case "AcDbPolyline":
                            case "AcDb2dPolyline":
                                // Полилиния - добавляем все вершины
                                object coordsObj = this.GetProperty(entity, "Coordinates");
                                // Lightweight polyline coordinates are flat X,Y pairs, with Z set
                                // to 0 for each vertex. For example, {1,2,3,4} gives (1,2,0) and
                                // (3,4,0). Old-style 2D polylines give X,Y,Z triples. A trailing
                                // partial vertex is ignored by the integer division.
                                double[] coords = coordsObj as double[];
                                int stride = entType == "AcDb2dPolyline" ? 3 : 2;

                                if (coords != null)
                                {
                                    // coords.Length / stride rounds down, so an incomplete last
                                    // vertex is never read.
                                    for (int j = 0; j < coords.Length / stride; j++)
                                    {
                                        double[] vertex = new double[] { coords[j * stride], coords[j * stride + 1], stride == 3 ? coords[j * stride + 2] : 0 };
                                        if (IsPointInRadius(vertex, center, radius))
                                        {
                                            points.Add(vertex);
                                            foundPoints++;
                                        }
                                    }
                                }
                                break;

                            // Coordinates are read as X,Y,Z triples. An array shorter than 3 adds
                            // nothing, and a trailing partial triple is dropped by the division.
                            case "AcDb3dPolyline":
                                // 3D-полилиния - добавляем все вершины
                                double[] coordsArr = this.GetProperty(entity, "Coordinates");
                                if (coordsArr != null && coordsArr.Length >= 3)
                                {
                                    for (int j = 0; j < coordsArr.Length / 3; j++)
                                    {
                                        double[] vertex = new double[] { coordsArr[j * 3], coordsArr[j * 3 + 1], coordsArr[j * 3 + 2] };
                                        if (IsPointInRadius(vertex, center, radius))
                                        {
                                            points.Add(vertex);
                                            foundPoints++;
                                        }
                                    }
                                }
                                break;

                            // Uses the same triple layout as the 3D polyline case.
                            case "AcDbMline":
                                // Мультилиния - добавляем все вершины
                                double[] coordsM = this.GetProperty(entity, "Coordinates");
                                if (coordsM != null && coordsM.Length >= 3)
                                {
                                    for (int j = 0; j < coordsM.Length / 3; j++)
                                    {
                                        double[] vertex = new double[] { coordsM[j * 3], coordsM[j * 3 + 1], coordsM[j * 3 + 2] };
                                        if (IsPointInRadius(vertex, center, radius))
                                        {
                                            points.Add(vertex);
                                            foundPoints++;
                                        }
                                    }
                                }
                                break;

                            // Only the center is tested, so a circle whose rim passes through the
                            // area but whose center lies outside adds nothing; arcs below follow
                            // the same rule.
                            case "AcDbCircle":
                                // Окружность - добавляем центр
                                double[] centerPt = (double[])this.GetPointProperty(entity, "Center");
                                if (centerPt != null && IsPointInRadius(centerPt, center, radius))
                                {
                                    points.Add(centerPt);
                                    foundPoints++;
                                }
                                break;

                            case "AcDbArc":
                                // Дуга - добавляем центр
                                double[] arcCenter = (double[])this.GetPointProperty(entity, "Center");
                                if (arcCenter != null && IsPointInRadius(arcCenter, center, radius))
                                {
                                    points.Add(arcCenter);
                                    foundPoints++;
                                }
                                break;

                            // Only the insertion point counts, not the geometry inside the block.
                            case "AcDbBlockReference":
                                // Блок - добавляем точку вставки
                                double[] insertPoint = (double[])this.GetPointProperty(entity, "InsertionPoint");
                                if (insertPoint != null && IsPointInRadius(insertPoint, center, radius))
                                {
                                    points.Add(insertPoint);
                                    foundPoints++;
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"[acad] Ошибка обработки объекта {i}: {ex.Message}");
                    }
                }

                // Очищаем набор выбора
                try
                {
                    // Runs after the loop even when items failed. A failed delete is only logged,
                    // and the points are still returned.
                    this.InvokeMethod(ss, "Delete");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[acad] Ошибка удаления набора выбора: " + ex.Message);
                }

                Console.WriteLine($"[acad] Обработано {processedCount} объектов, найдено {foundPoints} точек в радиусе");
            }
            catch (Exception ex)
            {
                // Catches errors from reading variables, creating the set or the rethrown Select
                // failure. The points list is returned as it stands, which is empty when the
                // failure came before the loop.
                Console.WriteLine("[acad] Критическая ошибка в GetPointsInRadius: " + ex.Message);
            }

            return points;
        }
    }
}
