/*
 * Pulls timesheet activities for sync from "work/activityp", read with System.Text.Json rather
 * than the Newtonsoft reader that the list queries use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Yummy.Serialisation;
using Yummy.Types;
using Yummy.Work;

namespace Yummy.Client.Lists;

public class TimesheetActivityWebQuery(YummyWebApiClient api) : Yummy.Sync.IBasicSyncQuery<TimesheetActivity>
{
    const string path = "work";
    private readonly YummyWebApiClient webapi = api;


    public async Task<ResultMessage<IEnumerable<TimesheetActivity>>> PullAllAsync()
    {
        var pth = $"{path}/activityp";
        return await webapi.GetResultMessageAsync<IEnumerable<TimesheetActivity>>(pth, SerializationMethod.SystemTextJson);
    }
}
