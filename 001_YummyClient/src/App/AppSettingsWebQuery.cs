/*
 * Loads application settings from the web API under the app path and decodes MemoryPack replies.
 * Each request carries the date part of the given time in sortable format. The general query
 * returns the raw key-value dictionary for a list of domains. Each typed query fetches a
 * dictionary from its own endpoint and wraps it, with the shared message stream and logger, in a
 * settings object.
 */
using System.Collections.Generic;
using Yummy.App;
using Yummy.Types;

namespace Yummy.Client.App
{
    public class AppSettingsWebQuery : Yummy.App.IAppSettingsQuery
    {
        readonly YummyWebApiClient webapi;
        readonly Yummy.Logging.ILoggerFacade logger;
        readonly Yummy.Types.IMessageStream mediator;
        readonly string path = "app";

        public AppSettingsWebQuery(YummyWebApiClient webapi, Yummy.Types.IMessageStream mediator, Yummy.Logging.ILoggerFacade logger)
        {
            this.webapi = webapi;
            this.mediator = mediator;
            this.logger = logger;
        }
        public async Task<ResultMessage<Dictionary<string, string>>> GetSettings(DateTime asOf, params ApplicationDomain[] domains)
        {
            // Domains are joined as comma-separated integers, so domains numbered 1 and 4 give a
            // final path segment of 1,4, and an empty array leaves that segment empty.
            var ints = string.Join(',', domains.Select(a=>(int)a));
            // asOf.Date drops the time of day, so any moment in one day maps to the same request,
            // with the time always written as T00:00:00.
            return await webapi.GetExpectResultMessageAsync<Dictionary<string, string>>($"{path}/settings/{asOf.Date:s}/{ints}", Serialisation.SerializationMethod.MemoryPack);
        }

        public async Task<ResultMessage<Yummy.App.GlobalAppSettings>> GetGlobalAppSettings(DateTime asOf)
        {
            var dicRes = await webapi.GetExpectResultMessageAsync<Dictionary<string, string>>($"{path}/globalAppSettings/{asOf.Date:s}", Serialisation.SerializationMethod.MemoryPack);
            // A failed or null reply becomes a failure of the typed result with the same message,
            // so no settings object is built from a missing dictionary.
            if(dicRes.FailedOrNull)
                return ResultMessage<Yummy.App.GlobalAppSettings>.Fail(dicRes.Message);
            else
                return ResultMessage.Succeed(new Yummy.App.GlobalAppSettings(dicRes.Result, mediator, logger), "");
        }

        public async Task<ResultMessage<Yummy.App.FMSAppSettings>> GetFMSSettings(DateTime asOf)
        {
            var dicRes = await webapi.GetExpectResultMessageAsync<Dictionary<string, string>>($"{path}/fmsAppSettings/{asOf.Date:s}", Serialisation.SerializationMethod.MemoryPack);
            if (dicRes.FailedOrNull)
                return ResultMessage<Yummy.App.FMSAppSettings>.Fail(dicRes.Message);
            else
                return ResultMessage.Succeed(new Yummy.App.FMSAppSettings(dicRes.Result, mediator, logger), "");
        }

        public async Task<ResultMessage<Yummy.App.FieldAppSettings>> GetFieldAppSettings(DateTime asOf)
        {
            var dicRes = await webapi.GetExpectResultMessageAsync<Dictionary<string, string>>($"{path}/fieldAppSettings/{asOf.Date:s}", Serialisation.SerializationMethod.MemoryPack);
            if (dicRes.FailedOrNull)
                return ResultMessage<Yummy.App.FieldAppSettings>.Fail(dicRes.Message);
            else
                return ResultMessage.Succeed(new Yummy.App.FieldAppSettings(dicRes.Result, mediator, logger), "");
        }

        public Task<ResultMessage<Yummy.App.ServerAppSettings>> GetServerAppSettings(DateTime asOf)
        {
            throw new NotImplementedException();
        }
    }
}
