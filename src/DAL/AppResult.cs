/*
 * Wraps a Task so that callers attach success, cancel, error and always actions as continuations,
 * each run through ExecuteAndReportErrors. Every registration returns the wrapper, so calls chain.
 * The non-generic AppResult wraps a Task<object> whose value is ignored: Result is null, and its
 * parameterless actions attach to a result-discarding view of the task that is built once. The
 * stored CancellationTokenSource is only signalled by Cancel; the wrapper does nothing else to the
 * task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SybeDex.DAL
{

    public class AppResult : AppResult<object>
    {

        Task _unwrappedBackgroundTask;

        /// <summary>
        /// Always null, even after the task succeeds, because this wrapper hides the task's value.
        /// </summary>
        public override object Result
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Built on first access and kept, so every handler registered later attaches to the same
        /// derived task.
        /// </summary>
        protected Task UnwrappedBackgroundTask
        {
            get
            {
                if (_unwrappedBackgroundTask == null)
                {
                    _unwrappedBackgroundTask = BackgroundTask.DiscardResult();
                }

                return _unwrappedBackgroundTask;
            }
        }

        public AppResult(Task<object> task) : base(task, new CancellationTokenSource() )
        {

        }

        public AppResult(Task<object> task, CancellationTokenSource token) : base(task, token)
        {

        }

        /// <summary>
        /// Specify an action to take when the task has completed
        /// successfully. You can specify an existing method, or use an
        /// inline anonymous method.
        /// </summary>
        public AppResult OnSuccess(Action action)
        {
            // Unlike the cancel and error handlers, this one is not forced to run synchronously.
            UnwrappedBackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(), TaskContinuationOptions.OnlyOnRanToCompletion);
            return this;
        }

        public AppResult OnCancelled(Action action)
        {
            UnwrappedBackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(), TaskContinuationOptions.OnlyOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public AppResult OnError(Action<AggregateException> action)
        {
            UnwrappedBackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(t.Exception), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public AppResult OnAlways(Action action)
        {
            // Attaches to BackgroundTask itself rather than the derived task, and runs whatever
            // state the task ends in.
            BackgroundTask.ContinueWith(t => action.ExecuteAndReportErrors(), TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

    }

    /// <summary>
    /// Represents a Task with common handling of exceptions. Actions registered for
    /// success, cancellation, errors or completion run as continuations of the task.
    /// </summary>
    public class AppResult<T> : IAppResult<T>
    {

        /// <summary>
        /// Kept only so that Cancel can signal it.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; set; }

        protected Task<T> BackgroundTask { get; private set; }
        
        public bool IsCompleted
        {
            get { return BackgroundTask.IsCompleted; }
        }

        public bool IsCanceled
        {
            get { return BackgroundTask.IsCanceled; }
        }

        public bool IsFaulted
        {
            get { return BackgroundTask.IsFaulted; }
        }

        public bool IsRanToCompletion
        {
            get { return BackgroundTask.Status == TaskStatus.RanToCompletion; }
        }

        public virtual T Result
        {
            get
            {
                // Reading before completion throws; after completion, BackgroundTask.Result
                // rethrows a fault or cancellation as an AggregateException.
                if (!IsCompleted)
                {
                    throw new InvalidOperationException("The task is not yet finished.");
                }

                return BackgroundTask.Result;
            }
        }

        /// <summary>
        /// Gives this wrapper a new token source of its own.
        /// </summary>
        public AppResult(Task<T> task) : this(task, new CancellationTokenSource()) { }

        public AppResult(Task<T> task, CancellationTokenSource cts)
        {
            BackgroundTask = task;
            CancellationTokenSource = cts;

        }

        /// <summary>
        /// Specify an action to take when the task has completed
        /// successfully. You can specify an existing method, or use an
        /// inline anonymous method.
        /// </summary>
        public IAppResult<T> OnSuccess(Action<T> action)
        {
            // Reading t.Result is fine here because the continuation runs only after the task ran
            // to completion.
            BackgroundTask.ContinueWith((t) => action.ExecuteAndReportErrors(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
            return this;
        }

        public IAppResult<T> OnCancelled(Action<T> action)
        {
            // A cancelled task has no value, so the action gets default(T): null for reference
            // types, 0 for int.
            BackgroundTask.ContinueWith((t) => action.ExecuteAndReportErrors(default(T)), TaskContinuationOptions.OnlyOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public IAppResult<T> OnError(Action<AggregateException> action)
        {
            // t.Exception is the task's AggregateException, which holds every inner failure.
            BackgroundTask.ContinueWith((t) => action.ExecuteAndReportErrors(t.Exception), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public IAppResult<T> OnAlways(Action action)
        {
            BackgroundTask.ContinueWith((t) => action.ExecuteAndReportErrors(), TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public void Cancel()
        {
            // The guard makes repeated calls harmless; only the first one signals the source.
            if (!CancellationTokenSource.IsCancellationRequested)
            {
                CancellationTokenSource.Cancel();
            }
        }

        public IAppResult<T> Wait()
        {
            // Blocks and rethrows a fault as an AggregateException; it returns the wrapper so
            // calls can chain.
            BackgroundTask.Wait();
            return this;
        }

        public void Wait(TimeSpan timeout)
        {
            // The bool that Task.Wait returns is dropped, so a caller has to check IsCompleted to
            // tell a timeout from completion.
            BackgroundTask.Wait(timeout);
        }

    }
}
