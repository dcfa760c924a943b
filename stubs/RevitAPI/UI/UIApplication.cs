// Stand-in for Revit's API: the host application. Its API thread (one background thread) runs
// raised external events in order and raises Idling when nothing is pending.
using System.Collections.Concurrent;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIApplication : IDisposable
    {
        [ThreadStatic]
        private static UIApplication running;
        private static volatile UIApplication latest;
        private readonly ConcurrentQueue<ExternalEvent> raised = new ConcurrentQueue<ExternalEvent>();
        private readonly AutoResetEvent signal = new AutoResetEvent(false);
        private volatile bool stopped;

        /// <summary>Opens the document and starts the API thread.</summary>
        public UIApplication(Document document)
        {
            ActiveUIDocument = new UIDocument(document);
            latest = this;
            new Thread(Run) { IsBackground = true, Name = "Revit API thread" }.Start();
        }

        public UIDocument ActiveUIDocument { get; }

        /// <summary>Raised on the API thread when no external event is pending.</summary>
        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>The application whose API thread is calling, else the most recently created one.</summary>
        internal static UIApplication Current => running ?? latest;

        internal void Enqueue(ExternalEvent externalEvent)
        {
            raised.Enqueue(externalEvent);
            signal.Set();
        }

        /// <summary>Stops the API thread.</summary>
        public void Dispose()
        {
            stopped = true;
            signal.Set();
        }

        private void Run()
        {
            running = this;
            while (!stopped)
            {
                if (raised.TryDequeue(out var externalEvent))
                    externalEvent.Execute(this);
                else if (!signal.WaitOne(20) && !stopped)
                    Guard("Idling", () => Idling?.Invoke(this, new IdlingEventArgs()));
            }
        }

        internal static void Guard(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Trace.WriteLine($"{what} threw: {e}");
            }
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Selection = new Selection.Selection();
        }

        public Document Document { get; }

        public View ActiveView
        {
            get => Document.ActiveView;
            set => Document.ActiveView = value;
        }

        public Selection.Selection Selection { get; }

        /// <summary>Nothing is drawn in the stand-in.</summary>
        public void RefreshActiveView()
        {
        }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut
    }

    public class ExternalEvent
    {
        private readonly IExternalEventHandler handler;
        private readonly UIApplication application;
        private int pending;

        private ExternalEvent(IExternalEventHandler handler, UIApplication application)
        {
            this.handler = handler;
            this.application = application;
        }

        /// <summary>Binds the handler to the running UIApplication.</summary>
        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            ArgumentNullException.ThrowIfNull(handler);
            var application = UIApplication.Current ?? throw new InvalidOperationException("No UIApplication is running.");
            return new ExternalEvent(handler, application);
        }

        /// <summary>Queues the event on the API thread; a raise while it is still pending is not queued again.</summary>
        public ExternalEventRequest Raise()
        {
            if (Interlocked.Exchange(ref pending, 1) == 1)
                return ExternalEventRequest.Pending;
            application.Enqueue(this);
            return ExternalEventRequest.Accepted;
        }

        internal void Execute(UIApplication app)
        {
            Volatile.Write(ref pending, 0);
            UIApplication.Guard(handler.GetType().Name + ".Execute", () => handler.Execute(app));
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }
}
