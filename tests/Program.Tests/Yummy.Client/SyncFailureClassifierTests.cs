/*
 * Tests how SyncFailureClassifier.Classify sorts sync failures into kinds, first from a message
 * and then from an exception. Messages go to the first kind whose check matches, and anything
 * unmatched becomes Unknown. Exceptions are judged by their type first, then by their inner
 * exception, and by their own message only when the inner one gives no kind.
 */
using System.Net.Http;
using System.Net.Sockets;
using Xunit;
using Yummy.Client.Sync;

namespace Program.Tests;

public class SyncFailureClassifierTests
{
    /// <summary>
    /// "504 Gateway Timeout" fits both the timeout and the server checks, so its Timeout result
    /// fixes the order of the checks; a blank message comes out as Unknown, not None.
    /// </summary>
    [Theory]
    [InlineData("No connection could be made because the target machine actively refused it", SyncFailureKind.TransientNetwork)]
    [InlineData("The request Timed Out", SyncFailureKind.Timeout)]
    [InlineData("504 Gateway Timeout", SyncFailureKind.Timeout)] // the timeout check runs before the server one
    [InlineData("Response status code does not indicate success: 500", SyncFailureKind.Server)]
    [InlineData("something else", SyncFailureKind.Unknown)]
    [InlineData(" ", SyncFailureKind.Unknown)]
    public void MessagesAreSortedByTheFirstMatchingKind(string message, SyncFailureKind kind)
    {
        Assert.Equal(kind, SyncFailureClassifier.Classify(message));
    }

    [Fact]
    public void ExceptionsAreSortedByTypeThenInnerExceptionThenMessage()
    {
        // Only a null exception gives None, meaning no failure at all, which is kept apart from
        // Unknown, meaning a failure that fits no kind.
        Assert.Equal(SyncFailureKind.None, SyncFailureClassifier.Classify((Exception?)null));
        Assert.Equal(SyncFailureKind.Timeout, SyncFailureClassifier.Classify(new TaskCanceledException()));
        // The inner socket error wins over the wrapper's server-like text.
        var refused = new HttpRequestException("Response status code does not indicate success", new SocketException((int)SocketError.ConnectionRefused));
        Assert.Equal(SyncFailureKind.TransientNetwork, SyncFailureClassifier.Classify(refused));
        // An inner exception that says nothing leaves the outer message to decide.
        Assert.Equal(SyncFailureKind.Server, SyncFailureClassifier.Classify(new InvalidOperationException("bad gateway", new Exception("?"))));
    }
}
