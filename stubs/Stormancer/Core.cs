// Stand-in for the Stormancer client SDK's core helpers: the server clock, the main-thread queue,
// the logger, and small Task helpers.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Stormancer
{
    /// <summary>The server's time, as measured at the last SyncServerTime.</summary>
    public class ServerClock
    {
        private readonly Scene scene;
        private TimeSpan offset;

        public ServerClock(Scene scene)
        {
            this.scene = scene;
        }

        public DateTime ServerTime { get { return DateTime.UtcNow + offset; } }

        public Task SyncServerTime()
        {
            return scene.Rpc<DateTime>("clock.time").ContinueWith(t => { offset = t.GetAwaiter().GetResult() - DateTime.UtcNow; },
                TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    /// <summary>Runs the action once when disposed.</summary>
    public sealed class DisposableAction : IDisposable
    {
        private Action action;

        public DisposableAction(Action action)
        {
            this.action = action;
        }

        public void Dispose()
        {
            Action run = action;
            action = null;
            if (run != null) run();
        }
    }

    public interface ILogger
    {
        void Debug(string format, params object[] args);
        void Error(string format, params object[] args);
    }

    /// <summary>An ILogger writing to the engine's console.</summary>
    public class UnityLogger : ILogger
    {
        public void Debug(string format, params object[] args)
        {
            UnityEngine.Debug.Log(args.Length == 0 ? format : string.Format(format, args));
        }

        public void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(args.Length == 0 ? format : string.Format(format, args));
        }
    }

    /// <summary>
    /// Actions posted from any thread run on the main thread, in order, once per frame
    /// (drained by UnityEngine.EngineLoop.Ticked).
    /// </summary>
    public static class MainThread
    {
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public static void Post(Action action)
        {
            queue.Enqueue(action);
            // Subscribing again each time keeps the drain hooked after an engine reset.
            UnityEngine.EngineLoop.Ticked -= Drain;
            UnityEngine.EngineLoop.Ticked += Drain;
        }

        private static void Drain()
        {
            while (queue.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }
            }
        }
    }

    public static class TaskHelper
    {
        public static Task Completed { get { return Task.CompletedTask; } }

        public static Task<T> FromResult<T>(T value)
        {
            return Task.FromResult(value);
        }
    }

    public static class TaskExtensions
    {
        /// <summary>Runs the continuation after the task succeeded; a fault or cancel passes on unchanged.</summary>
        public static Task<TResult> Then<TResult>(this Task task, Func<Task<TResult>> continuation)
        {
            return task.ContinueWith(t =>
            {
                t.GetAwaiter().GetResult();
                return continuation();
            }, TaskContinuationOptions.ExecuteSynchronously).Unwrap();
        }
    }
}
