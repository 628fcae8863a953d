/*
 * An IAppResult around a value that is already there. Success and always actions run at once on
 * the calling thread, before the method returns. Cancel and error actions are never called. Wait
 * and Cancel do nothing, and because the actions are called directly, an exception they throw
 * reaches the caller.
 */
using System;

namespace SybeDex.DAL {
    sealed class AlreadyCompletedAppResult<T> : IAppResult<T>
    {
        public bool IsCompleted
        {
            get { return true; }
        }

        public bool IsCanceled
        {
            get { return false; }
        }

        public bool IsRanToCompletion
        {
            get { return true; }
        }

        public T Result { get; private set; }

        public AlreadyCompletedAppResult(T result)
        {
            Result = result;
        }

        public IAppResult<T> OnSuccess(Action<T> action)
        {
            action(Result);
            return this;
        }

        public IAppResult<T> OnCancelled(Action<T> action)
        {
            return this;
        }

        public IAppResult<T> OnAlways(Action action)
        {
            action();
            return this;
        }

        public IAppResult<T> OnError(Action<AggregateException> action)
        {
            return this;
        }

        public void Cancel()
        {
        }

        public IAppResult<T> Wait()
        {
            return this;
        }
    }
}
