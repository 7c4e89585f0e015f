/*
 * Tests the factory using Complete, which runs the callback before returning its result, so each
 * operation has already finished when the begin delegate returns; the cases cover starting per
 * call, cancellation and end-method failures.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.TeamFoundation.Client;
using Nito.AsyncEx;
using Xunit;

public class TeamFoundationClientAsyncFactoryTests
{
    /// <summary>
    /// Always reports completed synchronously; only IsCanceled varies, through Complete.
    /// </summary>
    class Result : ICancelableAsyncResult
    {
        public bool IsCanceled { get; init; }
        public object AsyncState => null;
        public WaitHandle AsyncWaitHandle => null;
        public bool CompletedSynchronously => true;
        public bool IsCompleted => true;
    }

    static IAsyncResult Complete(AsyncCallback callback, bool canceled)
    {
        var result = new Result { IsCanceled = canceled };
        callback(result);
        return result;
    }

    [Fact]
    public async Task EachCallBeginsANewOperationWhoseTaskHasTheEndMethodsResult()
    {
        var begun = 0;
        // The end delegate returns the begin count, so building the starter begins nothing, the
        // first call yields 1 and the second 2.
        var start = TeamFoundationClientAsyncFactory<int>.FromBeginEnd((callback, state) => { begun++; return Complete(callback, false); }, result => begun);
        Assert.Equal(0, begun);
        Assert.Equal(1, await start());
        Assert.Equal(2, await start());
    }

    [Fact]
    public void ACancelledOperationCancelsTheTaskWithoutCallingTheEndMethod()
    {
        var ended = false;
        var task = TeamFoundationClientAsyncFactory<int>.FromBeginEnd((callback, state) => Complete(callback, true), result => { ended = true; return 0; })();
        // Complete already ran the callback, so the task is cancelled without awaiting.
        Assert.True(task.IsCanceled);
        Assert.False(ended);
    }

    [Fact]
    public async Task AnExceptionFromTheEndMethodFaultsTheTask()
    {
        var error = new InvalidOperationException();
        var task = TeamFoundationClientAsyncFactory<int>.FromBeginEnd((callback, state) => Complete(callback, false), result => throw error)();
        Assert.Same(error, await Assert.ThrowsAsync<InvalidOperationException>(() => task));
    }
}
