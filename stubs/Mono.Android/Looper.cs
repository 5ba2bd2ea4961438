// Stand-in for Mono.Android's Android.OS.Looper and Handler: not the real Android. A looper runs the
// messages posted to its thread in time order until Quit; it installs a SynchronizationContext on
// that thread, so await continuations started there come back to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        [ThreadStatic]
        static Looper _threadLooper;
        static volatile Looper _mainLooper;
        static readonly Stopwatch Clock = Stopwatch.StartNew();

        readonly object _sync = new object();
        readonly List<(long Due, Action Action)> _queue = new List<(long Due, Action Action)>();
        bool _quitting;
        bool _running;

        Looper()
        {
            Thread = System.Threading.Thread.CurrentThread;
        }

        public System.Threading.Thread Thread { get; }

        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        /// <summary>
        /// The looper of the app's main (UI) thread; null until PrepareMainLooper.
        /// </summary>
        public static Looper MainLooper => _mainLooper;

        public static Looper MyLooper() => _threadLooper;

        /// <summary>
        /// Gives the calling thread a looper; a thread whose looper has quit may get a new one.
        /// </summary>
        public static void Prepare()
        {
            if (_threadLooper != null && !_threadLooper.HasQuit)
            {
                throw new InvalidOperationException("Only one Looper may be created per thread");
            }
            _threadLooper = new Looper();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(_threadLooper));
        }

        /// <summary>
        /// Makes the calling thread's looper (prepared here if needed) the main looper. A later call,
        /// for example from the next test, replaces the main looper.
        /// </summary>
        public static void PrepareMainLooper()
        {
            if (_threadLooper == null || _threadLooper.HasQuit)
            {
                Prepare();
            }
            _mainLooper = _threadLooper;
        }

        /// <summary>
        /// Runs the calling thread's messages until Quit. An exception thrown by a message ends the
        /// loop and reaches the caller, as a crash would; Loop may be called again afterwards.
        /// </summary>
        public static void Loop()
        {
            var looper = _threadLooper ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
            Action next;
            while ((next = looper.Next()) != null)
            {
                next();
            }
        }

        /// <summary>
        /// True while no message runs and none is queued, delayed ones included (Android's
        /// MessageQueue.isIdle counts only those due). Safe from any thread: a test or a run asks it
        /// to know when the app has settled.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                lock (_sync)
                {
                    return !_running && _queue.Count == 0;
                }
            }
        }

        internal bool HasQuit
        {
            get
            {
                lock (_sync)
                {
                    return _quitting;
                }
            }
        }

        /// <summary>
        /// Ends Loop and drops the messages still queued; later posts are refused.
        /// </summary>
        public void Quit()
        {
            lock (_sync)
            {
                _quitting = true;
                _queue.Clear();
                Monitor.PulseAll(_sync);
            }
        }

        internal bool Enqueue(Action action, long delayMillis)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            lock (_sync)
            {
                if (_quitting)
                {
                    return false;
                }
                long due = Clock.ElapsedMilliseconds + Math.Max(0, delayMillis);
                int index = _queue.Count;
                while (index > 0 && _queue[index - 1].Due > due)
                {
                    index--;
                }
                _queue.Insert(index, (due, action));
                Monitor.PulseAll(_sync);
                return true;
            }
        }

        Action Next()
        {
            lock (_sync)
            {
                _running = false;
                while (true)
                {
                    if (_quitting)
                    {
                        return null;
                    }
                    if (_queue.Count > 0)
                    {
                        long wait = _queue[0].Due - Clock.ElapsedMilliseconds;
                        if (wait <= 0)
                        {
                            var action = _queue[0].Action;
                            _queue.RemoveAt(0);
                            _running = true;
                            return action;
                        }
                        Monitor.Wait(_sync, (int)Math.Min(wait, int.MaxValue));
                    }
                    else
                    {
                        Monitor.Wait(_sync);
                    }
                }
            }
        }
    }

    public class Handler
    {
        /// <summary>
        /// Posts to the calling thread's looper, else to the main looper.
        /// </summary>
        public Handler()
            : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper ?? throw new InvalidOperationException("Can't create handler inside thread that has not called Looper.prepare()");
        }

        public Looper Looper { get; }

        public bool Post(Action action) => Looper.Enqueue(action, 0);

        public bool PostDelayed(Action action, long delayMillis) => Looper.Enqueue(action, delayMillis);
    }

    /// <summary>
    /// Sends await continuations and Post calls to a looper's thread.
    /// </summary>
    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _looper.Enqueue(() => d(state), 0);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                bool queued = _looper.Enqueue(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                if (!queued)
                {
                    throw new InvalidOperationException("The looper has quit");
                }
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
