using System;
using Yummy.Types;
using Yummy.Central;
using Yummy.Serialisation;

#nullable enable
namespace Yummy.Client.Central
{
    public class CentralMessageConfig
    {
        /// <summary>
        /// Every IYummyCommand published on the stream is passed to the command client.
        /// </summary>
        public static void RegisterConsumers(IMessageStream m, CommandWebClient commandClient)
        {
            // Commands are caught by the command client and posted to the server
            m.Subscribe<IYummyCommand>(commandClient);
        }
    }
}
