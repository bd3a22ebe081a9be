// Stand-in for the phone platform: the one UI loop of Silverlight for phone. Dispatcher.BeginInvoke,
// DispatcherTimer and storyboards queue work on it; a SynchronizationContext brings
// BackgroundWorker.RunWorkerCompleted back to it. The loop runs while the host pumps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class DispatcherOperation
    {
    }

    public sealed class Dispatcher
    {
        private static readonly Dispatcher current = new Dispatcher();

        private readonly object gate = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<Scheduled> timers = new List<Scheduled>();
        private readonly AutoResetEvent signal = new AutoResetEvent(false);
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private Thread uiThread;
        private long sequence;

        internal static Dispatcher Current
        {
            get { return current; }
        }

        internal bool LayoutDirty { get; set; }
        internal Controls.Control Focused { get; set; }

        /// <summary>Set by Game.Exit: the loop stops once the current handler returns.</summary>
        internal bool Stopping { get; set; }

        public bool CheckAccess()
        {
            // Until Enter has run on some thread, every thread passes this check; in Silverlight
            // only the UI thread does.
            return uiThread == null || uiThread == Thread.CurrentThread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (gate)
                queue.Enqueue(a);
            signal.Set();
            return new DispatcherOperation();
        }

        /// <summary>Runs now on the UI thread, else queues.</summary>
        internal void Invoke(Action a)
        {
            if (CheckAccess())
                a();
            else
                BeginInvoke(a);
        }

        internal Scheduled Schedule(TimeSpan delay, Action action)
        {
            Scheduled item;
            lock (gate)
            {
                item = new Scheduled(this, clock.Elapsed + delay, sequence++, action);
                timers.Add(item);
            }
            signal.Set();
            return item;
        }

        /// <summary>Makes the calling thread the UI thread, with its SynchronizationContext.</summary>
        internal void Enter()
        {
            uiThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
        }

        /// <summary>Runs the loop for <paramref name="duration"/>: queued work, due timers and layout.</summary>
        internal void Pump(TimeSpan duration)
        {
            Enter();
            TimeSpan deadline = clock.Elapsed + duration;
            while (!Stopping)
            {
                RunPending(deadline);
                if (Stopping)
                    break;
                TimeSpan now = clock.Elapsed;
                if (now >= deadline)
                    break;
                TimeSpan wait = deadline - now;
                lock (gate)
                {
                    if (queue.Count > 0)
                        continue;
                    foreach (Scheduled item in timers)
                        if (item.Due - now < wait)
                            wait = item.Due - now;
                }
                if (wait > TimeSpan.Zero)
                    signal.WaitOne(wait);
            }
        }

        /// <summary>Runs the queued work and the timers due by now, but none due after <paramref name="deadline"/>.</summary>
        private void RunPending(TimeSpan deadline)
        {
            while (!Stopping)
            {
                Action action = null;
                lock (gate)
                {
                    if (queue.Count > 0)
                        action = queue.Dequeue();
                    else
                    {
                        Scheduled next = null;
                        TimeSpan limit = clock.Elapsed < deadline ? clock.Elapsed : deadline;
                        foreach (Scheduled item in timers)
                            if (item.Due <= limit && (next == null || item.Due < next.Due || (item.Due == next.Due && item.Order < next.Order)))
                                next = item;
                        if (next != null)
                        {
                            timers.Remove(next);
                            action = next.Action;
                        }
                    }
                }
                if (action == null)
                {
                    // One layout pass per round, so a LayoutUpdated handler that changes values
                    // waits for the next round.
                    if (LayoutDirty && Application.Current != null && Application.Current.RootVisual != null)
                        Run(() => RaiseLayoutUpdated(Application.Current.RootVisual));
                    LayoutDirty = false;
                    return;
                }
                Run(action);
            }
        }

        internal void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Application.ReportUnhandled(e);
            }
        }

        internal void Cancel(Scheduled item)
        {
            lock (gate)
                timers.Remove(item);
        }

        /// <summary>Applies pending templates, then raises LayoutUpdated over the subtree.</summary>
        internal void RaiseLayoutUpdated(UIElement root)
        {
            List<FrameworkElement> elements = new List<FrameworkElement>();
            Collect(root, elements);
            foreach (FrameworkElement element in elements)
                element.RaiseLayoutUpdated();
            LayoutDirty = false;
        }

        private static void Collect(DependencyObject element, List<FrameworkElement> elements)
        {
            if (element is Controls.Control)
                ((Controls.Control)element).ApplyTemplate();
            if (element is FrameworkElement)
                elements.Add((FrameworkElement)element);
            foreach (DependencyObject child in new List<DependencyObject>(FrameworkElement.LogicalChildren(element)))
                Collect(child, elements);
        }

        internal sealed class Scheduled
        {
            private readonly Dispatcher owner;

            internal Scheduled(Dispatcher owner, TimeSpan due, long order, Action action)
            {
                this.owner = owner;
                Due = due;
                Order = order;
                Action = action;
            }

            internal TimeSpan Due { get; private set; }
            internal long Order { get; private set; }
            internal Action Action { get; private set; }

            internal void Cancel()
            {
                owner.Cancel(this);
            }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            internal UiSynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                dispatcher.BeginInvoke(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (dispatcher.CheckAccess())
                {
                    d(state);
                    return;
                }
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    dispatcher.BeginInvoke(() => { d(state); done.Set(); });
                    done.WaitOne();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    public class DispatcherTimer
    {
        private Dispatcher.Scheduled scheduled;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            IsEnabled = true;
            scheduled = Dispatcher.Current.Schedule(Interval, Fire);
        }

        public void Stop()
        {
            IsEnabled = false;
            if (scheduled != null)
                scheduled.Cancel();
            scheduled = null;
        }

        private void Fire()
        {
            scheduled = null;
            if (!IsEnabled)
                return;
            if (Tick != null)
                Tick(this, EventArgs.Empty);
            if (IsEnabled && scheduled == null)
                scheduled = Dispatcher.Current.Schedule(Interval, Fire);
        }
    }
}
