/*
 * Turns pole-mounted IMU tilt readings into ground coordinates and runs point, line and plane
 * stake-out against an AutoCAD drawing. Each stake_* method works in two phases driven by a flag
 * on mainForm. While the flag is false, a call picks a target: a point, a linear object, or a
 * plane, or it fills a cache of nearby objects when checkBox5 is checked. It then sets the flag
 * and mapflag. While the flag is true, each call passes the measured position and shows distance
 * and elevation on the form labels. The fields stake_coord, stake_Type, line_Coordinates and
 * Plan_Coordinates carry the target between the two phases. The remaining methods wrap
 * _autocadService calls and delete drawn objects.
 */
using TelteVio.AutoCAD;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using System.Text.Json;
using System.Text.Json.Serialization;
using Autodesk.AutoCAD.Interop.Common;
using MathNet.Numerics.LinearAlgebra;

namespace TelteVio
{
    public partial class Survey
    {
        /// <summary>
        /// Finds where the pole tip is from the antenna position (x, y, z), the pole length and
        /// three tilt angles in radians. A unit direction vector is built from thetaX and thetaY,
        /// rotated about Z by thetaZ, scaled by length and subtracted from the input point. With
        /// all angles 0 the vector is (0,0,1), so (10,20,5) with length 2 gives (10,20,3).
        /// </summary>
        public static double[] imu_calc(double x, double y, double z, double length, double thetaX, double thetaY, double thetaZ)
        {
            // Holds the pole direction before the heading rotation.
            double[] vector = new double[3];
            // Вычисляем вектор направления: [sinθy·cosθx; -sinθx; cosθy·cosθx]
            vector[0] = Math.Sin(thetaY) * Math.Cos(thetaX);
            vector[1] = -Math.Sin(thetaX);
            vector[2] = Math.Cos(thetaY) * Math.Cos(thetaX);

            // Нормализуем вектор
            double magnitude = Math.Sqrt(vector[0] * vector[0] + vector[1] * vector[1] + vector[2] * vector[2]);
            // The magnitude is sqrt(cos²θx·(sin²θy+cos²θy) + sin²θx) = 1 for any angles, so this
            // division only removes rounding drift.
            vector[0] /= magnitude;
            vector[1] /= magnitude;
            vector[2] /= magnitude;

            // Применяем поворот вокруг оси Z на угол θz
            double cosTheta = Math.Cos(thetaZ);
            double sinTheta = Math.Sin(thetaZ);

            // A standard 2D rotation in the XY plane. For thetaY = π/2 and thetaX = 0 the vector
            // is (1,0,0), and thetaZ = π/2 turns it into (0,1,0).
            double rotatedX = vector[0] * cosTheta - vector[1] * sinTheta;
            double rotatedY = vector[0] * sinTheta + vector[1] * cosTheta;
            // Z stays as it is because the rotation axis is Z, so the vertical part of the offset
            // depends only on thetaX and thetaY.
            double rotatedZ = vector[2]; // Z-компонента поворота не меняет

            // Масштабируем на длину
            double[] displacementVector = new double[3];
            displacementVector[0] = rotatedX * length;
            displacementVector[1] = rotatedY * length;
            displacementVector[2] = rotatedZ * length;

            // Добавляем к исходным координатам (ВЫЧИТАНИЕ)
            double newX = x - displacementVector[0];
            double newY = y - displacementVector[1];
            double newZ = z - displacementVector[2];

            return new double[] { newX, newY, newZ };
        }

        /// <summary>
        /// Computes the pole-tip coordinates from the latest angles held in Imu_data_pole, using
        /// the calibrated calculation in imuSystem instead of imu_calc.
        /// </summary>
        public double[] imu_coord(double x, double y, double z, double length)
        {
            double thetaX = 0;
            double thetaY = 0;
            double thetaZ = 0;
            // All three angles are read before ClearData. Clearing first would hand the
            // calculation whatever values the cleared object holds.
            thetaX = (Imu_data_pole.AngleX);
            thetaY = Imu_data_pole.AngleY;
            thetaZ = Imu_data_pole.AngleZ;
            // Clearing means each set of readings is used for only one coordinate calculation.
            Imu_data_pole.ClearData();

            // Используем новый метод с калибровкой
            double[] result = imuSystem.CalculateWithCalibration(x, y, z, length, thetaZ, thetaY, thetaX);

            Console.WriteLine(result[0].ToString() + "," + result[1].ToString() + ", " + result[2].ToString());
            // Copies the first three components into a new array, so the caller gets exactly three
            // values whatever length the result has.
            return new double[] { result[0], result[1], result[2] };
        }

        /// <summary>
        /// Asks the AutoCAD service to draw the view line. Any failure is shown in a message box
        /// instead of being thrown to the caller.
        /// </summary>
        public async Task view_line()
        {
            try
            {
                await _autocadService.ViewLineSimpleAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Произошла ошибка: " + ex.Message);
            }
        }

        /// <summary>
        /// Point stake-out. The first call picks the target and each later call reports deviations
        /// of (x, y, h) from it. Being async void, the caller cannot await it, and an exception
        /// thrown outside the try escapes on the synchronization context.
        /// </summary>
        public async void stake_point(double x, double y, double h)
        {
            if (!mainForm.stake_point_flag)
            {
                try
                {
                    double[] coord;
                    // Cache mode. The x, y, h passed in are not used as a target. The points
                    // returned by GetPointsInRadius are cached, and the nearest one becomes the
                    // target on every later call.
                    if (mainForm.checkBox5.Checked)
                    {
                        coord = new double[] { x, y, h };
                        mainForm.LogEvent("Запрос точек для выноса...");
                        var allPoints = acadInstance.GetPointsInRadius();
                        mainForm.LogEvent($" Получено точек из окна модели: {allPoints.Count}");
                        pointCache.UpdateCache(allPoints);
                        mapflag = true;
                        mainForm.stake_point_flag = true;
                    }
                    else
                    {
                        mainForm.LogEvent("Укажите точку:");
                        // Waits for the user to pick a point, passing 60000 as the timeout
                        // argument.
                        coord = await _autocadService.GetPointAsync("Укажите точку:", 60000);
                        // On a null result the flag stays false, so the next call asks for a point
                        // again.
                        if (coord != null)
                        {
                            stake_coord = coord;
                            mainForm.LogEvent($"Получил точку: {coord[0]:0.000}, {coord[1]:0.000}, {coord[2]:0.000}");
                            mainForm.stake_point_flag = true;
                            mapflag = true;
                        }
                        else
                        {
                            MessageBox.Show("Не удалось получить точку.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Произошла ошибка: " + ex.Message);
                    // Resetting the flag makes the next call start target selection over.
                    mainForm.stake_point_flag = false;
                }
            }
            else
            {
                double[] point1 = new double[] { x, y, h };
                if (mainForm.checkBox5.Checked)
                {
                    // In cache mode the target is searched again on every call, so it follows the
                    // measured position to the closest cached point.
                    stake_coord = pointCache.FindNearestPoint(point1);
                }
                double distance = GeoCalc.HorizontalDistance(stake_coord, point1);
                mainForm.Label10_update(distance);
                double Elevation = GeoCalc.ElevationDifference(stake_coord, point1);
                mainForm.Label18_update(Elevation);
                // Lateral and longitudinal deviations and the angle text are worked out relative
                // to mainForm.station and shown in three separate labels.
                GeoCalc.CalculateDeviations(mainForm.station, stake_coord, point1, out double lateralDisplacement, out double longitudinalDisplacement, out string angleDeviation);
                mainForm.label21_update(lateralDisplacement);
                mainForm.label22_update(longitudinalDisplacement);
                mainForm.label23_update(angleDeviation);
            }
        }

        /// <summary>
        /// Line stake-out, with the same two-phase flag pattern as stake_point. It accepts lines,
        /// polylines of the listed kinds and multilines.
        /// </summary>
        public async void stake_line(double x, double y, double h)
        {
            if (!mainForm.stake_line_flag)
            {
                try
                {
                    // Cache mode fills lineCache from the linear objects in the model window, and
                    // a NearestLinearObjectFinder searches it on each later call.
                    if (mainForm.checkBox5.Checked)
                    {
                        mainForm.LogEvent("Запрос линий для выноса...");
                        // Запрашиваем данные из AutoCAD
                        var linearObjects = acadInstance.GetLinearObjectsInRadius();
                        // Обновляем кэш
                        lineCache.UpdateCache(linearObjects);
                        // Выводим сообщение
                        mainForm.LogEvent($" Получено линий из окна модели: {lineCache.GetObjectsCount()}");
                        mapflag = true;
                        mainForm.stake_line_flag = true;
                    }
                    else
                    {
                        // Manual mode asks the user to select an object and keeps its type and
                        // vertex list for the later calls.
                        var result = await SelectAndGetCoordinatesAsync();
                        stake_Type = result.ObjectType;

                        // Any type outside this list counts as a failed selection, and the flag
                        // stays false.
                        if (stake_Type == "Line" || stake_Type == "LWPolyline" ||
                            stake_Type == "Polyline" || stake_Type == "3DPolyline" ||
                            stake_Type == "Multiline")
                        {
                            line_Coordinates = result.Coordinates; // уже List<double[]>

                            mainForm.stake_line_flag = true;
                            Console.WriteLine("Выбранный объект : " + stake_Type);
                            mapflag = true;
                        }
                        else
                        {
                            // Показываем сообщение пользователю
                            MessageBox.Show("Не выбран нужный объект.\n\nПожалуйста, выберите линию в AutoCAD (щелкните по ней) и попробуйте снова.",
                                          "Объект не выбран",
                                          MessageBoxButtons.OK,
                                          MessageBoxIcon.Warning);

                            // Сбрасываем состояние
                            mainForm.stake_plan_flag = false;
                            // Clears mapflag so no line target is treated as active after a
                            // rejected selection.
                            mapflag = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Произошла ошибка: " + ex.Message);
                }
            }
            else
            {
                double[] point1 = new double[] { x, y, h };
                // Both values start at 0 and are shown as is when no branch below sets them, for
                // example when the cache finder returns no nearest point or stake_Type matches no
                // case.
                double distance = 0;
                double elev = 0;
                if (mainForm.checkBox5.Checked)
                {
                    // A new finder is built on every call over the current lineCache contents.
                    var finder = new NearestLinearObjectFinder(lineCache, geoCalc);
                    var (distance1, nearestPoint) = finder.FindNearest(point1);
                    distance = distance1;
                    if (nearestPoint != null)
                    {
                        stake_coord = nearestPoint;
                        // Elevation is the measured height minus the height of the nearest point
                        // on the object.
                        elev = point1[2] - nearestPoint[2];
                    }
                }
                else
                {
                    // A single Line uses the segment distance, and every polyline kind uses the
                    // multi-segment distance. Both paths set the target to the nearest point.
                    switch (stake_Type)
                    {
                        case "Line":
                            {
                                var result = GeoCalc.HorizontalDistanceToLine(point1, line_Coordinates);
                                distance = result.Item1;
                                Console.WriteLine("distance1=" + distance.ToString());
                                stake_coord = result.Item2;
                                // Array.Resize forces the nearest point to three components, and Z
                                // is then set to 0. Elevation is computed on its own from the line
                                // vertices.
                                Array.Resize(ref stake_coord, 3);
                                stake_coord[2] = 0;
                                elev = GeoCalc.ElevationDifferenceToLine(point1, line_Coordinates);
                                break;
                            }
                        case "LWPolyline":
                        case "Polyline":
                        case "Multiline":
                        case "3DPolyline":
                            {
                                var result = GeoCalc.DistanceToPolyline(point1, line_Coordinates);
                                distance = result.Item1;
                                Console.WriteLine("distance2=" + distance.ToString());
                                stake_coord = result.Item2;
                                Array.Resize(ref stake_coord, 3);
                                stake_coord[2] = 0;
                                elev = GeoCalc.HeightDifferenceToPolyline(point1, line_Coordinates);
                                break;
                            }
                    }
                }
                mainForm.Label10_update(distance);
                mainForm.Label18_update(elev);
            }
        }

        /// <summary>
        /// Wraps the service's object selection. It does not throw: a missing service or an
        /// exception turns into a result with Success false and an ErrorMessage. Callers here look
        /// only at ObjectType and Coordinates.
        /// </summary>
        public async Task<SelectObjectResult> SelectAndGetCoordinatesAsync()
        {
            try
            {
                if (_autocadService == null)
                {
                    Console.WriteLine("Ошибка: AutoCADService не инициализирован");
                    return new SelectObjectResult { Success = false, ErrorMessage = "Сервис AutoCAD не инициализирован" };
                }

                Console.WriteLine("Запрос выбора объекта в AutoCAD...");
                return await _autocadService.SelectAndGetCoordinatesAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка выбора объекта: {ex.Message}");
                return new SelectObjectResult { Success = false, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Plane stake-out. The plane comes either from a selected polyline reduced to three points
        /// or from three points picked by hand, which is chosen by stake_plan3point_flag.
        /// </summary>
        public async void stake_plan(double x, double y, double h)
        {
            if (!mainForm.stake_plan_flag)
            {
                try
                {
                    if (!mainForm.stake_plan3point_flag)
                    {
                        // Режим выбора полилинии
                        var result = await SelectAndGetCoordinatesAsync();
                        stake_Type = result.ObjectType;

                        // Returns null or exactly three points, so a non-null result always passes
                        // the Count >= 3 check below.
                        Plan_Coordinates = ProcessPlanCoordinatesStrict(result.Coordinates);

                        if (Plan_Coordinates != null && Plan_Coordinates.Count >= 3)
                        {
                            mainForm.stake_plan_flag = true;
                            mapflag = true;
                            Console.WriteLine($"Получил координаты. Обработано точек: {Plan_Coordinates.Count}");
                        }
                        else
                        {
                            MessageBox.Show("Не выбран нужный объект.\n\nПожалуйста, выберите 3Д-Полилинию в AutoCAD (щелкните по ней) и попробуйте снова.",
                                          "Объект не выбран",
                                          MessageBoxButtons.OK,
                                          MessageBoxIcon.Warning);
                            // Сбрасываем состояние
                            mainForm.stake_plan_flag = false;
                            mapflag = false;
                        }
                    }
                    else // Режим выбора точек
                    {
                        mainForm.LogEvent("Укажите точку:");
                        Plan_Coordinates = await CollectThreePointsWithRetryAsync();
                        // A null result covers three failed attempts for any point or three
                        // collinear points. The flag stays false and the next call tries again.
                        if (Plan_Coordinates == null || Plan_Coordinates.Count != 3)
                        {
                            Console.WriteLine("Не удалось собрать точки плоскости");
                            return;
                        }
                        mainForm.stake_plan_flag = true;
                        mapflag = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Произошла ошибка: " + ex.Message);
                }
            }
            else
            {
                Console.WriteLine("mainForm.stake_plan_flag");
                double[] point1 = new double[] { x, y, h };
                double distance = 0;
                double elev = 0;

                // Two of the seven tuple values are discarded. The projected point becomes the
                // target, and the dX/dY offsets are only logged, rounded to three decimals.
                var (elevation, distance1, projectedPoint, _, _, dX, dY) =
                GeoCalc.DistanceToPlaneAndContour(point1, Plan_Coordinates);

                elev = elevation;
                stake_coord = projectedPoint;
                distance = distance1;
                mainForm.LogEvent($"dX={Math.Round(dX, 3)}; dY={Math.Round(dY, 3)}");

                mainForm.Label10_update(distance);
                mainForm.Label18_update(elev);
            }
        }

        /// <summary>
        /// Points count as equal when every coordinate differs by no more than tolerance, so this
        /// is a per-axis box test, not a Euclidean distance. (0,0,0) and (0.0009,0.0009,0.0009) are
        /// equal even though they are about 0.00156 apart. Null input or a length mismatch gives
        /// false.
        /// </summary>
        private bool ArePointsEqual(double[] point1, double[] point2, double tolerance = 0.001)
        {
            if (point1 == null || point2 == null)
                return false;

            if (point1.Length != point2.Length)
                return false;

            for (int d = 0; d < point1.Length; d++)
            {
                if (Math.Abs(point1[d] - point2[d]) > tolerance)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the first point of each group of near-equal points and preserves input order, in
        /// O(n²) time. Each point is compared only with points already kept, so for x = 0, 0.0008
        /// and 0.0016 the middle one is dropped and the last is kept.
        /// </summary>
        private List<double[]> RemoveDuplicatePoints(List<double[]> points, double tolerance = 0.001)
        {
            if (points == null || points.Count == 0)
                return new List<double[]>();

            var uniquePoints = new List<double[]>();

            foreach (var point in points)
            {
                bool isDuplicate = false;

                foreach (var uniquePoint in uniquePoints)
                {
                    if (ArePointsEqual(point, uniquePoint, tolerance))
                    {
                        isDuplicate = true;
                        break;
                    }
                }

                if (!isDuplicate)
                {
                    uniquePoints.Add(point);
                }
            }

            Console.WriteLine($"Удалено дубликатов: {points.Count - uniquePoints.Count}");
            return uniquePoints;
        }

        /// <summary>
        /// Reduces raw polyline vertices to the three points that define the plane. It returns null
        /// when fewer than three distinct points remain after duplicate removal.
        /// </summary>
        private List<double[]> ProcessPlanCoordinatesStrict(List<double[]> rawCoordinates)
        {
            if (rawCoordinates == null || rawCoordinates.Count < 3)
            {
                Console.WriteLine($"Недостаточно точек: {rawCoordinates?.Count ?? 0}");
                return null;
            }

            // Удаляем дубликаты
            var uniquePoints = RemoveDuplicatePoints(rawCoordinates, tolerance: 0.001);

            // The check is repeated after duplicate removal because a closed polyline, or a vertex
            // picked twice, can bring the count below three.
            if (uniquePoints.Count < 3)
            {
                Console.WriteLine($"Недостаточно уникальных точек: {uniquePoints.Count}");
                return null;
            }

            // Сразу ищем валидный набор точек
            var validPoints = FindValidPlanePoints(uniquePoints);

            if (validPoints == null)
            {
                Console.WriteLine("Не удалось найти валидные точки для плоскости");
                return null;
            }

            Console.WriteLine("Плоскость задана точками:");
            for (int i = 0; i < validPoints.Count; i++)
            {
                Console.WriteLine($"  Точка {i + 1}: [{validPoints[i][0]:F3}, {validPoints[i][1]:F3}, {validPoints[i][2]:F3}]");
            }

            return validPoints;
        }

        // Вспомогательный метод для поиска валидных точек
        private List<double[]> FindValidPlanePoints(List<double[]> points)
        {
            // Ищем среди первых десяти точек тройку неколлинеарных и разнесённых точек
            int maxCheck = Math.Min(points.Count, 10);

            // Tries every triple i < j < k among the first ten points in index order and returns
            // the first one that is not collinear and whose pairwise HorizontalDistance values all
            // exceed 0.1. With exactly three points only the triple (0,1,2) is tested.
            for (int i = 0; i < maxCheck - 2; i++)
            {
                for (int j = i + 1; j < maxCheck - 1; j++)
                {
                    for (int k = j + 1; k < maxCheck; k++)
                    {
                        if (!GeoCalc.ArePointsCollinear(points[i], points[j], points[k]))
                        {
                            // Проверяем расстояние между точками (чтобы не были слишком близко)
                            double dist1 = GeoCalc.HorizontalDistance(points[i], points[j]);
                            double dist2 = GeoCalc.HorizontalDistance(points[j], points[k]);
                            double dist3 = GeoCalc.HorizontalDistance(points[k], points[i]);

                            // Если все расстояния > 0.1 м
                            if (dist1 > 0.1 && dist2 > 0.1 && dist3 > 0.1)
                            {
                                return new List<double[]> { points[i], points[j], points[k] };
                            }
                        }
                    }
                }
            }

            // Если не нашли хорошие точки, берем первую, среднюю и последнюю
            int middleIndex = points.Count / 2;
            // The fallback takes the first, middle and last points without any collinearity check.
            // For 4 points that is indices 0, 2 and 3, and for 3 points it is 0, 1 and 2.
            return new List<double[]>
            {
                points[0],
                points[middleIndex],
                points[points.Count - 1]
            };
        }

        /// <summary>
        /// Asks for three plane points in turn. Each point gets up to three attempts, and both a
        /// null reply and an exception count as a failed attempt, with a 500-delay pause between
        /// attempts. It returns null if any point fails or if the three points are collinear.
        /// </summary>
        public async Task<List<double[]>> CollectThreePointsWithRetryAsync()
        {
            var points = new List<double[]>();
            string[] prompts = { "Укажите первую точку плоскости:", "Укажите вторую точку плоскости:", "Укажите третью точку плоскости:" };

            for (int i = 0; i < 3; i++)
            {
                double[] point = null;
                int attempts = 0;
                // The AutoCAD window is brought forward once per point, before its attempts, not
                // before each retry.
                await ActivateAutoCADWindowAsync();
                while (attempts < 3)
                {
                    try
                    {

                        point = await GetPointAsync(prompts[i]);

                        if (point != null)
                        {
                            points.Add(point);
                            // Z is printed as 0.00 when the service returns a point with only two
                            // components.
                            Console.WriteLine($"Точка {i + 1}: [{point[0]:F2}, {point[1]:F2}, " +
                                             (point.Length >= 3 ? point[2].ToString("F2") : "0.00") + "]");
                            break;
                        }
                        else
                        {
                            attempts++;
                            // After the third failed attempt the whole collection is abandoned,
                            // and any points already gathered are discarded.
                            if (attempts < 3)
                            {
                                Console.WriteLine($"Не удалось получить точку {i + 1}. " +
                                                 $"Попытка {attempts + 1} из 3");
                                await Task.Delay(500);
                            }
                            else
                            {
                                Console.WriteLine($"Не удалось получить точку {i + 1} " +
                                                 $"после {3} попыток");
                                return null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        attempts++;
                        Console.WriteLine($"Ошибка при получении точки {i + 1} " +
                                         $"(попытка {attempts}): {ex.Message}");

                        if (attempts >= 3)
                        {
                            return null;
                        }

                        await Task.Delay(500);
                    }
                }

                point = null;

            }

            // Проверяем, что собрали все три точки
            if (points.Count != 3)
            {
                Console.WriteLine($"Ошибка: собрано только {points.Count} точек из 3");
                return null;
            }

            // Проверяем, что точки не на одной прямой
            if (GeoCalc.ArePointsCollinear(points[0], points[1], points[2]))
            {
                Console.WriteLine("Ошибка: точки лежат на одной прямой и не могут задать плоскость");
                return null;
            }

            Console.WriteLine("Все три точки успешно собраны");
            return points;
        }

        // Вспомогательный метод для получения точки
        private async Task<double[]> GetPointAsync(string prompt)
        {
            // Returns null instead of throwing when the service is missing. The retry loop treats
            // this as a failed attempt.
            if (_autocadService == null)
            {
                Console.WriteLine("Ошибка: AutoCADService не инициализирован");
                return null;
            }

            // Passes 30000 as the timeout argument, half the value stake_point uses for its single
            // pick.
            return await _autocadService.GetPointAsync(prompt, 30000);
        }
        /// <summary>
        /// Does nothing when no AutoCAD service is set.
        /// </summary>
        public async Task ActivateAutoCADWindowAsync()
        {
            if (_autocadService != null)
            {
                await _autocadService.ActivateAutoCADWindowAsync();
            }
        }


        /// <summary>
        /// Replaces the instance that the cache modes of stake_point and stake_line query for
        /// nearby points and linear objects.
        /// </summary>
        public void UpdateAcadInstance(acad newAcadInstance)
        {
            acadInstance = newAcadInstance;
        }

        /// <summary>
        /// Being async void, the caller cannot await the insertion or catch its exceptions.
        /// </summary>
        public async void InsertBlockAsync(string _blockFilePath, double x, double y, double z, double scale)
        {
            await _autocadService.InsertBlockAsync(_blockFilePath, x, y, z, scale);
        }

        /// <summary>
        /// Sets the PICKAUTO value through the service. Errors are only logged and are not thrown
        /// on to the caller.
        /// </summary>
        public async Task PICKAUTO(int value)
        {
            try
            {
                await _autocadService.SetPickAutoAsync(value);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка установки PICKAUTO: {ex.Message}");
            }
        }

        /// <summary>
        /// Gathers the six stored map object references and deletes them in a single service call.
        /// If that call throws, ClearAllObjectReferences is not reached and the references stay
        /// set.
        /// </summary>
        public async Task ClearAllMapObjects()
        {
            Console.WriteLine("Удаление всех объектов карты...");

            var objectsToDelete = new List<object>();
            AddIfNotNull(objectsToDelete, blockRef);
            AddIfNotNull(objectsToDelete, textRef);
            AddIfNotNull(objectsToDelete, lineRef);
            AddIfNotNull(objectsToDelete, blockStakeRef);
            AddIfNotNull(objectsToDelete, lineStake);
            AddIfNotNull(objectsToDelete, lineView);

            Console.WriteLine($"Найдено объектов для удаления: {objectsToDelete.Count}");

            if (objectsToDelete.Count > 0)
            {
                // Используем сервис для удаления
                await _autocadService.DeleteObjectsAsync(objectsToDelete);
            }

            // Runs even when no objects were found, so the stored references end up cleared either
            // way.
            ClearAllObjectReferences();
            Console.WriteLine("Объекты карты удалены");
        }

        /// <summary>
        /// Deletes only the stake-out marker block and stake line. The fields are set to null only
        /// after the deletion call returns.
        /// </summary>
        public async Task ClearStakeObjects()
        {
            Console.WriteLine("Удаление объектов выноса...");
            var stakeObjects = new List<object>();
            AddIfNotNull(stakeObjects, blockStakeRef);
            AddIfNotNull(stakeObjects, lineStake);

            if (stakeObjects.Count > 0)
            {
                await _autocadService.DeleteObjectsAsync(stakeObjects);
                blockStakeRef = null;
                lineStake = null;
            }
            Console.WriteLine("Объекты выноса удалены");
        }

        /// <summary>
        /// Deletes only the station line, stored in lineRef, and leaves the other map objects in
        /// place.
        /// </summary>
        public async Task ClearStationObjects()
        {
            Console.WriteLine("Удаление объектов станции...");
            var stationObjects = new List<object>();
            AddIfNotNull(stationObjects, lineRef);
            if (stationObjects.Count > 0)
            {
                await _autocadService.DeleteObjectsAsync(stationObjects);
                lineRef = null;
            }
        }
    }
}
