/*
 * Sends commands to the server's app endpoints and queries their progress. CommandWebClient is
 * subscribed to the message stream as the consumer of IYummyCommand. ConsumeAsync wraps each
 * envelope in a CommandRecord and routes it by body type: operations are skipped locally, queued
 * commands go to "app/commandQueue", and everything else goes to "app/command". ExecuteAsync and
 * EnqueueAsync post a ready-made record to those same paths directly. CommandWebQuery reads
 * command status and the commands being processed, and returns null or an empty list when the
 * request fails.
 */
using System;
using System.Threading.Tasks;
using Yummy.Central;
using Yummy.Types;

namespace Yummy.Client.Central
{
    public class CommandWebClient: IAsyncMessageConsumer<IYummyCommand>
    {
        private const string commandPath = "app/command";
        private const string commandQueuePath = "app/commandQueue";
        private readonly YummyWebApiClient webapi;

        public CommandWebClient(YummyWebApiClient api)
        {
            this.webapi = api;
        }

        public Task<ResultMessage> ExecuteAsync(CommandRecord record)
        {
            return webapi.PostAsync($"{commandPath}", record);
        }

        public Task<ResultMessage> ExecuteAsync(CommandRecord record, System.Threading.CancellationToken cancellationToken, int timeoutSeconds)
        {
            return webapi.PostAsync($"{commandPath}", record, cancellationToken, timeoutSeconds);
        }

        public Task<ResultMessage> EnqueueAsync(CommandRecord record)
        {
            return webapi.PostAsync($"{commandQueuePath}", record);
        }

        public async Task ConsumeAsync(IEnvelope<IYummyCommand> env)
        {
            var record = CommandRecord.FromEnvelope(env);
            Console.WriteLine("caught a {0}, posting to server", record.CommandType);

            ResultMessage? result;
            // The operation check runs first, so a body that is both an operation and a queued
            // command is still skipped and counted as success.
            if(env.TBody is IYummyOperation)
            {
                Console.WriteLine("...it's an operation, ignore it");
                result = ResultMessage.EmptySuccess;
            }
            else
            {
                if (env.TBody is IYummyQueuedCommand)
                {
                    Console.WriteLine("...where it will be queued");
                    result = await this.webapi.PostAsync($"{commandQueuePath}", record);
                }
                else
                {
                    result = await this.webapi.PostAsync($"{commandPath}", record);
                }
            }
            
            // A failed post is raised as an exception carrying the server's message, so the
            // failure reaches whatever awaits ConsumeAsync.
            if (!result.Success)
            {
                throw new Exception(result.Message);
            }
        }
    }

    public class CommandWebQuery
    {
        private const string path = "app";
        private readonly YummyWebApiClient webapi;

        public CommandWebQuery(YummyWebApiClient api)
        {
            this.webapi = api;
        }

        public async Task<(bool, bool completed, string Log)?> GetCommandStatusAsync(Guid commandGuid)
        {
            var result = await webapi.GetResultMessageAsync<(bool, bool, string)>($"{path}/commandstatus/{commandGuid}");

            if (result.Success)
            {
                return result.Result;
            }

            return null;
        }

        public async Task<IEnumerable<CommandRecord>> PeekProcessingAsync(Type commandType)
        {
            // Only the simple type name is sent, so command types with the same name in different
            // namespaces map to the same path.
            var commandName = commandType.Name;
            var result = await webapi.GetResultMessageAsync<IEnumerable<CommandRecord>>("app/commandprocessing/" + commandName);

            if (result.Success)
            {
                return result.Result;
            }

            return new List<CommandRecord>();
        }
    }

}
