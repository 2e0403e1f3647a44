/*
 * Runs commands against one shared acad instance on a single dedicated background thread.
 * EnqueueCommandAsync puts each command with a completion source into a bounded queue;
 * WorkerThreadProc takes them in order, calls Execute, reports failures through OnCommandError and
 * then completes the caller's task. Start must be called first, because commands enqueued while
 * stopped are dropped. Stop cancels the worker and closes the queue, and Dispose runs Stop before
 * releasing both.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace TelteVio.AutoCAD
{
    public class AutoCADQueue : IDisposable
    {
        /// <summary>
        /// Each entry pairs a command with the source whose task the caller awaits; the worker
        /// completes it after Execute returns or throws.
        /// </summary>
        private readonly BlockingCollection<(IAutoCADCommand command, TaskCompletionSource<bool> done)> _commandQueue;
        private Thread _workerThread;
        private CancellationTokenSource _cts;
        private readonly acad _acadInstance;

        public bool IsRunning { get; private set; }
        public int QueueCount => _commandQueue.Count;

        public event Action<string> OnLogMessage;
        public event Action<Exception> OnCommandError;
        public event Action<int> OnQueueChanged;

        public AutoCADQueue(acad acadInstance)
        {
            _acadInstance = acadInstance ?? throw new ArgumentNullException(nameof(acadInstance));
            // Capacity 100 bounds the backlog, and because EnqueueCommandAsync adds with a zero
            // timeout, a command arriving when 100 are waiting is dropped instead of blocking.
            _commandQueue = new BlockingCollection<(IAutoCADCommand, TaskCompletionSource<bool>)>(100);
            _cts = new CancellationTokenSource();
        }

        public void Start()
        {
            if (IsRunning) return;

            IsRunning = true;

            _workerThread = new Thread(WorkerThreadProc)
            {
                Name = "AutoCAD Queue Worker",
                IsBackground = true,
                Priority = ThreadPriority.Normal
            };

            _workerThread.Start();
        }

        public void Stop()
        {
            if (!IsRunning) return;

            IsRunning = false;

            // Cancelling makes GetConsumingEnumerable in the worker throw
            // OperationCanceledException even if commands are still waiting, and CompleteAdding
            // rejects any further adds.
            _cts.Cancel();
            _commandQueue.CompleteAdding();

            if (_workerThread != null && _workerThread.IsAlive)
            {
                // Waits at most two seconds, and a command still inside Execute keeps running on
                // the background thread after that.
                _workerThread.Join(2000);
            }
        }

        /// <summary>
        /// Completes when the worker has run the command (also when Execute threw; the error goes
        /// to OnCommandError). A stopped or full queue discards the command and completes at once.
        /// </summary>
        public Task EnqueueCommandAsync(IAutoCADCommand command)
        {
            if (!IsRunning)
            {
                return Task.CompletedTask;
            }

            try
            {
                // RunContinuationsAsynchronously keeps an awaiting caller's continuation from
                // running inline on the worker thread at TrySetResult, where it would delay the
                // next command.
                var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                if (_commandQueue.TryAdd((command, done), 0))
                {
                    OnQueueChanged?.Invoke(_commandQueue.Count);
                    return done.Task;
                }

                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        public void ClearQueue()
        {
            try
            {
                int clearedCount = 0;
                // Only removes commands still waiting; one already taken by the worker keeps
                // running. A removed command counts as done for whoever awaits it.
                while (_commandQueue.TryTake(out var item))
                {
                    item.done.TrySetResult(false);
                    clearedCount++;
                }

                if (clearedCount > 0)
                {
                    OnQueueChanged?.Invoke(0);
                }
            }
            catch (Exception)
            {
            }
        }

        private void WorkerThreadProc()
        {
            Log("Поток обработки AutoCAD запущен");

            try
            {
                try
                {
                    // Обрабатываем команды из очереди
                    foreach (var (command, done) in _commandQueue.GetConsumingEnumerable(_cts.Token))
                    {
                        try
                        {
                            // Выполняем команду
                            command.Execute(_acadInstance);

                             
                            Thread.Sleep(1);

                            OnQueueChanged?.Invoke(_commandQueue.Count);
                        }
                        catch (Exception ex)
                        {
                            Log($"Ошибка выполнения команды: {ex.Message}");
                            OnCommandError?.Invoke(ex);
                        }
                        // Reached after success and after a caught exception alike, so the
                        // awaiting caller is released either way and sees the error only through
                        // OnCommandError.
                        done.TrySetResult(true);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Log($"Критическая ошибка потока: {ex.Message}");
                }
            }
            finally
            {
                Log("Поток обработки AutoCAD завершен");
            }
        }

        /// <summary>
        /// Polls every 50 ms until no commands are waiting or timeoutMs has passed, and returns
        /// quietly on timeout. The count drops as soon as the worker takes a command, so this can
        /// return while the last one is still executing.
        /// </summary>
        public async Task WaitForCompletionAsync(int timeoutMs = 5000)
        {
            DateTime startTime = DateTime.Now;

            while (_commandQueue.Count > 0)
            {
                if ((DateTime.Now - startTime).TotalMilliseconds > timeoutMs)
                {
                    break;
                }

                await Task.Delay(50);
            }
        }

        private void Log(string message)
        {
            var logMessage = $"[AutoCADQueue] {DateTime.Now:HH:mm:ss.fff}: {message}";
            Console.WriteLine(logMessage);
            OnLogMessage?.Invoke(message);
        }

        public void Dispose()
        {
            // Stop runs first so the worker has been told to exit before the collection and token
            // source are disposed.
            Stop();

            _commandQueue?.Dispose();
            _cts?.Dispose();
        }
    }
}
