/*
 * Registers the main message stream's consumers. Central commands go through the command poster,
 * events go to the event store and syncer, and each DeactivateEmployeeCommand has its employee id
 * written to the console.
 */
using Prism.Events;
using System;
using Yummy.Central;
using Yummy.Types;
using Yummy.Logging;
using Yummy.Client.EventStore;
using Yummy.Client.Central;
using Yummy.Employees;

namespace ZensaRix;

public class MessageConfig
{
	public static void RegisterMainStreamConsumers(IMessageStream m, IClientEventStore eventStore,
		 IEventSyncer syncer, Organisation org, CommandWebClient commandPoster, ILoggerFacade logger)
	{
		CentralMessageConfig.RegisterConsumers(m, commandPoster);
		EventMessageConfig.RegisterConsumers(m, eventStore, syncer);
		m.Subscribe<DeactivateEmployeeCommand>(env => { Console.WriteLine("got deactive employee command {0}", env.TBody.EmployeeId); });
	}
}
