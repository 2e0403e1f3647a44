using ValreTia.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TelteVio
{
    /// <summary>
    /// Wraps one ValreTia session. Every export call requires InitializeConnection to have returned
    /// true first.
    /// </summary>
    public class ValreTiaIntegration
    {
        /// <summary>
        /// Client for the session; stays null until InitializeConnection runs, and SurveyData
        /// treats null as not connected.
        /// </summary>
        private ValreTiaClient _valretia;
        /// <summary>
        /// Set only at the end of a successful InitializeConnection and cleared by Disconnect;
        /// ExportSurveyData and NavigateToPoint check only this flag, not the socket.
        /// </summary>
        private bool _drawingReady = false;

        /// <summary>
        /// Returns false at the first failed step (connect, ping, drawing) or on any exception,
        /// leaving the ready flag untouched.
        /// </summary>
        public bool InitializeConnection()
        {
            try
            {
                // Увеличиваем таймауты
                _valretia = new ValreTiaClient(5000, 30000);

                Console.WriteLine("1. Подключение к ValreTia...");
                if (!_valretia.Connect("127.0.0.1", 9800))
                {
                    Console.WriteLine("Ошибка: не удалось подключиться к ValreTia");
                    return false;
                }

                Console.WriteLine("2. Проверка связи (Ping)...");
                // A failed ping stops setup even though the TCP connect succeeded; version and
                // application are only used for the log line.
                if (!_valretia.Ping(out string version, out string application))
                {
                    Console.WriteLine("Ошибка: Ping не удался");
                    return false;
                }
                Console.WriteLine($"Подключено к {application} v{version}");

                Console.WriteLine("3. Создание чертежа...");
                var createResult = _valretia.CreateDrawing();
                if (!createResult.Success)
                {
                    // Fallback path used only when creating a new drawing fails; if the file is
                    // absent, setup fails instead of retrying.
                    string defaultProject = @"C:\valretia\projects\default.valretia";
                    Console.WriteLine("Не удалось создать чертеж: " + createResult.Message);
                    Console.WriteLine("Пробуем открыть " + defaultProject);
                    if (System.IO.File.Exists(defaultProject))
                    {
                        createResult = _valretia.OpenDrawing(defaultProject);
                        if (!createResult.Success)
                        {
                            Console.WriteLine("Ошибка открытия чертежа: " + createResult.Message);
                            return false;
                        }
                    }
                    else
                    {
                        Console.WriteLine("Файл чертежа не найден");
                        return false;
                    }
                }

                // The ready flag is set only after this pause, so exports cannot start before
                // ValreTia has finished setting up the drawing.
                Thread.Sleep(2000);
                _drawingReady = true;
                Console.WriteLine("Чертеж готов к работе");
                return true;
            }

            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка подключения: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Adds every point as a standalone entity and returns true only if none failed; an empty
        /// list logs zero counts and returns true.
        /// </summary>
        public bool SurveyData(List<SurveyPoint> surveyPoints)
        {
            // Checks the socket as well as the ready flag, so a dropped connection is caught here
            // before any point is sent.
            if (_valretia == null || !_valretia.IsConnected)
            {
                Console.WriteLine("Ошибка: нет подключения к ValreTia");
                return false;
            }

            if (!_drawingReady)
            {
                Console.WriteLine("Ошибка: чертеж не готов. Сначала вызовите InitializeConnection()");
                return false;
            }

            // A null list throws at surveyPoints.Count and lands in the outer catch, returning
            // false.
            try
            {
                Console.WriteLine($"Экспорт {surveyPoints.Count} точек...");

                int successCount = 0;
                int errorCount = 0;

                foreach (var point in surveyPoints)
                {
                    // Only ValreTiaException is handled per point; any other exception leaves the
                    // loop through the outer catch and the remaining points are skipped.
                    try
                    {
                        var addResult = _valretia.AddPoint(
                            point.X,
                            point.Y,
                            point.Z,
                            point.Number,
                            point.Code,
                            point.Description,
                            point.Is3D,
                            true,   // show
                            true,   // esp
                            point.InRelief,
                            null,
                            null,
                            null);

                        if (addResult.Success)
                        {
                            successCount++;
                            Console.WriteLine($"  OK точка {point.Number}: X={point.X} Y={point.Y} Z={point.Z}");
                        }
                        else
                        {
                            errorCount++;
                            Console.WriteLine($"  Ошибка точки {point.Number}: {addResult.Message}");
                        }

                        // Paces the calls at one point per 100 ms, so 50 points take at least 5 s.
                        Thread.Sleep(100);

                    }
                    catch (ValreTiaException jex)
                    {
                        errorCount++;
                        Console.WriteLine($"  Исключение для точки {point.Number}: {jex.Message}");

                        // A lost connection is detected by the exception text; further points
                        // would fail the same way, so the loop stops and the error count makes the
                        // result false.
                        if (jex.Message.Contains("Not connected"))
                        {
                            Console.WriteLine("Потеряно соединение с ValreTia");
                            break;
                        }
                    }
                }
                Console.WriteLine($"Экспорт завершен: {successCount} точек создано, {errorCount} ошибок");
                return errorCount == 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка экспорта: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Points must all export without error before polylines and symbols are attempted.
        /// </summary>
        public bool ExportSurveyData(List<SurveyPoint> surveyPoints)
        {
            if (!_drawingReady)
            {
                Console.WriteLine("Ошибка: чертеж не готов");
                return false;
            }
            try
            {
                if (!SurveyData(surveyPoints))
                {
                    Console.WriteLine("Ошибка при экспорте точек");
                    return false;
                }

                // Polylines and symbols return nothing, so their per-item failures are only logged
                // and do not change the result.
                CreatePolylines(surveyPoints);
                InsertSymbols(surveyPoints);

                var saveResult = _valretia.SaveDrawing();
                if (saveResult.Success)
                {
                    Console.WriteLine("Чертеж сохранен");
                }
                else Console.WriteLine($"Ошибка сохранения: {saveResult.Message}");
                // A failed save is only logged; the method still returns true. Exceptions other
                // than ValreTiaException propagate to the caller.
                return true;
            }
            catch (ValreTiaException jex)
            {
                Console.WriteLine($"Ошибка экспорта: {jex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Groups linear points by Code and chains each group in ascending Order, so a group with
        /// orders 3, 1, 2 is sent as 1, 2, 3.
        /// </summary>
        private void CreatePolylines(List<SurveyPoint> points)
        {
            var linearGroups = new Dictionary<String, List<SurveyPoint>>();
            foreach (var point in points)
            {
                if (point.IsLinear)
                {
                    // A point with a null Code would throw here, since dictionary keys cannot be
                    // null.
                    if (!linearGroups.ContainsKey(point.Code))
                        linearGroups[point.Code] = new List<SurveyPoint>();
                    linearGroups[point.Code].Add(point);
                }
            }

            foreach (var group in linearGroups)
            {
                // Null for the first point makes ValreTia start a new polyline; later points pass
                // the reference it returned.
                string previousUid = null;
                bool firstPoint = true;

                foreach (var point in group.Value.OrderBy(p => p.Order))
                {
                    var result = _valretia.AddPoint(
                        point.X, 
                        point.Y,
                        point.Z,
                        point.Number,
                        point.Code,
                        point.Description,
                        false,
                        point.Is3D,
                        true,
                        true,
                        previousUid,   // ← вот это "прикрепляет" к предыдущей точке
                        null,
                        null
                        );
                    // The reference is taken from the first successful call that returns one; if
                    // the first point fails, the next point keeps passing null and may start the
                    // line instead.
                    if (firstPoint && result.Success && !string.IsNullOrEmpty(result.PolylineRef))
                    {
                        previousUid = result.PolylineRef;
                        firstPoint = false;
                        Console.WriteLine($"Создана полилиния {group.Key}, UID: {previousUid}");
                    }
                    Thread.Sleep(50);
                }
            }
        }


        /// <summary>
        /// Inserts a block at each point that names one, using the point's Scale and Rotation;
        /// points without BlockName are skipped without any pause.
        /// </summary>
        private void InsertSymbols(List<SurveyPoint> points)
        {
            foreach (var point in points)
            {
                if (!string.IsNullOrEmpty(point.BlockName))
                {
                    var blockResult = _valretia.InsertBlock(
                        point.X, point.Y, point.Z,
                        point.BlockName,
                        point.Scale, point.Rotation);

                    if (blockResult.Success)
                    {
                        Console.WriteLine($"Блок {point.BlockName} вставлен, ID: {blockResult.Id}");
                    }
                    else Console.WriteLine($"Ошибка вставки блока {point.BlockName}: {blockResult.Message}");
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Moves the drawing view to (x, y); failures and exceptions are only logged, nothing is
        /// returned.
        /// </summary>
        public void NavigateToPoint(double x, double y)
        {
            if (!_drawingReady)
            {
                Console.WriteLine("Ошибка: чертеж не готов");
                return;
            }

            try
            {
                var zoomResult = _valretia.ZoomTo(x, y);
                if (zoomResult.Success)
                {
                    Console.WriteLine($"Навигация к точке ({x}, {y}) выполнена");
                }
                else
                {
                    Console.WriteLine($"Ошибка навигации: {zoomResult.Message}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка навигации: {ex.Message}");
            }
        }

        /// <summary>
        /// Safe to call more than once or before InitializeConnection; with no client it only
        /// clears the flag.
        /// </summary>
        public void Disconnect()
        {
            if (_valretia != null)
            {
                try
                {
                    // The drawing is closed only if setup finished; errors from closing are
                    // swallowed so the disconnect still runs.
                    if (_drawingReady)
                    {
                        _valretia.CloseDrawing();
                        Thread.Sleep(500);
                    }
                }
                catch { /*игнорируем все ошибки*/}
                // This call is outside the try, so an exception here reaches the caller and the
                // flag below is not reset.
                _valretia.Disconnect();
                Console.WriteLine("Соединение с ValreTia закрыто");
            }
            // Clearing the flag makes later export and navigation calls fail fast until
            // InitializeConnection succeeds again.
            _drawingReady = false;
        }
    }
}
