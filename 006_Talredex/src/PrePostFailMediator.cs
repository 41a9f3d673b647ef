/*
 * Runs each postcard through four separate Mediator instances that share one logger. First comes a
 * pre-processing stage, then the main stage, whose result decides the outcome. On success a
 * post-processing stage follows; on failure a fail stage receives a CrashMessage describing the
 * failed card. Only the main stage's result is returned, and pre, post and fail results are
 * awaited but discarded. Each Subscribe method routes a consumer to one of these stages.
 */
using Microsoft.Extensions.Logging;

namespace Talredex;

public class PrePostFailMediator : IMediator
{
	private readonly Mediator preMediator;
	private readonly Mediator mediator;
	private readonly Mediator postMediator;
	private readonly Mediator failMediator;

	private readonly ILogger logger;
	/// <summary>
	/// Looks up device state by id so a failure report can name the station; the lookup may return
	/// null.
	/// </summary>
	private readonly Func<Guid, DeviceState?> getDevice;

	public PrePostFailMediator(ILogger<Mediator> logger, Func<Guid, DeviceState?> getDevice)
	{
		this.logger = logger;
		this.getDevice = getDevice;


		preMediator = new Mediator(logger);
		mediator = new Mediator(logger);
		postMediator = new Mediator(logger);
		failMediator = new Mediator(logger);
	}

	public async Task<IResult> SendAsync<T>(IPostcard<T> card) where T : IMessage
	{
		// Pre-processors run first, and their result is ignored, so a failed result from them does
		// not stop the main handlers.
		await preMediator.SendAsync(card);
		var result = await mediator.SendAsync(card);
		if (result.Success)
		{
			await postMediator.SendAsync(card);
		}
		else
		{

			var dev = getDevice(card.DeviceId);
			// An unknown device leaves dev null, so the station part ends up empty, as in
			// "station:".
			var failcard = new CrashMessage($"msg:{card.MessageType}, org:{card.OrgCode}, station:{dev?.DeviceName}", result.Message);
			// The crash postcard reuses the original org code, device id and creation time, so
			// fail subscribers see where and when the failed message came from.
			await failMediator.SendAsync<CrashMessage>(Postcard.Create(failcard, card.OrgCode, card.DeviceId, card.CreatedAt));
		}

		return result;
	}

	public void SubscribePreProcessor<T>(IAsyncConsumer<T> consumer) where T : IMessage
	{
		preMediator.Subscribe(consumer);
	}

	public void SubscribePreProcessor<T>(Func<IPostcard<T>, Task<IResult>> consumer) where T : IMessage
	{
		preMediator.Subscribe(consumer);
	}

	public void SubscribePostProcessor<T>(IAsyncConsumer<T> consumer) where T : IMessage
	{
		postMediator.Subscribe(consumer);
	}

	public void SubscribePostProcessor<T>(Func<IPostcard<T>, Task<IResult>> consumer) where T : IMessage
	{
		postMediator.Subscribe(consumer);
	}

	public void SubscribeFail<T>(IAsyncConsumer<T> consumer) where T : IMessage
	{
		failMediator.Subscribe(consumer);
	}

	/// <summary>
	/// Handlers added here receive the CrashMessage built for each main-stage result that is not
	/// successful.
	/// </summary>
	public void SubscribeCrashMessage(Func<IPostcard<CrashMessage>, Task<IResult>> consumer)
	{
		failMediator.Subscribe(consumer);
	}

	public void Subscribe<T>(IAsyncConsumer<T> consumer) where T : IMessage
	{
		mediator.Subscribe(consumer);
	}

	public void Subscribe<T>(Func<IPostcard<T>, Task<IResult>> consumer) where T : IMessage
	{
		mediator.Subscribe(consumer);
	}

	public void Subscribe<T>(Action<IPostcard<T>> consumer) where T : IMessage
	{
		mediator.Subscribe(consumer);
	}

	/// <summary>
	/// Removes the consumer from the main stage only; pre, post and fail subscriptions are not
	/// touched.
	/// </summary>
	public void Unsubscribe<T>(IAsyncConsumer<T> consumer) where T : IMessage
	{
		mediator.Unsubscribe(consumer);
	}
}
