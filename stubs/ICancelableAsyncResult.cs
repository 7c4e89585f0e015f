// Stand-in for the TFS client library's ICancelableAsyncResult, which no registry here serves:
// only the member that TeamFoundationClientAsyncFactory calls.
using System;

namespace Microsoft.TeamFoundation.Client
{
    public interface ICancelableAsyncResult : IAsyncResult
    {
        bool IsCanceled { get; }
    }
}
