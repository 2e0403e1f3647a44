/*
 * Drives AutoCADQueue with stub commands whose Execute can be held on a gate, so a test can see a
 * command's task still pending while it runs. The first test checks the order of execution, and
 * that a throwing command neither runs out of turn nor faults its task. The second fills the queue
 * while one command is held, then disposes it. It checks that refused commands complete at once
 * without running.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using TelteVio.AutoCAD;
using Xunit;

namespace TelteVio.Tests
{
    /// <summary>The command queue's rules: order, completion after Execute, a full or stopped queue.</summary>
    public class CadQueueTests
    {
        /// <summary>
        /// Logs its number when run. A negative number throws instead, and a set Gate holds Execute
        /// for up to five seconds.
        /// </summary>
        class Cmd : IAutoCADCommand
        {
            public readonly ConcurrentQueue<int> Log; public readonly int N; public ManualResetEventSlim Gate;
            public Cmd(ConcurrentQueue<int> log, int n) { Log = log; N = n; }
            public void Execute(acad a) { Gate?.Wait(5000); if (N < 0) throw new System.InvalidOperationException(); Log.Enqueue(N); }
        }

        // WinForms is started on the test thread first, as MainForm does, before acad is built.
        public CadQueueTests() => TestEnv.Pump(0);

        [Fact]
        public void CommandsRunInOrderAndTheirTasksCompleteAfterExecute()
        {
            var log = new ConcurrentQueue<int>();
            using (var q = new AutoCADQueue(new acad()))
            {
                q.Start();
                var gate = new ManualResetEventSlim();
                var first = q.EnqueueCommandAsync(new Cmd(log, 1) { Gate = gate });
                var failing = q.EnqueueCommandAsync(new Cmd(log, -1));
                var last = q.EnqueueCommandAsync(new Cmd(log, 2));
                // Gives the consumer time to take the first command and block on its gate.
                Thread.Sleep(100);
                Assert.False(first.IsCompleted);        // not before the command has run
                gate.Set();
                Assert.True(Task.WaitAll(new[] { first, failing, last }, 5000));
                Assert.Equal(new[] { 1, 2 }, log);
                Assert.Equal(TaskStatus.RanToCompletion, failing.Status);   // the error goes to OnCommandError
            }
        }

        [Fact]
        public void AFullOrStoppedQueueDropsTheCommandAndCompletesAtOnce()
        {
            var log = new ConcurrentQueue<int>();
            var q = new AutoCADQueue(new acad());
            Assert.True(q.EnqueueCommandAsync(new Cmd(log, 0)).IsCompleted);   // not started
            q.Start();
            var gate = new ManualResetEventSlim();
            q.EnqueueCommandAsync(new Cmd(log, 1) { Gate = gate });
            Thread.Sleep(100);
            // With the first command held, these hundred are accepted and the next one is refused.
            for (int i = 0; i < 100; i++) q.EnqueueCommandAsync(new Cmd(log, 2));
            var dropped = q.EnqueueCommandAsync(new Cmd(log, 3));
            Assert.True(dropped.IsCompleted);
            gate.Set();
            // 101 entries: the held command plus the hundred queued ones.
            Assert.True(SpinWait.SpinUntil(() => log.Count == 101, 5000));
            Assert.DoesNotContain(3, log);
            q.Dispose();
            Assert.True(q.EnqueueCommandAsync(new Cmd(log, 4)).IsCompleted);
            // Leaves time for the command to run if it had been accepted.
            Thread.Sleep(50);
            Assert.DoesNotContain(4, log);
        }
    }
}
