/*
 * Drives the factory with a hand-written begin/end pair: the begin lambda starts counting on the
 * thread pool and returns a WordCount, and the end lambda reads its Words once the callback fires.
 */
#:project ../src/TeamFoundationClientAsyncFactory.csproj
#:property Nullable=disable
using Microsoft.TeamFoundation.Client;
using Nito.AsyncEx;

// Counts the words of each argument off the calling thread; an empty argument reports itself cancelled.
foreach (var text in args)
{
    var task = TeamFoundationClientAsyncFactory<int>.FromBeginEnd((callback, state) =>
    {
        var operation = new WordCount { IsCanceled = text.Length == 0 };
        Task.Run(() =>
        {
            operation.Words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
            // Words is set before the callback so the end lambda reads the finished count.
            operation.IsCompleted = true;
            callback(operation);
        });
        return operation;
    }, operation => ((WordCount)operation).Words)();
    try { Console.WriteLine($"'{text}': {await task} words"); }
    catch (OperationCanceledException) { Console.WriteLine($"'{text}': {task.Status}"); }
}

class WordCount : ICancelableAsyncResult
{
    public int Words;
    public bool IsCanceled { get; init; }
    public bool IsCompleted { get; set; }
    public object AsyncState => null;
    public WaitHandle AsyncWaitHandle => null;
    public bool CompletedSynchronously => false;
}
