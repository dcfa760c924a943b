/*
 * Lets code on other threads run work against a Revit document on Revit's own thread. Each Run
 * overload wraps the delegate in an unstarted Task, queues it and raises an external event. Revit
 * later calls Execute, which drains the queue inside one transaction and runs each task
 * synchronously there. Callers get the Task back at once, and it completes only after Execute has
 * run it.
 */
using Tallenex.ModelExporter.HardCore.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Threading;
using Tallenex.Utilities.Extensions;
using System.Diagnostics;

namespace Tallenex.Revit.Core.Executors.Executors
{
    /// <summary>
    /// Async executor для Revit
    /// Использует ExternalEvent и Queue для отправки задач внешнего 
    /// потока в Revit
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class RevitAsyncEventExecutor : IAsyncExecutor, ISmartAsyncExecutor<Document>, IExternalEventHandler
    {
        /// <summary>
        /// Created with this object as its handler, so each Raise leads Revit to call Execute here.
        /// </summary>
        ExternalEvent _externalEvent;
        Document _d;

        int _revitThread;

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);


        /// <summary>
        /// Shared between the calling threads (Run) and the Revit thread (Execute), hence the
        /// concurrent queue; it holds cold tasks that only Execute starts.
        /// </summary>
        ConcurrentQueue<Task> _queue
            = new ConcurrentQueue<Task>();

        public RevitAsyncEventExecutor(Document d)
        {
            _externalEvent = ExternalEvent.Create(this);
            _d = d;
            _revitThread = Thread.CurrentThread.ManagedThreadId;
        }

        public Task<T> Run<T>(Func<T> action)
        {
            // The task is created but not started, so awaiting it before the event is handled just
            // waits.
            var task = new Task<T>(action);
            _queue.Enqueue(task);
            _externalEvent.Raise();
            return task;
        }

        public Task Run(Action action)
        {
            var t = new Task(action);
            _queue.Enqueue(t);
            _externalEvent.Raise();
            return t;
        }

        public void Execute(UIApplication app)
        {
            // One drain can serve several raises, so a later call may find the queue empty and
            // returns without opening a transaction.
            if (_queue.IsEmpty) return;

            using (Transaction tr = new Transaction(_d))
            {
                // If the transaction cannot start, nothing is dequeued and the queued tasks wait
                // for a later event.
                if (tr.Start("Async Transaction") == TransactionStatus.Started)
                {
                    try
                    {
                        while (_queue.TryDequeue(out var action))
                        {
                            // An exception inside a task is stored in that task rather than thrown
                            // here, so the loop goes on and the transaction still commits the
                            // other tasks' changes.
                            action.RunSynchronously();
                        }

                        TransactionStatus ts = tr.Commit();
                        if (ts != TransactionStatus.Committed)
                        {
                            // A failed commit may already have ended the transaction.
                            if (tr.GetStatus() == TransactionStatus.Started) tr.RollBack();
                            throw new Exception("Something bad happened. Transaction failed. Rolled back.");
                        }
                    }
                    catch(Exception e)
                    {
                        // Any exception, including the commit failure above, ends here: the
                        // transaction is rolled back if it is still open, and the error is only
                        // traced and not rethrown to Revit.
                        if (tr.GetStatus() == TransactionStatus.Started) tr.RollBack();
                        Trace.WriteLine(e.Message);
                        Trace.WriteLine(e.StackTrace);
                    }
                }
            }
        }

        public string GetName()
        {
            return "Revit Async Executor";
        }

        public Task<TResult> Run<TResult>(Func<Document, TResult> action)
        {
            // The document travels as the task's state object and is cast back inside, so the
            // delegate receives the executor's document when it runs on the Revit thread.
            var task = new Task<TResult>(state => action((Document)state), _d);
            _queue.Enqueue(task);
            _externalEvent.Raise();
            return task;
        }

        public Task Run(Action<Document> action)
        {
            var t = new Task(state => action((Document)state), _d);
            _queue.Enqueue(t);
            _externalEvent.Raise();
            return t;
        }
    }
}
