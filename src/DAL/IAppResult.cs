using System;

namespace SybeDex.DAL
{
    /// <summary>
    /// Interface describing the platform dependent task replacement
    /// </summary>
    /// <typeparam name="T">Result type</typeparam>
    public interface IAppResult<T>
    {
        bool IsCompleted { get; }
        bool IsCanceled { get; }
        bool IsRanToCompletion { get; }
        T Result { get; }
        IAppResult<T> OnSuccess(Action<T> action);
        IAppResult<T> OnCancelled(Action<T> action);
        IAppResult<T> OnAlways(Action action);
        IAppResult<T> OnError(Action<AggregateException> action);
        void Cancel();
        /// <summary>
        /// Returns this result after waiting, so calls can be chained.
        /// </summary>
        IAppResult<T> Wait();
    }
}
