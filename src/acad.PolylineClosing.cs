using System;

namespace TelteVio
{
    public partial class acad
    {
        /// <summary>
        /// Добавляет точку в мультилинию AutoCAD
        /// </summary>
        /// <param name="mline">Мультилиния</param>
        /// <param name="x">Координата X</param>
        /// <param name="y">Координата Y</param>
        /// <param name="h">Высота H</param>
        public void AddPointToMline(dynamic mline, double x, double y, double h)
        {
            // Every failure, including a COM or runtime binder error, is written to the console
            // rather than thrown. Callers cannot tell success from failure.
            try
            {
                // Проверяем, не является ли мультилиния nothing
                if (mline == null)
                {
                    Console.WriteLine("Мультилиния не существует.");
                    return;
                }

                // Получаем текущие координаты мультилинии
                object coordinatesObj = mline.Coordinates;

                // Преобразуем координаты в массив double
                double[] currentCoordinates;
                if (coordinatesObj is double[])
                {
                    currentCoordinates = (double[])coordinatesObj;
                }
                else if (coordinatesObj != null)
                {
                    var coordsVoid = coordinatesObj as double[];
                    if (coordsVoid == null)
                    {
                        Console.WriteLine("Не удалось получить координаты мультилинии.");
                        return;
                    }
                    currentCoordinates = coordsVoid;
                }
                else
                {
                    Console.WriteLine("Неверный формат координат мультилинии.");
                    return;
                }

                // Проверяем формат координат (должно быть кратно 3: x, y, h для каждой вершины)
                if (currentCoordinates.Length % 3 != 0)
                {
                    Console.WriteLine("Текущие координаты мультилинии не соответствуют формату (x, y, z).");
                    return;
                }

                // Создаем новый массив с добавленной точкой
                double[] newCoordinates = new double[currentCoordinates.Length + 3];
                Array.Copy(currentCoordinates, newCoordinates, currentCoordinates.Length);

                // Добавляем новые координаты
                newCoordinates[currentCoordinates.Length] = x;
                newCoordinates[currentCoordinates.Length + 1] = y;
                newCoordinates[currentCoordinates.Length + 2] = h;

                // Устанавливаем новые координаты
                mline.Coordinates = newCoordinates;

                Console.WriteLine($"Точка добавлена в мультилинию: [{x:F2}, {y:F2}, {h:F2}]");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при добавлении точки в мультилинию: " + ex.Message);
            }
        }

        /// <summary>
        /// Замыкает полилинию
        /// </summary>
        /// <param name="polyline">Полилиния</param>
        public void ClosedPolyline(dynamic polyline)
        {
            // Errors are reported to the console only. The caller always gets control back without
            // an exception.
            try
            {
                // Проверяем, не является ли полилиния nothing
                if (polyline == null)
                {
                    Console.WriteLine("Полилиния не существует.");
                    return;
                }

                // Замыкание полилинии через свойство Closed
                try
                {
                    polyline.Closed = true;
                    Console.WriteLine("Полилиния замкнута.");
                }
                catch (Exception ex)
                {
                    // Setting Closed is tried first. Rewriting Coordinates is used only when that
                    // throws, and the message reports the failure before the retry.
                    Console.WriteLine("Не удалось установить Closed=true: " + ex.Message);
                    
                    // Альтернативный способ: соединить первую и последнюю точку
                    try
                    {
                        object coordinatesObj = polyline.Coordinates;
                        double[] coordinates = coordinatesObj as double[];
                        // The fallback treats Coordinates as flat X,Y pairs, so 4 values means two
                        // vertices. Fewer values, or a non-double[] result, leaves the polyline
                        // unchanged with no message.
                        if (coordinates != null && coordinates.Length >= 4) // Минимум 2 точки
                        {
                            // Копируем первые две координаты в конец
                            double[] newCoordinates = new double[coordinates.Length + 2];
                            Array.Copy(coordinates, newCoordinates, coordinates.Length);
                            // Repeats the first vertex at the end. For example, {0,0, 5,0, 5,5}
                            // becomes {0,0, 5,0, 5,5, 0,0}.
                            newCoordinates[coordinates.Length] = coordinates[0];
                            newCoordinates[coordinates.Length + 1] = coordinates[1];
                            
                            polyline.Coordinates = newCoordinates;
                            Console.WriteLine("Полилиния замкнута (альтернативный способ).");
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Only a failure of the fallback itself is reported here. The outer catch
                        // covers the null check and the code around it.
                        Console.WriteLine("Альтернативный способ замыкания тоже не сработал: " + ex2.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при замыкании полилинии: " + ex.Message);
            }
        }

        /// <summary>
        /// Замыкает 3D полилинию
        /// </summary>
        /// <param name="polyline">3D полилиния</param>
        public void Close3DPolyline(dynamic polyline)
        {
            // Stops without changes when the object is null, the coordinates cannot be read as
            // double[], there are fewer than two vertices, or the ends already coincide.
            try
            {
                // Проверяем, не является ли полилиния nothing
                if (polyline == null)
                {
                    Console.WriteLine("3D полилиния не существует.");
                    return;
                }

                // Получаем текущие координаты полилинии
                object coordinatesObj = polyline.Coordinates;

                // Преобразуем координаты в массив double
                double[] coordinates;
                if (coordinatesObj is double[])
                {
                    coordinates = (double[])coordinatesObj;
                }
                else if (coordinatesObj != null)
                {
                    var coordsVoid = coordinatesObj as double[];
                    if (coordsVoid == null)
                    {
                        Console.WriteLine("Не удалось получить координаты 3D полилинии.");
                        return;
                    }
                    coordinates = coordsVoid;
                }
                else
                {
                    Console.WriteLine("Неверный формат координат 3D полилинии.");
                    return;
                }

                // Проверяем, что есть минимум 2 точки (6 координат)
                if (coordinates.Length < 6)
                {
                    Console.WriteLine("3D полилиния должна содержать минимум 2 точки для замыкания.");
                    return;
                }

                // Получаем координаты первой и последней точки
                double firstX = coordinates[0];
                double firstY = coordinates[1];
                double firstZ = coordinates[2];

                // The last vertex is read from the final three values, which relies on the length
                // being a multiple of 3. Unlike AddPointToMline, that is not checked here.
                double lastX = coordinates[coordinates.Length - 3];
                double lastY = coordinates[coordinates.Length - 2];
                double lastZ = coordinates[coordinates.Length - 1];

                // Проверяем, не замкнута ли уже полилиния
                double tolerance = 0.0001;
                // The endpoints count as already closed only when all three axes differ by less
                // than 0.0001. This keeps a repeated call from appending the first vertex again.
                // For example, a first X of 1.00000 and a last X of 1.00005 match.
                if (Math.Abs(firstX - lastX) < tolerance && 
                    Math.Abs(firstY - lastY) < tolerance && 
                    Math.Abs(firstZ - lastZ) < tolerance)
                {
                    Console.WriteLine("3D полилиния уже замкнута.");
                    return;
                }

                // Создаем новый массив с координатами первой точки в конце
                double[] newCoordinates = new double[coordinates.Length + 3];
                Array.Copy(coordinates, newCoordinates, coordinates.Length);

                // Добавляем координаты первой точки в конец
                newCoordinates[coordinates.Length] = firstX;
                newCoordinates[coordinates.Length + 1] = firstY;
                newCoordinates[coordinates.Length + 2] = firstZ;

                // Устанавливаем новые координаты
                polyline.Coordinates = newCoordinates;

                Console.WriteLine("3D полилиния успешно замкнута.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при замыкании 3D полилинии: " + ex.Message);
            }
        }

        /// <summary>
        /// Замыкает мультилинию
        /// </summary>
        /// <param name="mline">Мультилиния</param>
        public void ClosedMline(dynamic mline)
        {
            try
            {
                // Проверяем, не является ли мультилиния nothing
                if (mline == null)
                {
                    Console.WriteLine("Мультилиния не существует.");
                    return;
                }

                // Получаем текущие координаты мультилинии
                object coordinatesObj = mline.Coordinates;

                // Преобразуем координаты в массив double
                double[] coordinates;
                if (coordinatesObj is double[])
                {
                    coordinates = (double[])coordinatesObj;
                }
                else if (coordinatesObj != null)
                {
                    var coordsVoid = coordinatesObj as double[];
                    if (coordsVoid == null)
                    {
                        Console.WriteLine("Не удалось получить координаты мультилинии.");
                        return;
                    }
                    coordinates = coordsVoid;
                }
                else
                {
                    Console.WriteLine("Неверный формат координат мультилинии.");
                    return;
                }

                // Проверяем, что есть минимум 2 вершины (6 координат)
                if (coordinates.Length < 6)
                {
                    Console.WriteLine("Мультилиния содержит менее двух вершин.");
                    return;
                }

                // Берем координаты первой вершины
                double x0 = coordinates[0];
                double y0 = coordinates[1];
                double z0 = coordinates[2];

                // Создаем новый массив с добавленной первой вершиной
                double[] newCoordinates = new double[coordinates.Length + 3];
                Array.Copy(coordinates, newCoordinates, coordinates.Length);

                // Добавляем первую вершину в конец (замыкание)
                newCoordinates[coordinates.Length] = x0;
                newCoordinates[coordinates.Length + 1] = y0;
                newCoordinates[coordinates.Length + 2] = z0;

                // Устанавливаем новые координаты
                mline.Coordinates = newCoordinates;

                Console.WriteLine("Мультилиния замкнута.");

                // Пытаемся установить свойство замыкания, если оно есть
                try
                {
                    // Runs only after Coordinates is written, so the appended first vertex stays
                    // even if Closed cannot be set. Any exception here is swallowed and the
                    // success message has already been printed.
                    mline.Closed = true;
                }
                catch
                {
                    // Свойство Closed может отсутствовать или быть read-only
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при замыкании мультилинии: " + ex.Message);
            }
        }
    }
}
