/*
 * Wraps one AutoCAD COM instance behind a shared command queue so that callers never touch AutoCAD
 * directly. Each wrapper builds a command object, fills its properties and hands it to that queue.
 * Results come back in one of three ways: read from the command's own fields once the enqueue task
 * finishes, read after an extra fixed pause of 10 or 50 ms, or delivered through a
 * TaskCompletionSource that the command completes. The lifecycle methods and the three events pass
 * straight through to the queue.
 */
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelteVio.AutoCAD
{
    /// <summary>
    /// Сервис для работы с AutoCAD с использованием очереди команд
    /// Все взаимодействия с AutoCAD должны проходить через этот сервис
    /// </summary>
    public class AutoCADService
    {
        /// <summary>
        /// The one queue every wrapper feeds. It is built in the constructor from the same AutoCAD
        /// instance and is public, so callers can also enqueue on it directly.
        /// </summary>
        public readonly AutoCADQueue _queue;
        /// <summary>
        /// Read only by ActivateAutoCADWindowAsync, which hands the instance to its command; every
        /// other operation reaches AutoCAD through the queue.
        /// </summary>
        private readonly acad _acadInstance;

        /// <summary>
        /// The null-conditional fallbacks would give false and 0 without a queue, but the
        /// constructor always assigns one, so in practice these report the queue's own state.
        /// </summary>
        public bool IsRunning => _queue?.IsRunning ?? false;
        public int PendingCommands => _queue?.QueueCount ?? 0;

        // События для логирования
        public event Action<string> OnLogMessage
        {
            // Handlers are attached to the queue's event itself rather than stored here. Removing
            // through this property therefore removes from the queue, and a handler also fires for
            // work enqueued on _queue directly.
            add { _queue.OnLogMessage += value; }
            remove { _queue.OnLogMessage -= value; }
        }

        /// <summary>
        /// Forwarded to the queue's event in the same way as OnLogMessage.
        /// </summary>
        public event Action<Exception> OnCommandError
        {
            add { _queue.OnCommandError += value; }
            remove { _queue.OnCommandError -= value; }
        }

        /// <summary>
        /// The int handed to handlers comes from the queue; this class neither computes nor checks
        /// it.
        /// </summary>
        public event Action<int> OnQueueChanged
        {
            add { _queue.OnQueueChanged += value; }
            remove { _queue.OnQueueChanged -= value; }
        }

        public AutoCADService(acad acadInstance)
        {
            // A null instance throws ArgumentNullException before any queue is created, so a
            // constructed service always has both fields set.
            _acadInstance = acadInstance ?? throw new ArgumentNullException(nameof(acadInstance));
            _queue = new AutoCADQueue(acadInstance);
        }

        public void Start()
        {
            _queue.Start();
        }

        public void Stop()
        {
            _queue.Stop();
        }

        public void ClearQueue()
        {
            _queue.ClearQueue();
        }

        public Task WaitForCompletionAsync(int timeoutMs = 5000)
        {
            // The default of 5000 ms is passed through unchanged; what happens when it runs out is
            // decided by the queue.
            return _queue.WaitForCompletionAsync(timeoutMs);
        }

        public void Dispose()
        {
            // Only the queue is disposed; the AutoCAD instance passed to the constructor is left
            // to its owner.
            _queue?.Dispose();
        }

        // ====== ОБЁРТКИ ДЛЯ КОМАНД ======

        public Task CreateTextAsync(double x, double y, double z, string text, double height, string layer = "0")
        {
            // Values are copied into the command without validation; the layer defaults to "0"
            // when the caller gives none.
            var command = new CreateTextCommand
            {
                X = x,
                Y = y,
                Z = z,
                Text = text,
                Height = height,
                Layer = layer
            };
            return _queue.EnqueueCommandAsync(command);
        }

        public Task CenterViewAsync(double x, double y, double scale)
        {
            var command = new CenterViewCommand { X = x, Y = y, Scale = scale };
            return _queue.EnqueueCommandAsync(command);
        }

        public async Task CenterViewAutoAsync(double x, double y, bool skipZeroCheck = false)
        {
            var command = new CenterViewAutoCommand
            {
                X = x,
                Y = y,
                SkipZeroCheck = skipZeroCheck
            };
            // Unlike most wrappers this one awaits the enqueue task rather than returning it.
            // Either way the caller's task ends when the queue's task ends.
            await _queue.EnqueueCommandAsync(command);
        }

        public Task CreateLineAsync(double[] startPoint, double[] endPoint, int color = 1)
        {
            // The command keeps the caller's array instances, not copies of them. Color defaults
            // to 1.
            var command = new CreateLineCommand
            {
                StartPoint = startPoint,
                EndPoint = endPoint,
                Color = color
            };
            return _queue.EnqueueCommandAsync(command);
        }

        public Task ZoomScaledAsync(double scaleFactor)
        {
            var command = new ZoomScaledCommand { ScaleFactor = scaleFactor };
            return _queue.EnqueueCommandAsync(command);
        }

        public Task ZoomExtentsAsync()
        {
            var command = new ZoomExtentsCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task InteractivePanAsync()
        {
            var command = new InteractivePanCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task InteractiveZoomPointAsync()
        {
            var command = new InteractiveZoomPointCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task MoveViewAsync(string direction)
        {
            MoveViewCommand.Direction dir;
            // A null direction throws NullReferenceException from ToLower before anything is
            // queued. Any string other than up, down, left or right in any letter case, for
            // example "north", silently becomes Up.
            switch (direction.ToLower())
            {
                case "up": dir = MoveViewCommand.Direction.Up; break;
                case "down": dir = MoveViewCommand.Direction.Down; break;
                case "left": dir = MoveViewCommand.Direction.Left; break;
                case "right": dir = MoveViewCommand.Direction.Right; break;
                default: dir = MoveViewCommand.Direction.Up; break;
            }
            var command = new MoveViewCommand { MoveDirection = dir };
            return _queue.EnqueueCommandAsync(command);
        }

        public Task CreateNewDrawingAsync()
        {
            var command = new CreateNewDrawingCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task OpenDrawingDialogAsync()
        {
            var command = new OpenDrawingDialogCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task CloseDrawingAsync()
        {
            var command = new CloseDrawingCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task QuickSaveAsync()
        {
            var command = new QuickSaveCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task SaveDrawingDialogAsync()
        {
            var command = new SaveDrawingDialogCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task DeactivateAsync()
        {
            var command = new DeactivateCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task EnterAsync()
        {
            var command = new EnterCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task ShowSnapDialogAsync()
        {
            var command = new ShowSnapDialogCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task DeleteSelectedObjectsAsync()
        {
            var command = new DeleteSelectedObjectsCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task UndoAsync()
        {
            var command = new UndoCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task RedoAsync()
        {
            var command = new RedoCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task ConnectAutoCADAsync()
        {
            var command = new ConnectAutoCADCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task StartUndoAsync()
        {
            var command = new StartUndoCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task EndUndoAsync()
        {
            var command = new EndUndoCommand();
            return _queue.EnqueueCommandAsync(command);
        }

        public Task SaveDrawingWithNameAsync(string fullFileName)
        {
            var command = new SaveDrawingWithNameCommand { FullFileName = fullFileName };
            return _queue.EnqueueCommandAsync(command);
        }

        public Task OpenDrawingWithFilenameAsync(string fullFilename)
        {
            var command = new OpenDrawingWithFilenameCommand { FullFilename = fullFilename };
            return _queue.EnqueueCommandAsync(command);
        }

        public Task AddLayerAsync(string name, int color)
        {
            var command = new AddLayerCommand { Name = name, Color = color };
            return _queue.EnqueueCommandAsync(command);
        }

        public async Task<AcadLine> GetSelectedLineAsync()
        {
            var command = new GetSelectedLineCommand();
            // The line is read only after the enqueue task finishes and a further 10 ms pause. The
            // method returns whatever SelectedLine holds at that moment.
            await _queue.EnqueueCommandAsync(command);
            await Task.Delay(10);
            return command.SelectedLine;
        }

        public async Task<bool> AlignViewToLineAsync(AcadLine line)
        {
            // A null line is reported on the console and gives false without queuing anything.
            if (line == null)
            {
                Console.WriteLine("AlignViewToLineAsync: передан null вместо линии");
                return false;
            }
            var command = new AlignViewToLineCommand { Line = line };
            await _queue.EnqueueCommandAsync(command);
            // Success is read as soon as the enqueue task finishes, with no extra pause, unlike
            // ViewLineAsync.
            return command.Success;
        }

        public async Task<ViewLineResult> ViewLineAsync()
        {
            var command = new ViewLineCommand();
            await _queue.EnqueueCommandAsync(command);

            // Ждем немного для обработки результата
            await Task.Delay(50);

            // Copies the command's three result fields into a separate object once the 50 ms pause
            // has passed.
            return new ViewLineResult
            {
                Success = command.Success,
                ErrorMessage = command.ErrorMessage,
                SelectedLine = command.SelectedLine
            };
        }

        public async Task ViewLineSimpleAsync()
        {
            // Queues the same command as ViewLineAsync but reads none of its results.
            var command = new ViewLineCommand();
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task<bool> SetTopViewAsync()
        {
            var command = new SetTopViewCommand();
            await _queue.EnqueueCommandAsync(command);
            // The 50 ms pause comes before Success is read, in the same way as ViewLineAsync.
            await Task.Delay(50);
            return command.Success;
        }

        public async Task<bool> SetIsometricViewAsync()
        {
            var command = new SetIsometricViewCommand();
            await _queue.EnqueueCommandAsync(command);
            // Same enqueue, pause and read sequence as SetTopViewAsync.
            await Task.Delay(50);
            return command.Success;
        }

        public async Task Toggle2D3DViewAsync(bool to2D)
        {
            var command = new Toggle2D3DViewCommand { To2D = to2D };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task SetViewDirectionAsync(double dirX, double dirY, double dirZ)
        {
            // Components are passed as given and nothing here normalises them, so (0, -2, 0)
            // reaches the command unchanged.
            var command = new SetViewCommand
            {
                DirectionX = dirX,
                DirectionY = dirY,
                DirectionZ = dirZ
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task SetFrontViewAsync()
        {
            // The view direction points from the target towards the viewer, so the front view
            // looks from the south: (0, -1, 0). SetRightViewAsync looks from the east, (1, 0, 0).
            await SetViewDirectionAsync(0, -1, 0);
        }

        public async Task SetRightViewAsync()
        {
            await SetViewDirectionAsync(1, 0, 0);
        }

        private string GetBlockFilePath()
        {
            return @"C:\Temp\rc_target.dwg";
        }

        private string GetStakeBlockFilePath()
        {
            return @"C:\Temp\rc_stake.dwg";
        }

        public class ViewLineResult
        {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
            public AcadLine SelectedLine { get; set; }
        }

        public class UpdateMapResult
        {
            public double CalculatedAngle { get; set; }
        }

        public async Task DeleteObjectAsync(object obj)
        {
            // A null object returns at once and nothing is queued.
            if (obj == null) return;

            var command = new DeleteObjectCommand
            {
                ObjectToDelete = obj
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task DeleteObjectsAsync(List<object> objects)
        {
            // A null or empty list, or a list holding only nulls, queues nothing. Otherwise a new
            // filtered list is built, so [a, null, b] becomes [a, b] and the caller's list is not
            // the one handed on.
            if (objects == null || objects.Count == 0) return;

            // Фильтруем null объекты
            var validObjects = objects.Where(o => o != null).ToList();
            if (validObjects.Count == 0) return;

            var command = new DeleteMultipleObjectsCommand
            {
                ObjectsToDelete = validObjects
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task ClearAllMapObjectsAsync(List<object> mapObjects)
        {
            // Only a null or empty list is skipped. The caller's list instance is passed on as it
            // is, with no filtering of null entries.
            if (mapObjects == null || mapObjects.Count == 0) return;

            var command = new ClearAllMapObjectsCommand
            {
                MapObjects = mapObjects
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task UpdateAsync()
        {
            var command = new UpdateCommand();
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task SavePointWithCallbackAsync(
            double x, double y, double z,
            string pointNumber, string code,
            string attribute, bool is3DView, bool is3DLine,
            object polylineRef, object polyline3DRef, object mlineRef,
            Action<object, object, object> onComplete)
        {
            // onComplete goes to the command's constructor. The task returned here is the enqueue
            // task, so awaiting it does not wait for onComplete to run.
            var command = new SavePointCommand(onComplete)
            {
                X = x,
                Y = y,
                Z = z,
                PointNumber = pointNumber,
                Code = code,
                Attribute = attribute,
                Is3DView = is3DView,
                Is3DLine = is3DLine,
                TopoPolylineRef = polylineRef,
                TopoPolyline3DRef = polyline3DRef,
                TopoMlineRef = mlineRef
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public class SavePointResult
        {
            public string UpdatedCode { get; set; }
            public object CreatedPolylineRef { get; set; }
            public object CreatedPolyline3DRef { get; set; }
            public object CreatedMlineRef { get; set; }
        }

        public async Task<SavePointResult> SavePointAsync(
     double x, double y, double z,
     string pointNumber, string code,
     string attribute, bool is3DView, bool is3DLine,
     object polylineRef = null, object polyline3DRef = null, object mlineRef = null)
        {
            // The callback fills this source. If the command never calls it, the final await waits
            // forever, because no timeout is applied here. UpdatedCode is the code the command got,
            // so a closing code (LC) tells the caller that the line has ended.
            var tcs = new TaskCompletionSource<SavePointResult>();

            // The command calls back with three objects in the order polyline, 3D polyline, mline.
            // TrySetResult makes any call after the first a no-op instead of an exception.
            Action<object, object, object> callback = (polyline, polyline3d, mline) =>
            {
                tcs.TrySetResult(new SavePointResult
                {
                    UpdatedCode = code,
                    CreatedPolylineRef = polyline,
                    CreatedPolyline3DRef = polyline3d,
                    CreatedMlineRef = mline
                });
            };

            // The enqueue is awaited first and the result second. An exception from enqueuing
            // therefore surfaces here, and tcs is then left incomplete.
            await SavePointWithCallbackAsync(
                x, y, z, pointNumber, code, attribute,
                is3DView, is3DLine, polylineRef, polyline3DRef, mlineRef,
                callback);

            return await tcs.Task;
        }

        public async Task SetThemeAsync(bool isWhiteTheme)
        {
            var command = new ChangeThemeCommand { IsWhiteTheme = isWhiteTheme };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task SetPickAutoAsync(int value)
        {
            var command = new SetPickAutoCommand { Value = value };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task<AcadBlockReference> InsertBlockAsync(string filePath, double x, double y, double z, double scale)
        {
            var command = new InsertBlockCommand
            {
                FilePath = filePath,
                X = x,
                Y = y,
                Z = z,
                Scale = scale
            };
            await _queue.EnqueueCommandAsync(command);
            await Task.Delay(10);
            return command.InsertedBlock;
        }

        public async Task InsertBlockSimpleAsync(string filePath, double x, double y, double z, double scale)
        {
            // Queues the same command as InsertBlockAsync but never reads InsertedBlock.
            var command = new InsertBlockCommand
            {
                FilePath = filePath,
                X = x,
                Y = y,
                Z = z,
                Scale = scale
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task<double[]> GetPointAsync(string promptMessage = "Укажите точку:", int timeoutMs = 30000)
        {
            var tcs = new TaskCompletionSource<double[]>();

            // Создаем callback команду
            var command = new GetPointCallbackCommand(tcs, promptMessage);
            // The timeout below starts only after this enqueue task has finished, so the total
            // wait can exceed timeoutMs.
            await _queue.EnqueueCommandAsync(command);

            // Ждем завершения с таймаутом
            var timeoutTask = Task.Delay(timeoutMs);
            // WhenAny races the callback against the timer. With the default 30000 ms, a point
            // given after 31 s is ignored because the timer wins and null is returned.
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == tcs.Task)
            {
                try
                {
                    // If the command faults or cancels tcs, the exception is rethrown here and
                    // swallowed, so the caller gets null just as for a timeout.
                    return await tcs.Task;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                // After a timeout tcs stays live, and a later completion by the command has no
                // effect on this call.
                Console.WriteLine($"Таймаут получения точки ({timeoutMs} мс)");
                return null;
            }
        }

        public async Task<double[]> QuickGetPointAsync(string prompt = "Укажите точку:")
        {
            var tcs = new TaskCompletionSource<double[]>();
            await _queue.EnqueueCommandAsync(new GetPointCallbackCommand(tcs, prompt));

            // The fixed limit is 15000 ms, and no prompt-free or custom-timeout variant exists
            // here.
            var completedTask = await Task.WhenAny(tcs.Task, Task.Delay(15000));
            // Unlike GetPointAsync there is no try/catch, so a faulted tcs throws to the caller
            // instead of giving null.
            return completedTask == tcs.Task ? await tcs.Task : null;
        }

        public async Task<double[]> GetPoint3DAsync(string prompt = "Укажите точку:")
        {
            // A 20000 ms timeout is used. A 2-element point gets Z = 0, for example {5, 7} becomes
            // {5, 7, 0}. Any other length, 3 included, is returned unchanged.
            var point = await GetPointAsync(prompt, 20000);
            if (point == null) return null;

            // Если точка 2D, добавляем Z=0
            if (point.Length == 2)
            {
                return new double[] { point[0], point[1], 0 };
            }

            return point;
        }

        public async Task<double[]> GetPoint2DAsync(string prompt = "Укажите точку:")
        {
            // The first two elements are copied, so {5, 7, 2} becomes {5, 7}. A point with fewer
            // than two elements throws IndexOutOfRangeException.
            var point = await GetPointAsync(prompt, 20000);
            if (point == null) return null;

            return new double[] { point[0], point[1] };
        }

        public async Task ActivateAutoCADWindowAsync()
        {
            // This path hands the command the stored AutoCAD instance, whereas
            // ActivateWindowByHandleAsync gives it only a raw handle.
            var command = new ActivateAutoCADWindowCommand(_acadInstance);
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task ActivateWindowByHandleAsync(IntPtr windowHandle)
        {
            var command = new ActivateAutoCADWindowCommand
            {
                WindowHandle = windowHandle
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task<SelectObjectResult> SelectAndGetCoordinatesAsync()
        {
            var tcs = new TaskCompletionSource<SelectObjectResult>();
            // The command completes tcs, and the race below bounds the wait at 10000 ms after the
            // enqueue task finishes.
            var command = new SelectObjectCallbackCommand(tcs);

            await _queue.EnqueueCommandAsync(command);

            // Таймаут 10 секунд — вместо бесконечного ожидания
            var timeoutTask = Task.Delay(10000);
            var completedTask = await Task.WhenAny(tcs.Task, timeoutTask);

            if (completedTask == tcs.Task)
            {
                try
                {
                    // Both exits below return a result object rather than null, with Success false
                    // and a message, so callers can test Success alone.
                    return await tcs.Task;
                }
                catch
                {
                    // Any fault or cancellation of tcs ends up here, and its details are replaced
                    // by a fixed message.
                    return new SelectObjectResult
                    {
                        Success = false,
                        ErrorMessage = "Ошибка при выборе объекта"
                    };
                }
            }
            else
            {
                Console.WriteLine("Таймаут выбора объекта (10 секунд)");
                return new SelectObjectResult
                {
                    Success = false,
                    ErrorMessage = "Таймаут выбора объекта"
                };
            }
        }

        public async Task<SelectObjectResult> QuickSelectObjectAsync()
        {
            // Uses a different command from SelectAndGetCoordinatesAsync. There is no timeout or
            // TaskCompletionSource; Result is read after a 50 ms pause.
            var command = new SelectAndGetCoordinatesCommand();
            await _queue.EnqueueCommandAsync(command);
            await Task.Delay(50);
            return command.Result;
        }

        public async Task<List<double[]>> GetLineCoordinatesAsync()
        {
            var result = await SelectAndGetCoordinatesAsync();
            // The type match is exact and case-sensitive; a successful selection of any other
            // type, for example a circle, gives null just as a failure does.
            if (result.Success && result.ObjectType == "Line")
            {
                return result.Coordinates;
            }
            return null;
        }

        public async Task<List<double[]>> GetPolylineCoordinatesAsync()
        {
            var result = await SelectAndGetCoordinatesAsync();
            // Accepts either of the two polyline type strings; everything else, a plain line
            // included, gives null.
            if (result.Success && (result.ObjectType == "LWPolyline" || result.ObjectType == "Polyline"))
            {
                return result.Coordinates;
            }
            return null;
        }

        // Получение точек в заданном радиусе
        public async Task<List<double[]>> GetPointsInRadiusAsync()
        {
            // No radius or centre is passed from here, so the command works only with its own
            // defaults. Points is read after a 50 ms pause.
            var command = new GetPointsInRadiusCommand();
            await _queue.EnqueueCommandAsync(command);

            // Ждем выполнения команды
            await Task.Delay(50);

            return command.Points;
        }

        // Получение линейных объектов в заданном радиусе
        public async Task<List<List<double[]>>> GetLinearObjectsInRadiusAsync()
        {
            // Same pattern as GetPointsInRadiusAsync: a command with no settings, a 50 ms pause,
            // then LinearObjects is read.
            var command = new GetLinearObjectsInRadiusCommand();
            await _queue.EnqueueCommandAsync(command);

            // Ждем выполнения команды
            await Task.Delay(50);

            return command.LinearObjects;
        }

        public async Task RotateBlockAsync(AcadBlockReference blockRef, double angleRadians, bool updateView = true)
        {
            // A null block is reported on the console and nothing is queued; SetBlockRotationAsync
            // returns silently in the same case.
            if (blockRef == null)
            {
                Console.WriteLine("RotateBlockAsync: передан null blockRef");
                return;
            }

            // The angle is in radians, so a quarter turn is Math.PI / 2. UpdateView defaults to
            // true.
            var command = new RotateBlockCommand
            {
                BlockRef = blockRef,
                AngleRadians = angleRadians,
                UpdateView = updateView
            };
            await _queue.EnqueueCommandAsync(command);
        }

        public async Task SetBlockRotationAsync(AcadBlockReference blockRef, double angleRadians)
        {
            // Null is skipped without any console message.
            if (blockRef == null) return;

            var command = new SetBlockRotationCommand
            {
                BlockRef = blockRef,
                AngleRadians = angleRadians
            };
            await _queue.EnqueueCommandAsync(command);
        }

        // ====== МЕТОДЫ ДЛЯ РАБОТЫ С ТОЧКАМИ КООРДИНАТ (COGO) ======

        public async Task<bool> CreateCogoPointAsync(
            double x, double y, double z,
            string description,
            string pointGroupName = null)
        {
            // A null PointGroupName is passed to the command as it is.
            var command = new CreateCogoPointCommand
            {
                X = x,
                Y = y,
                Z = z,
                Description = description,
                PointGroupName = pointGroupName
            };

            await _queue.EnqueueCommandAsync(command);
            // Success is read right after the enqueue task, with no extra pause.
            return command.Success;
        }

        public async Task<BatchPointResult> CreateCogoPointsAsync(List<CogoPointData> points)
        {
            // Null or empty input returns a failure at once, with zero counts and the empty lists
            // from the result's initialisers.
            if (points == null || points.Count == 0)
            {
                return new BatchPointResult
                {
                    Success = false,
                    ErrorMessage = "Нет точек для создания"
                };
            }

            var command = new CreateMultipleCogoPointsCommand
            {
                Points = points
            };

            await _queue.EnqueueCommandAsync(command);

            // Success means at least one point was created, so 3 created and 2 failed gives
            // Success true with FailedCount 2. Errors and CreatedPoints are the command's own
            // lists, not copies of them.
            return new BatchPointResult
            {
                Success = command.CreatedCount > 0,
                CreatedCount = command.CreatedCount,
                FailedCount = command.FailedCount,
                Errors = command.Errors,
                CreatedPoints = command.CreatedPoints
            };
        }

        public async Task<ExportPointsResult> ExportCogoPointsAsync(string filePath, string pointGroupName = null)
        {
            var command = new ExportCogoPointsCommand
            {
                FilePath = filePath,
                PointGroupName = pointGroupName
            };

            await _queue.EnqueueCommandAsync(command);

            // Copies three result fields from the command once the enqueue task finishes.
            return new ExportPointsResult
            {
                Success = command.Success,
                ErrorMessage = command.ErrorMessage,
                ExportedCount = command.ExportedCount
            };
        }
        // ====== РЕЗУЛЬТАТЫ ======
        public class BatchPointResult
        {
            public bool Success { get; set; }
            public int CreatedCount { get; set; }
            public int FailedCount { get; set; }
            public string ErrorMessage { get; set; }
            /// <summary>
            /// Both lists start empty, so results built without a command, such as the empty-input
            /// case, still carry non-null lists.
            /// </summary>
            public List<string> Errors { get; set; } = new List<string>();
            public List<CogoPointData> CreatedPoints { get; set; } = new List<CogoPointData>();
        }

        public class ExportPointsResult
        {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
            /// <summary>
            /// ExportedCount is whatever the command stored, including when Success is false.
            /// </summary>
            public int ExportedCount { get; set; }
        }
    }
}
