/*
 * Clears, queries and creates drawing objects for a partial Survey class, working through an
 * AutoCAD service. KillMap and CleanupBeforeExit both await ClearAllMapObjects first; KillMap then
 * resets survey state and form flags, and CleanupBeforeExit stops the service. GetAllMapObjects,
 * HasMapObjects and ClearAllObjectReferences all work over the same six reference fields. The
 * point-creation methods share _pointCounter: CreatePointAsync sends one point to the service
 * right away, and AddPointToBatch only adds it to _pendingPoints.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelteVio.AutoCAD;

namespace TelteVio
{
    public partial class Survey
    {
        /// <summary>
        /// Быстрая очистка всех объектов с карты
        /// </summary>
        public async Task KillMap()
        {
            Console.WriteLine("=== ПОЛНАЯ ОЧИСТКА КАРТЫ ===");

            // The map objects are removed before any flags or lists are reset.
            await ClearAllMapObjects();

            // Сбрасываем все флаги
            mapflag = false;
            SurvFlag = false;

            // Сбрасываем все списки
            localXValues.Clear();
            localYValues.Clear();
            localZValues.Clear();

            // line_Coordinates and Plan_Coordinates may be null, so they are checked; the three
            // local value lists are cleared without a check.
            if (line_Coordinates != null)
                line_Coordinates.Clear();

            if (Plan_Coordinates != null)
                Plan_Coordinates.Clear();

            // Сбрасываем точку выноса
            stake_coord = new double[3];
            previousX = 0;
            previousY = 0;
            angleRadians = 0;

            // Сбрасываем флаги выноса в точку
            if (mainForm != null && !mainForm.IsDisposed)
            {
                // BeginInvoke queues the flag changes on the form's UI thread and returns at once.
                // The form's flags may still be set when the final message prints. The IsDisposed
                // check keeps the call off a closed form.
                mainForm.BeginInvoke(new Action(() =>
                {
                    mainForm.stake_point_flag = false;
                    mainForm.stake_line_flag = false;
                    mainForm.TS_check.Checked = false;
                }));
            }

            Console.WriteLine("Карта полностью очищена");
        }

        /// <summary>
        /// Очистка при закрытии программы
        /// </summary>
        public async Task CleanupBeforeExit()
        {
            Console.WriteLine("Очистка перед выходом...");

            // Удаляем все объекты с карты
            await ClearAllMapObjects();

            // Останавливаем сервис
            _autocadService?.Stop();

            Console.WriteLine("Очистка завершена");
        }

        /// <summary>
        /// Null references are skipped, so the list only holds fields that are set.
        /// </summary>
        private void AddIfNotNull(List<object> list, object obj)
        {
            if (obj != null)
            {
                list.Add(obj);
            }
        }

        /// <summary>
        /// Сброс всех ссылок на объекты в AutoCAD
        /// </summary>
        private void ClearAllObjectReferences()
        {
            blockRef = null;
            textRef = null;
            lineRef = null;
            blockStakeRef = null;
            lineStake = null;
            lineView = null;
        }

        /// <summary>
        /// Получение всех объектов на карте для очистки
        /// </summary>
        public List<object> GetAllMapObjects()
        {
            // Objects are added in a fixed field order. The list is empty when none of the six
            // fields is set.
            List<object> objects = new List<object>();

            // Собираем все объекты
            AddIfNotNull(objects, blockRef);
            AddIfNotNull(objects, textRef);
            AddIfNotNull(objects, lineRef);
            AddIfNotNull(objects, blockStakeRef);
            AddIfNotNull(objects, lineStake);
            AddIfNotNull(objects, lineView);

            return objects;
        }

        /// <summary>
        /// Проверка наличия объектов на карте
        /// </summary>
        public bool HasMapObjects()
        {
            // Returns true exactly when GetAllMapObjects would return a non-empty list, so both
            // must name the same fields.
            return blockRef != null || textRef != null || lineRef != null ||
                   blockStakeRef != null || lineStake != null || lineView != null;
        }

        public async Task<List<double[]>> GetPointsInRadiusAsync()
        {
            try
            {
                // A missing service or a thrown exception gives an empty list, not null, so
                // callers can loop over the result without a null check.
                if (_autocadService == null)
                {
                    Console.WriteLine("AutoCADService не инициализирован");
                    return new List<double[]>();
                }
                return await _autocadService.GetPointsInRadiusAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка GetPointsInRadiusAsync: {ex.Message}");
                return new List<double[]>();
            }
        }

        public async Task<List<List<double[]>>> GetLinearObjectsInRadiusAsync()
        {
            try
            {
                // Uses the same empty-list fallback as GetPointsInRadiusAsync.
                if (_autocadService == null)
                {
                    Console.WriteLine("AutoCADService не инициализирован");
                    return new List<List<double[]>>();
                }
                return await _autocadService.GetLinearObjectsInRadiusAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка GetLinearObjectsInRadiusAsync: {ex.Message}");
                return new List<List<double[]>>();
            }
        }

        /// <summary>
        /// Создание COGO точки
        /// </summary>
        public async Task<bool> CreatePointAsync(double x, double y, double z, string description = null)
        {
            // The counter only advances when no description is given. With a counter of 3, the
            // label is "Точка_3" and the counter becomes 4.
            if (string.IsNullOrEmpty(description))
            {
                description = $"Точка_{_pointCounter++}";
            }

            try
            {
                Console.WriteLine($"Создаю точку COGO: {description} [{x:F3}, {y:F3}, {z:F3}]");

                // If _autocadService is null, this throws a NullReferenceException, and the catch
                // below turns it into false.
                bool success = await _autocadService.CreateCogoPointAsync(x, y, z, description, _defaultPointGroup);

                if (success)
                {
                    Console.WriteLine($"Точка COGO '{description}' успешно создана");
                }
                else
                {
                    Console.WriteLine($"Ошибка создания точки COGO '{description}'");
                }

                // A false result from the service and an exception both return false; only the
                // console message differs.
                return success;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Исключение при создании точки COGO: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Создание точки с автоматическим номером
        /// </summary>
        public async Task<bool> CreateAutoPointAsync(double x, double y, double z)
        {
            // The label looks like "P7_14:05:09". Because a description is passed on,
            // CreatePointAsync does not advance the counter again, so each call advances it once.
            string timestamp = DateTime.Now.ToString("HH:mm:ss");
            string description = $"P{_pointCounter++}_{timestamp}";
            return await CreatePointAsync(x, y, z, description);
        }

        /// <summary>
        /// Массовое создание точек (батчем)
        /// </summary>
        public void AddPointToBatch(double x, double y, double z, string description = null)
        {
            // Unlike CreatePointAsync, the counter advances on every call, even when a description
            // is given.
            var pointNumber = _pointCounter++;
            if (string.IsNullOrEmpty(description))
            {
                description = $"Точка_{pointNumber}";
            }

            // PointNumber takes the number reserved above, so with a counter of 5 and no
            // description the label is "Точка_5" and PointNumber is 5. Each queued point gets
            // its own PointNumber, whether or not a description is given.
            _pendingPoints.Add(new CogoPointData
            {
                X = x,
                Y = y,
                Z = z,
                Description = description,
                PointGroupName = _defaultPointGroup,
                RawDescription = description,
                PointNumber = pointNumber
            });

            // The point is only queued; nothing in this method sends _pendingPoints to the
            // service.
            Console.WriteLine($"Точка добавлена в очередь: {description} (всего: {_pendingPoints.Count})");
        }
    }
}
