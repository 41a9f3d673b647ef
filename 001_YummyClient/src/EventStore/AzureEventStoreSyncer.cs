/*
 * Uploads locally stored unsynchronised events to an Azure Service Bus queue one at a time,
 * reporting progress to the UI on `uiStream`. Start runs a background loop that checks connections
 * every ten minutes and runs a sync pass about once a minute; ConsumeAsync cuts that wait short
 * whenever any event arrives. SyncAllNow does the same upload on demand and stops at the first
 * failure, returning it. Both paths must first get permission from the local store through
 * OfferToSynchronise. After a complete run, both tell the server the station is synced, at most
 * once every five minutes. UpdateAzureMessenger builds a new sender from connection settings,
 * stops the loop, swaps the client and restarts the loop if it was running.
 */
using Talredex.Client.Azure;
using Azure.Messaging.ServiceBus;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Yummy.Central;
using Yummy.Client.App;
using Yummy.Equipment;
using Yummy.Logging;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.EventStore;

/// <summary>
/// Azure provider for event store sync from client to server
/// UI subscribe to progress messages on `uiStream`
/// </summary>
public class AzureEventStoreSyncer(
    AzureServiceBusClientV2 client,
    string appVersion,
    IClientEventStore localStore,
    IMessageStream uiStream,
    ILoggerFacade logger,
    int processId,
    string orgCode,
    string username,
    string stationName,
    ConnectionManager connectionManager) : IEventSyncer, IAsyncMessageConsumer<IYummyEvent>
{
    /// <summary>
    /// Not readonly because UpdateAzureMessenger replaces the client; syncNow reads this field for
    /// each event it sends.
    /// </summary>
    AzureServiceBusClientV2 client = client;
    readonly string appVersion = appVersion;
    readonly IClientEventStore localStore = localStore;
    readonly IMessageStream uiStream = uiStream;
    readonly ILoggerFacade logger = logger;
    /// <summary>
    /// The sync pass now in progress; Stop awaits it so that stopping waits for the current upload
    /// to end.
    /// </summary>
    Task currentSyncTask;
    Task loopTask;
    /// <summary>
    /// Ends the whole loop, while cancelDelay is recreated on every pass and only cuts that pass's
    /// one-minute wait short.
    /// </summary>
    CancellationTokenSource cancel;
    CancellationTokenSource cancelDelay;
    readonly int processId = processId;
    readonly string orgCode = orgCode;
    readonly string username = username;
    readonly string stationName = stationName;
    readonly ConnectionManager connectionManager = connectionManager;
    public const string EventUploadSyncJobName = "Sync upload";
    /// <summary>
    /// Set five minutes in the past so that the first MarkStationAsSyncedAsync call is not
    /// throttled.
    /// </summary>
    DateTime lastTimeMarkedAsSynced = DateTime.Now.AddMinutes(-5);
    /// <summary>
    /// Set to construction time, so the first connection check runs only once the loop has been
    /// going for over ten minutes.
    /// </summary>
    DateTime lastTimeValidatedConnections = DateTime.Now;

    /// <summary>
    /// How many records are unsynced?
    /// </summary>
    public int Unsynced { get; private set; }


    /// <summary>
    /// Event time of the last synced event
    /// </summary>
    public DateTimeOffset? EventTimeOfLastSyncedEvent { get; private set; }

    /// <summary>
    /// Last time sync completed
    /// </summary>
    public DateTimeOffset? LastSyncTime { get; private set; }

    /// <summary>
    /// Creates a fresh token and launches the loop without awaiting it; the loop keeps running
    /// until Stop cancels it.
    /// </summary>
    public void Start()
    {
        logger.Debug("Starting the sync");
        this.cancel = new CancellationTokenSource();
        this.loopTask = this.syncLoop(cancel.Token);
    }

    /// <summary>
    /// Cancels both the loop and its pending wait, then awaits the current pass and logs rather
    /// than throws its error; because it returns void, control goes back to the caller at the first
    /// await, before that pass ends.
    /// </summary>
    public async void Stop()
    {
        logger.Debug("Stopping the sync");
        if (cancel != null)
            cancel.Cancel();
        if (cancelDelay != null)
            cancelDelay.Cancel();
        if (currentSyncTask != null)
        {
            try
            {
                await currentSyncTask;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }
        logger.Debug("Syncing stopped");
    }

    private async Task syncNow(CancellationToken cancellationToken)
    {
        logger.Debug("Offering to synchronise");
        // If we are already syncing, the this will be cancelled
        bool sync = await localStore.OfferToSynchronise(processId);
        logger.Debug("Permission to sync granted");
        // When the store refuses, the pass ends quietly with no progress message sent.
        if (!sync) return;
        await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, 0, "Starting to sync"));
        // Materialised once so that the count and the indexed loop work on the same snapshot.
        var unsynced = (await localStore.GetUnsynchronisedEvents()).ToArray();
        logger.Debug("Got unsynced events");
        // Even with nothing to send, the station is reported as synced with a count of 0, subject
        // to the five-minute throttle.
        if (unsynced.Count() == 0)
        {
            logger.Debug("No unsynced");
            await MarkStationAsSyncedAsync(0);
            logger.Debug("Marked station as synced");
            await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, 100, "Nothing to sync"));
            return;
        }
        logger.Debug("found {0} unsynced events", unsynced.Length);
        // Stays 0 until the first event is sent successfully.
        int progress = 0;
        for (int i = 0; i < unsynced.Length; i++)
        {
            EventRecord rec = unsynced[i];
            ResultMessage result = await client.SendMessageAsync(rec);
            if (result.Success)
            {
                await this.localStore.MarkAsSynchronised(rec.EventId);
                EventTimeOfLastSyncedEvent = rec.EventTime;
                LastSyncTime = DateTimeOffset.Now;
                // For 3 events: after i=0, Unsynced is 2 and progress (1*100)/3 = 33; after i=1 it
                // is 66; after i=2 it is 100.
                this.Unsynced = unsynced.Length - i - 1;
                progress = ((i + 1) * 100) / unsynced.Length;
                await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, progress, result.Message));
            }
            else
            {
                logger.Info("send event failed: {0}", result.Message);
                // A progress of -1 tells the UI that the send failed.
                await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, -1, result.Message));
            }
            // The loop stops after the first failure or a cancellation, once the current event is
            // fully handled; the remaining events stay unsynchronised for a later pass.
            if (!result.Success || cancellationToken.IsCancellationRequested)
            {
                break;
            }
        }
        // Progress reaches 100 only when the last event was sent, so a partial run never reports
        // the station as synced.
        if (progress == 100)
        {
            ProgressMessage p = new ProgressMessage(EventUploadSyncJobName, 100, "Done");
            await MarkStationAsSyncedAsync(unsynced.Length);
            await uiStream.SendAsync(p);
        }
    }

    /// <summary>
    /// Runs until the token is cancelled, running one pass per round and then waiting up to a
    /// minute.
    /// </summary>
    private async Task syncLoop(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            // A new source for each round, so a cancel from ConsumeAsync skips at most one wait.
            cancelDelay = new CancellationTokenSource();
            try
            {
                if ((DateTime.Now - lastTimeValidatedConnections).TotalMinutes > 10)
                {
                    // There are some events where the azure address is lost
                    // this will test the connections and get a new address if required
                    await connectionManager.EnsureValidConnections();
                    lastTimeValidatedConnections = DateTime.Now;
                }
                // Kept in a field so Stop can await the pass that is running.
                currentSyncTask = syncNow(cancellationToken);
                await currentSyncTask.ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                // Errors from the connection check or the pass are logged and the loop carries on.
                logger.Error(exc);
            }
            if (cancellationToken.IsCancellationRequested)
                break;
            // If ConsumeAsync fired during the pass, the wait is skipped and the next pass starts
            // at once.
            if (!cancelDelay.Token.IsCancellationRequested)
            {
                try
                {
                    // Cancelling the delay throws, which is caught below and simply ends the wait.
                    await Task.Delay(TimeSpan.FromMinutes(1), cancelDelay.Token);
                }
                catch (Exception exc) { }
            }
        }
    }

    /// <summary>
    /// The envelope's contents are ignored; any incoming event only wakes the loop for an early
    /// pass.
    /// </summary>
    public Task ConsumeAsync(IEnvelope<IYummyEvent> env)
    {
        if (this.cancelDelay != null)
            this.cancelDelay.Cancel();
        return Task.CompletedTask;
    }

    /// <summary>
    /// If local events are not synchornised, force them all to synchronise now and block until they are.  Used on logout
    /// </summary>
    public async Task<ResultMessage> SyncAllNow(bool forceAccess = false)
    {
        // Unlike syncNow, a refusal here is returned as a failure, and forceAccess is passed on to
        // the store.
        logger.Debug("Offering to sync");
        bool sync = await localStore.OfferToSynchronise(processId, forceAccess);
        if (!sync)
        {
            logger.Debug("Event store is busy, can't sync");
            return ResultMessage.Fail("Event store is busy, can't sync");
        }
        logger.Debug("Permission to sync granted");
        var unsynced = (await localStore.GetUnsynchronisedEvents()).ToArray();
        logger.Debug("Got unsynced events");
        await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, 0, "Starting to sync"));
        if (unsynced.Count() == 0)
        {
            logger.Debug("No unsynced");
            await MarkStationAsSyncedAsync(0);
            logger.Debug("Marked station as synced");
            // Waits half a second before sending the final message.
            await Task.Delay(500);
            await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, 100, "Nothing to sync"));
            return ResultMessage.EmptySuccess;
        }
        logger.Info("Found {0} unsynced events", unsynced.Length);
        int progress = 0;
        // Unlike syncNow, this loop does not check for cancellation and returns the first failed
        // result as it is, leaving later events unsent.
        for (int i = 0; i < unsynced.Length; i++)
        {
            EventRecord rec = unsynced[i];
            ResultMessage result = await client.SendMessageAsync(rec);
            if (result.Success)
            {
                await this.localStore.MarkAsSynchronised(rec.EventId);
                EventTimeOfLastSyncedEvent = rec.EventTime;
                LastSyncTime = DateTimeOffset.Now;
                this.Unsynced = unsynced.Length - i - 1;
                progress = ((i + 1) * 100) / unsynced.Length;
            }
            else
            {
                logger.Info("Send event failed: {0}", result.Message);
                await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, -1, result.Message));
                return result;
            }
            await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, progress, result.Message));
        }
        // Reached only when every event was sent; progress is then (n*100)/n = 100.
        await MarkStationAsSyncedAsync(unsynced.Length);
        await uiStream.SendAsync(new ProgressMessage(EventUploadSyncJobName, progress, "Done"));
        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// Sends the server a command saying the station is synced with how many events were sent;
    /// errors are logged, not thrown.
    /// </summary>
    private async Task MarkStationAsSyncedAsync(int eventCount)
    {
        if (this.lastTimeMarkedAsSynced > DateTime.Now.AddMinutes(-5)) return; // Sends schedule badness
        // Example: if the last mark was at 10:00, a call at 10:03 returns early and a call at
        // 10:06 sends.
        try
        {
            MarkStationAsSyncedCommand cmd = new MarkStationAsSyncedCommand(Guid.NewGuid(), eventCount, this.appVersion, DateTime.Now);
            var cmdrec = CommandRecord.FromEnvelope(cmd.Envelop(orgCode, this.username, this.stationName));
            var start = DateTime.Now;
            await client.SendMessageAsync(cmdrec);
            var end = DateTime.Now;
            logger.Debug($"Record sent to Azure for {(end - start).TotalMilliseconds} ms");

            // Updated only when the send call returns without throwing, so a thrown send leaves
            // the next call unthrottled.
            this.lastTimeMarkedAsSynced = DateTime.Now;
        }
        catch (Exception exc)
        {
            logger.Error(exc);
        }
    }

    public async Task<ResultMessage> UpdateAzureMessenger(Connections connections)
    {
        logger.Debug("Updating Azure Messenger");

        // AMQP over WebSockets, which carries the traffic over the standard HTTPS port.
        ServiceBusClientOptions options = new ServiceBusClientOptions
        {
            TransportType = ServiceBusTransportType.AmqpWebSockets,
        };

        var sender = new ServiceBusClient(connections.FieldBusSender, options).CreateSender(connections.FieldAppQueueName);
        var ser = Serialisation.Utils.GetSerializer();
        var newClient = new AzureServiceBusClientV2(ser, sender, logger);

        // Worked out before Stop cancels anything: the loop counts as running when it has started
        // a round and has not been cancelled.
        bool running = this.cancelDelay != null && this.cancel != null && !this.cancel.IsCancellationRequested;

        // Stop returns at its first await, so the new client is installed while an old pass may
        // still be finishing.
        Stop();
        this.client = newClient;

        if (running)
        {
            logger.Debug("Restarting the syncing");
            Start();
        }
        return ResultMessage.EmptySuccess;
    }
}
