/*
 * Routes each message through four separate Mediator instances in a fixed order: pre-processors
 * first, then the main handlers, then post-processors on success or fail handlers on failure. All
 * four share the organisation code, user name, station name and logger that SendAsync also stamps
 * onto bare commands. Only the main stage's ResultMessage reaches the caller, and the other
 * stages' results are discarded. Each Subscribe method feeds one stage, and Unsubscribe touches
 * only the main one.
 */
using Yummy.Logging;

namespace Yummy.Types;

public class PrePostFailMediator : IMessageStream
{
    private readonly Mediator preMediator;
    private readonly Mediator mediator;
    private readonly Mediator postMediator;
    private readonly Mediator failMediator;
    private readonly string orgCode;
    private readonly string username;
    private readonly string stationName;
    private readonly ILoggerFacade logger;

    public PrePostFailMediator(string orgCode, string username, string stationName, ILoggerFacade logger = null)
    {
        this.orgCode = orgCode;
        this.username = username;
        this.stationName = stationName;
        this.logger = logger;

        preMediator = new Mediator(orgCode, username, stationName, logger);
        mediator = new Mediator(orgCode, username, stationName, logger);
        postMediator = new Mediator(orgCode, username, stationName, logger);
        failMediator = new Mediator(orgCode, username, stationName, logger);
    }

    public Task<ResultMessage> SendAsync<T>(T command) where T : IMessage
    {
        var env = command.Envelop(orgCode, username, stationName);
        // The cast to IEnvelope<T> makes the call bind to the envelope overload below instead of
        // recursing into this one.
        return this.SendAsync((IEnvelope<T>)env);
    }

    public async Task<ResultMessage> SendAsync<T>(IEnvelope<T> command) where T : IMessage
    {
        // Pre-processors finish before the main handlers run, but their result is ignored, so they
        // cannot stop the main dispatch.
        await preMediator.SendAsync(command);

        var result = await mediator.SendAsync(command);

        if (result.Success)
        {
            await postMediator.SendAsync(command);
        }
        else
        {
            // The crash text names the body type, org, station and user taken from the envelope,
            // paired with the main handler's failure message.
            var crash = new YummyCrashMessage($"msg:{command.BodyType}, org:{command.OrgCode}, station:{command.StationName}, user:{command.Username}",
                result.Message);

            // Fail subscribers get the crash summary first and then the original failed command,
            // each awaited in turn.
            await failMediator.SendAsync(crash);

            await failMediator.SendAsync(command);
        }

        return result;
    }

    // MESSAGES TO BE PROCESSED BEFORE THE MAIN HANDLERS
    public void SubscribePreProcessor<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage
    {
        preMediator.Subscribe(consumer);
    }

    public void SubscribePreProcessor<T>(Func<IEnvelope<T>, Task> consumer) where T : IMessage
    {
        preMediator.Subscribe(consumer);
    }

    // MESSAGES TO BE PROCESSED AFTER THE MAIN HANDLERS
    public void SubscribePostProcessor<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage
    {
        postMediator.Subscribe(consumer);
    }

    public void SubscribePostProcessor<T>(Func<IEnvelope<T>, Task> consumer) where T : IMessage
    {
        postMediator.Subscribe(consumer);
    }

    // MESSAGES TO BE PROCESSED WHEN THE MAIN HANDLER FAILS
    public void SubscribeFail<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage
    {
        // Consumers registered here only see commands whose main handling failed.
        // SubscribeCrashMessage uses the same mediator but gets the summary instead.
        failMediator.Subscribe(consumer);
    }

    public void SubscribeCrashMessage(Func<IEnvelope<YummyCrashMessage>, Task> consumer)
    {
        failMediator.Subscribe(consumer);
    }

    public void Subscribe<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage
    {
        mediator.Subscribe(consumer);
    }

    public void Subscribe<T>(Func<IEnvelope<T>, Task> consumer) where T : IMessage
    {
        mediator.Subscribe(consumer);
    }

    public void Subscribe<T>(Action<IEnvelope<T>> consumer) where T : IMessage
    {
        mediator.Subscribe(consumer);
    }

    public void Unsubscribe<T>(IAsyncMessageConsumer<T> consumer) where T : IMessage
    {
        mediator.Unsubscribe(consumer);
    }
}
