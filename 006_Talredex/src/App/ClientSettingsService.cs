/*
 * Declares the contracts for fetching client app settings and for reading a string-keyed settings
 * store as of an effective date or writing it back, plus application domains numbered with gaps.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talredex.App
{
    public interface IClientSettingsService
    {
        Task<ClientAppSettings> GetClientSettings();
    }

    public interface ISettingsStore
    {
        Task<Dictionary<string, string>> Read(DateTime effectiveDate);
        Task<IResult> Write(Dictionary<string, string> settings);
    }

    public enum ApplicationDomain
    {
        Global = 0,
        Server = 10,
        Client = 50,
        FMS = 60,
        FieldApp = 70
    }
}
