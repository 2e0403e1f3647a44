/*
 * Turns drawing entities passed in as dynamic objects into points appended to a list supplied by
 * the caller. The entities are lines, lightweight and regular polylines, 3D polylines and
 * multilines. Each point is a three-element X, Y, Z array, with Z set to 0.0 for 2D data. Each
 * Process method reads coordinates through GetObjectProperty or GetPointProperty, slices the flat
 * array into pairs or triples, appends them in order and echoes them to the console. Errors are
 * caught and logged, so a bad entity keeps any points already added and never throws to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Net;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace TelteVio
{
    public partial class acad
    {
        #region Улучшенные методы обработки AutoCAD объектов с 3D поддержкой

        /// <summary>
        /// Обработка линии AutoCAD с 3D поддержкой
        /// </summary>
        private void ProcessLine(dynamic line, List<double[]> coordinates)
        {
            // GetPointProperty falls back to (0,0,0) instead of throwing, so a line with an
            // unreadable point still adds two points, one of them at the origin.
            try
            {
                // Получаем начальную и конечную точки
                double[] startPoint = GetPointProperty(line, "StartPoint");
                coordinates.Add(startPoint);
                // Indexing element 2 works because every array GetPointProperty returns has
                // exactly three elements.
                Console.WriteLine($"Начальная точка: X: {startPoint[0]:F2}, Y: {startPoint[1]:F2}, Z: {startPoint[2]:F2}");

                double[] endPoint = GetPointProperty(line, "EndPoint");
                coordinates.Add(endPoint);
                Console.WriteLine($"Конечная точка: X: {endPoint[0]:F2}, Y: {endPoint[1]:F2}, Z: {endPoint[2]:F2}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка обработки линии: {ex.Message}");
            }
        }

        /// <summary>
        /// Обработка легкой полилинии AutoCAD
        /// </summary>
        private void ProcessLWPolyline(dynamic polyline, List<double[]> coordinates)
        {
            try
            {
                // Получаем координаты в виде массива double
                object coordObj = GetObjectProperty(polyline, "Coordinates");

                if (coordObj is double[] coordArray)
                {
                    // The flat array holds X,Y pairs, so [1,2,3,4] becomes (1,2,0) and (3,4,0);
                    // with an odd length, the bounds check drops the trailing single value.
                    for (int i = 0; i < coordArray.Length; i += 2)
                    {
                        if (i + 1 < coordArray.Length)
                        {
                            double x = coordArray[i];
                            double y = coordArray[i + 1];
                            coordinates.Add(new double[] { x, y, 0.0 });
                            Console.WriteLine($"Точка {i / 2 + 1}: X: {x:F2}, Y: {y:F2}");
                        }
                    }
                }
                else
                {
                    // Also reached when Coordinates is null or not a double array; in that case
                    // nothing is added to the list.
                    Console.WriteLine("Не удалось получить координаты полилинии");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка обработки полилинии: {ex.Message}");
            }
        }

        /// <summary>
        /// Обработка полилинии AutoCAD
        /// </summary>
        private void ProcessPolyline(dynamic polyline, List<double[]> coordinates)
        {
            try
            {
                // Получаем координаты
                object coordObj = GetObjectProperty(polyline, "Coordinates");

                // An empty array or a value of another type skips slicing and goes to the
                // vertex-by-vertex fallback below.
                if (coordObj is double[] coordArray && coordArray.Length > 0)
                {
                    // Легкая полилиния хранит пары X,Y
                    object objectName = GetObjectProperty(polyline, "ObjectName");
                    // A case-insensitive match on "AcDbPolyline" forces pair slicing even when the
                    // length divides by 3, so six values from a lightweight polyline give three 2D
                    // points, not two 3D ones.
                    bool isLightweight = string.Equals(Convert.ToString(objectName, CultureInfo.InvariantCulture), "AcDbPolyline", StringComparison.OrdinalIgnoreCase);

                    // 3D полилиния
                    if (!isLightweight && coordArray.Length % 3 == 0)
                    {
                        // Only non-lightweight arrays whose length divides by 3 get here; for
                        // example, nine values become three points with their own Z.
                        for (int i = 0; i < coordArray.Length; i += 3)
                        {
                            if (i + 2 < coordArray.Length)
                            {
                                double x = coordArray[i];
                                double y = coordArray[i + 1];
                                double z = coordArray[i + 2];
                                coordinates.Add(new double[] { x, y, z });
                                Console.WriteLine($"Точка {i / 3 + 1}: X: {x:F2}, Y: {y:F2}, Z: {z:F2}");
                            }
                        }
                    }
                    // 2D полилиния
                    else if (coordArray.Length % 2 == 0)
                    {
                        // Reached for an even length when the triple branch was not taken, for
                        // example eight values from a non-lightweight polyline give four 2D
                        // points. A length divisible by neither 2 nor 3, such as 7, adds nothing
                        // and logs nothing.
                        for (int i = 0; i < coordArray.Length; i += 2)
                        {
                            if (i + 1 < coordArray.Length)
                            {
                                double x = coordArray[i];
                                double y = coordArray[i + 1];
                                coordinates.Add(new double[] { x, y, 0.0 });
                                Console.WriteLine($"Точка {i / 2 + 1}: X: {x:F2}, Y: {y:F2}");
                            }
                        }
                    }
                }
                else
                {
                    // Пробуем получить вершины через другие свойства
                    try
                    {
                        // The count must be a boxed int; any other numeric type leaves it at 0, so
                        // the loop never runs and no points are added.
                        int vertexCount = 0;
                        object vertexCountObj = GetObjectProperty(polyline, "NumberOfVertices");
                        if (vertexCountObj is int)
                            vertexCount = (int)vertexCountObj;

                        if (vertexCount > 0)
                        {
                            for (int i = 0; i < vertexCount; i++)
                            {
                                try
                                {
                                    // Each vertex object's Coordinates is read through
                                    // GetPointProperty; a vertex whose call throws is skipped
                                    // silently and the loop moves on to the next index.
                                    var vertex = polyline.GetVertex(i);
                                    double[] point = GetPointProperty(vertex, "Coordinates");
                                    if (point != null)
                                    {
                                        coordinates.Add(point);
                                        Console.WriteLine($"Вершина {i + 1}: X: {point[0]:F2}, Y: {point[1]:F2}, Z: {point[2]:F2}");
                                    }
                                }
                                catch
                                {
                                    // Пропускаем проблемные вершины
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Catches failures outside the per-vertex loop, such as reading
                        // NumberOfVertices.
                        Console.WriteLine("Не удалось получить вершины полилинии");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка обработки полилинии: {ex.Message}");
            }
        }

        /// <summary>
        /// Обработка 3D полилинии AutoCAD
        /// </summary>
        private void Process3DPolyline(dynamic polyline3D, List<double[]> coordinates)
        {
            try
            {
                object coordObj = GetObjectProperty(polyline3D, "Coordinates");

                // No object-name check is made here, so values are always sliced as triples; seven
                // values give two points, and the leftover value is dropped by the bounds check.
                if (coordObj is double[] coordArray)
                {
                    // 3D полилиния всегда имеет кратность 3
                    for (int i = 0; i < coordArray.Length; i += 3)
                    {
                        if (i + 2 < coordArray.Length)
                        {
                            double x = coordArray[i];
                            double y = coordArray[i + 1];
                            double z = coordArray[i + 2];
                            coordinates.Add(new double[] { x, y, z });
                            Console.WriteLine($"Точка {i / 3 + 1}: X: {x:F2}, Y: {y:F2}, Z: {z:F2}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка обработки 3D полилинии: {ex.Message}");
            }
        }

        /// <summary>
        /// Обработка мультилинии AutoCAD
        /// </summary>
        private void ProcessMLine(dynamic mline, List<double[]> coordinates)
        {
            try
            {
                // Uses the same triple slicing as Process3DPolyline, so the points come in the
                // order the Coordinates array lists them.
                object coordObj = GetObjectProperty(mline, "Coordinates");

                if (coordObj is double[] coordArray)
                {
                    for (int i = 0; i < coordArray.Length; i += 3)
                    {
                        if (i + 2 < coordArray.Length)
                        {
                            double x = coordArray[i];
                            double y = coordArray[i + 1];
                            double z = coordArray[i + 2];
                            coordinates.Add(new double[] { x, y, z });
                            Console.WriteLine($"Точка {i / 3 + 1}: X: {x:F2}, Y: {y:F2}, Z: {z:F2}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка обработки мультилинии: {ex.Message}");
            }
        }

        /// <summary>
        /// Улучшенный метод получения координат точки с поддержкой 3D
        /// </summary>
        private double[] GetPointProperty(dynamic obj, string propertyName)
        {
            // Every path returns a new three-element array. An array of three or more values keeps
            // its first three, a two-value array gets Z = 0.0, and anything else is tried as
            // comma-separated text before falling back to the origin.
            try
            {
                // Используем метод GetObjectProperty для получения значения
                object pointObj = GetObjectProperty(obj, propertyName);

                // Проверяем различные форматы
                if (pointObj is double[] doubleArray)
                {
                    if (doubleArray.Length >= 3)
                    {
                        return new double[] { doubleArray[0], doubleArray[1], doubleArray[2] };
                    }
                    else if (doubleArray.Length == 2)
                    {
                        return new double[] { doubleArray[0], doubleArray[1], 0.0 };
                    }
                }

                // Если объект - строка, пробуем распарсить
                if (pointObj != null)
                {
                    // Text such as "1.5,2,3" gives (1.5,2,3) and "4,5" gives (4,5,0). Text without
                    // a comma falls through to the zero point, and any part ParseDouble cannot
                    // read becomes 0.
                    string pointStr = pointObj.ToString();
                    if (pointStr.Contains(","))
                    {
                        string[] parts = pointStr.Split(',');
                        if (parts.Length >= 3)
                        {
                            double x = ParseDouble(parts[0]);
                            double y = ParseDouble(parts[1]);
                            double z = ParseDouble(parts[2]);
                            return new double[] { x, y, z };
                        }
                        else if (parts.Length == 2)
                        {
                            double x = ParseDouble(parts[0]);
                            double y = ParseDouble(parts[1]);
                            return new double[] { x, y, 0.0 };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка получения точки: {ex.Message}");
            }

            // Возвращаем нулевую точку в случае ошибки
            return new double[] { 0.0, 0.0, 0.0 };
        }

        /// <summary>
        /// Парсинг строки в double
        /// </summary>
        private double ParseDouble(string value)
        {
            // Uses the invariant culture, so '.' is the decimal separator and surrounding spaces
            // are accepted; for example " 2.5" gives 2.5. Unreadable input returns 0.0, which
            // callers cannot tell apart from a real zero.
            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                return result;
            return 0.0;
        }

        #endregion
    }
}
