using Tallenex.ModelExporter.HardCore.Interfaces;
using System.Collections.Concurrent;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Tallenex.Revit.Core.Executors.Executors
{
    /// <summary>
    /// Async executor for Revit like RevitAsyncEventExecutor, but the queue is drained when the
    /// host raises Idling. Dispose unsubscribes, so work queued after it never runs.
    /// </summary>
    public class RevitIdlingAsyncEventExecutor : IAsyncExecutor, IDisposable
    {
        UIApplication _app;

        ConcurrentQueue<Task> _queue
            = new ConcurrentQueue<Task>();

        public RevitIdlingAsyncEventExecutor(UIApplication app)
        {
            _app = app;
            _app.Idling += OnIdling;
        }

        public Task<T> Run<T>(Func<T> action)
        {
            var task = new Task<T>(action);
            _queue.Enqueue(task);
            return task;
        }

        public Task Run(Action action)
        {
            var t = new Task(action);
            _queue.Enqueue(t);
            return t;
        }

        /// <summary>
        /// Runs everything queued in one transaction of the active document, as the event executor
        /// does.
        /// </summary>
        private void OnIdling(object sender, IdlingEventArgs e)
        {
            if (_queue.IsEmpty) return;

            using (Transaction tr = new Transaction(_app.ActiveUIDocument.Document))
            {
                if (tr.Start("Async Idling Transaction") != TransactionStatus.Started) return;
                while (_queue.TryDequeue(out var action))
                {
                    action.RunSynchronously();
                }
                if (tr.Commit() != TransactionStatus.Committed)
                {
                    // A failed commit may already have ended the transaction.
                    if (tr.GetStatus() == TransactionStatus.Started) tr.RollBack();
                    Trace.WriteLine("Transaction failed. Rolled back.");
                }
            }
        }

        public void Dispose()
        {
            _app.Idling -= OnIdling;
        }
    }
}
