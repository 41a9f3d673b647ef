/*
 * Reads settings effective as of a date. It returns either raw key-value pairs for the chosen
 * application domains or a typed settings object per domain, each wrapped in a ResultMessage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Types;

namespace Yummy.App
{
    public interface IAppSettingsQuery
    {
        /// <summary>
        /// Being a params array, domains accepts any number of values, including none.
        /// </summary>
        Task<ResultMessage<Dictionary<string, string>>> GetSettings(DateTime asOf, params ApplicationDomain[] domains);

        Task<ResultMessage<GlobalAppSettings>> GetGlobalAppSettings(DateTime asOf);
        Task<ResultMessage<FieldAppSettings>> GetFieldAppSettings(DateTime asOf);
        Task<ResultMessage<FMSAppSettings>> GetFMSSettings(DateTime asOf);
        Task<ResultMessage<ServerAppSettings>> GetServerAppSettings(DateTime asOf);

    }
}
