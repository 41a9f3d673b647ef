/*
 * Tracks which local data scopes have changed and serves refresh requests over a shared message
 * stream. A LocalDataChangedMessage marks its scope dirty and publishes a dirty status. A
 * LocalDataRefreshRequest for People runs an event sync, then the injected people refresh, clears
 * the dirty mark and publishes a refreshed status. The constructor subscribes both handlers, so
 * the coordinator listens from the moment it is constructed. Overlapping People refreshes share
 * one in-flight task.
 */
using Yummy.Client.EventStore;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.App;

public class LocalDataChangedMessage : IMessage
{
    public LocalDataChangedMessage(Guid id, LocalDataRefreshScope scope, string source)
    {
        Id = id;
        Scope = scope;
        Source = source;
    }

    public Guid Id { get; }

    public LocalDataRefreshScope Scope { get; }

    public string Source { get; }

    /// <summary>
    /// Wraps the message with the organisation, user and station identifiers for sending on the
    /// stream.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<LocalDataChangedMessage>.Create(this, orgCode, username, stationName);
    }
}

public class LocalDataRefreshRequest : IMessage
{
    /// <summary>
    /// Requests built without a mode default to Force, which refreshes whether or not the scope is
    /// dirty.
    /// </summary>
    public LocalDataRefreshRequest(Guid id, LocalDataRefreshScope scope, string source)
        : this(id, scope, LocalDataRefreshMode.Force, source)
    {
    }

    public LocalDataRefreshRequest(Guid id, LocalDataRefreshScope scope, LocalDataRefreshMode mode, string source)
    {
        Id = id;
        Scope = scope;
        Mode = mode;
        Source = source;
    }

    public Guid Id { get; }

    public LocalDataRefreshScope Scope { get; }

    public LocalDataRefreshMode Mode { get; }

    public string Source { get; }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<LocalDataRefreshRequest>.Create(this, orgCode, username, stationName);
    }
}

public class LocalDataRefreshStatusMessage : IMessage
{
    public LocalDataRefreshStatusMessage(Guid id, LocalDataRefreshScope scope, bool isDirty, DateTimeOffset? refreshedAt, string message)
    {
        Id = id;
        Scope = scope;
        IsDirty = isDirty;
        RefreshedAt = refreshedAt;
        Message = message;
    }

    public Guid Id { get; }

    public LocalDataRefreshScope Scope { get; }

    public bool IsDirty { get; }

    public DateTimeOffset? RefreshedAt { get; }

    public string Message { get; }

    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        return Envelope<LocalDataRefreshStatusMessage>.Create(this, orgCode, username, stationName);
    }
}

public class LocalDataRefreshCoordinator
{
    private readonly IMessageStream messageStream;
    private readonly Func<IEventSyncer?> eventSyncerProvider;
    private readonly Func<Task<ResultMessage>> peopleRefreshHandle;
    private readonly ILoggerFacade? logger;
    /// <summary>
    /// Each scope appears at most once; every read and write goes through dirtyLock.
    /// </summary>
    private readonly HashSet<LocalDataRefreshScope> dirtyScopes = new();
    private readonly object dirtyLock = new();
    /// <summary>
    /// The People refresh currently running, kept so that concurrent requests can await it instead
    /// of starting another.
    /// </summary>
    private Task<ResultMessage>? peopleRefreshTask;

    public LocalDataRefreshCoordinator(
        IMessageStream messageStream,
        Func<IEventSyncer?> eventSyncerProvider,
        Func<Task<ResultMessage>> peopleRefreshHandle,
        ILoggerFacade? logger)
    {
        this.messageStream = messageStream ?? throw new ArgumentNullException(nameof(messageStream));
        this.eventSyncerProvider = eventSyncerProvider ?? throw new ArgumentNullException(nameof(eventSyncerProvider));
        this.peopleRefreshHandle = peopleRefreshHandle ?? throw new ArgumentNullException(nameof(peopleRefreshHandle));
        this.logger = logger;

        // The subscriptions are never removed, so this instance stays reachable from the stream
        // for the stream's lifetime.
        messageStream.Subscribe<LocalDataChangedMessage>(HandleDataChanged);
        messageStream.Subscribe<LocalDataRefreshRequest>(HandleRefreshRequest);
    }

    private Task HandleDataChanged(IEnvelope<LocalDataChangedMessage> message)
    {
        lock (dirtyLock)
        {
            // Repeated changes to one scope leave a single entry, so one refresh clears them all.
            dirtyScopes.Add(message.TBody.Scope);
        }

        var status = $"{message.TBody.Scope} changed by {message.TBody.Source}.";
        logger?.LogInfo("FMS local refresh: {0}", status);
        // The status carries isDirty true and no refreshedAt, because no refresh has happened yet.
        return PublishStatusAsync(message.TBody.Scope, isDirty: true, refreshedAt: null, status);
    }

    private async Task HandleRefreshRequest(IEnvelope<LocalDataRefreshRequest> request)
    {
        // Only requests for the People scope are acted on; all other scopes are ignored without a
        // status message.
        if (request.TBody.Scope != LocalDataRefreshScope.People)
        {
            return;
        }

        // An IfDirty request for a clean scope returns without refreshing or publishing anything.
        if (request.TBody.Mode == LocalDataRefreshMode.IfDirty && !IsDirty(request.TBody.Scope))
        {
            return;
        }

        // The result comes from the shared task, so two requests arriving during one refresh both
        // get the same ResultMessage.
        var result = await RefreshPeopleAsync();
        if (!result.Success)
        {
            // On failure the dirty mark stays and no status is published; the exception propagates
            // out of the handler to the stream.
            throw new InvalidOperationException(result.Message);
        }

        ClearDirty(request.TBody.Scope);

        var message = request.TBody.Mode == LocalDataRefreshMode.IfDirty
            ? $"{request.TBody.Scope} refreshed after local changes."
            : $"{request.TBody.Scope} refreshed.";

        logger?.LogInfo("FMS local refresh: {0} Source={1}", message, request.TBody.Source);
        await PublishStatusAsync(request.TBody.Scope, isDirty: false, refreshedAt: DateTimeOffset.Now, message);
    }

    private Task<ResultMessage> RefreshPeopleAsync()
    {
        // A new refresh starts only when none exists or the last one has finished; otherwise the
        // running task is reused.
        if (peopleRefreshTask == null || peopleRefreshTask.IsCompleted)
        {
            peopleRefreshTask = DoRefreshPeopleAsync();
        }

        return peopleRefreshTask;
    }

    private async Task<ResultMessage> DoRefreshPeopleAsync()
    {
        try
        {
            var syncer = eventSyncerProvider();
            // With no syncer available, the people refresh runs without a prior event sync.
            if (syncer != null)
            {
                await syncer.SyncAllNow();
            }

            return await peopleRefreshHandle();
        }
        catch (Exception ex)
        {
            logger?.LogError(ex);
            // Exceptions become a Fail result, so the shared task completes normally and every
            // awaiting request sees Success false.
            return ResultMessage.Fail(ex.Message);
        }
    }

    private bool IsDirty(LocalDataRefreshScope scope)
    {
        lock (dirtyLock)
        {
            return dirtyScopes.Contains(scope);
        }
    }

    private void ClearDirty(LocalDataRefreshScope scope)
    {
        lock (dirtyLock)
        {
            dirtyScopes.Remove(scope);
        }
    }

    private Task PublishStatusAsync(LocalDataRefreshScope scope, bool isDirty, DateTimeOffset? refreshedAt, string message)
    {
        // Each status gets a fresh Guid, so statuses are never linked to the Id of the change or
        // request that caused them.
        return messageStream.SendAsync(new LocalDataRefreshStatusMessage(Guid.NewGuid(), scope, isDirty, refreshedAt, message));
    }
}
