/*
 * Queries the server for Host pay discrepancy data over a date range through the host state's API
 * client. The two list-style calls share GetAsync, which differs only by path suffix and failure
 * payload, while the single-Host scan builds its own path with the escaped Host code. Every call
 * returns a payload with an empty list and a message instead of throwing when no farm is loaded,
 * the server returns nothing, or the request fails.
 */
using System.Globalization;
using Yummy.Employees.Groups;
namespace ZensaRix.Blazor {
public sealed class FmsHostPayAlignmentSource(FmsBlazorHostState hostState,Yummy.Logging.ILoggerFacade logger):NorraRel.Farm.Contracts.IHostPayAlignmentSource {
 public Task<HostPayHostListPayload> ListEnabledHostsAsync(DateOnly from,DateOnly to,CancellationToken cancellationToken=default)=>GetAsync<HostPayHostListPayload>("hosts",from,to,new([], "The Host list could not reach the server."),cancellationToken);
 public Task<HostPayHostCountPayload> ScanHostCountsAsync(DateOnly from,DateOnly to,CancellationToken cancellationToken=default)=>GetAsync<HostPayHostCountPayload>("host-counts",from,to,new([], "The Host count scan could not reach the server."),cancellationToken);
 public async Task<PeopleGroupListPayload<HostPayDiscrepancyRow>> ScanHostAsync(string hostCode,DateOnly from,DateOnly to,CancellationToken cancellationToken=default){var api=hostState.Runtime.ApiClient;if(api is null)return new([], "No farm is loaded.");try{return await api.GetSystemTextJsonAsync<PeopleGroupListPayload<HostPayDiscrepancyRow>>($"people/groups/host-pay-discrepancies?host={Uri.EscapeDataString(hostCode)}&{Dates(from,to)}",60)??new([], "The server returned no Host scan result.");}catch(Exception error){logger.Error(error);return new([], "The Host scan could not reach the server.");}}
 /// <summary>
 /// The supplied failure payload covers three cases: no API client, a null response, and any
 /// exception, which is logged first.
 /// </summary>
 private async Task<T> GetAsync<T>(string suffix,DateOnly from,DateOnly to,T failure,CancellationToken cancellationToken){var api=hostState.Runtime.ApiClient;if(api is null)return failure;try{return await api.GetSystemTextJsonAsync<T>($"people/groups/host-pay-discrepancies/{suffix}?{Dates(from,to)}",60)??failure;}catch(Exception error){logger.Error(error);return failure;}}
 private static string Dates(DateOnly from,DateOnly to)=>$"from={from.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture)}&to={to.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture)}";
}
}
