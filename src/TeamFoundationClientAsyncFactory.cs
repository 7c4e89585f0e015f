using System;
using System.Threading.Tasks;
using Microsoft.TeamFoundation;
using Microsoft.TeamFoundation.Client;

namespace Nito.AsyncEx
{
    /// <summary>
    /// Provides a factory for automatically generating Task-based asynchronous operations from TFS-style Begin/End async operations.
    /// </summary>
    public static class TeamFoundationClientAsyncFactory<TResult>
    {
        /// <summary>
        /// Converts a Begin/End async pair into a <see cref="System.Threading.Tasks.Task{TResult}"/>.
        /// </summary>
        /// <param name="beginMethod">The method to begin the operation (e.g., ProjectCollection.BeginGetService).</param>
        /// <param name="endMethod">The method to end the operation.</param>
        /// <returns>A Task representing the asynchronous operation.</returns>
        public static Func<Task<TResult>> FromBeginEnd(Func<AsyncCallback, object, IAsyncResult> beginMethod, Func<ICancelableAsyncResult, TResult> endMethod)
        {
            // Nothing runs until the returned delegate is invoked; each call begins a new
            // operation with its own task.
            return () =>
            {
                var tcs = new TaskCompletionSource<TResult>();
                beginMethod((asyncResult) =>
                    {
                        // The cast throws if the begin method hands back a result that is not
                        // cancelable.
                        ICancelableAsyncResult cancelable = (ICancelableAsyncResult)asyncResult;
                        // A cancelled call skips the end method, so its result is never read.
                        if (cancelable.IsCanceled)
                            tcs.TrySetCanceled();
                        else
                        {
                            try
                            {
                                // Any exception from the end method becomes the task's fault
                                // instead of escaping the callback thread.
                                tcs.TrySetResult(endMethod(cancelable));
                            }
                            catch (System.Exception ex)
                            {
                                tcs.TrySetException(ex);
                            }
                        }
                    }, null);

                // The task may already be complete if the callback ran synchronously.
                return tcs.Task;
            };
        }
    }
}
