/*
 * Implements IPeopleGroupSource for one group id fixed at construction, using the API client held
 * in FmsBlazorHostState. ListAsync deserializes the list payload with TRow as the row type and
 * hands the rows back as IPeopleGroupMember; CountAsync calls the batch count route with this
 * single id and picks out its badge. Neither method throws for a missing client, an empty response
 * or a failed request: each returns a failed or zero result with a message and logs the exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorraRel.Farm.Contracts;
using Yummy.Client;
using Yummy.Employees.Groups;
using Yummy.Logging;

namespace ZensaRix.Blazor;

/// <summary>
/// Talks to one farm group over the existing WebApi routes: a filtered list from
/// <c>GET /people/groups/{id}</c>, a one-id count from
/// <c>GET /people/groups/counts?ids={id}</c>. <typeparamref name="TRow"/> selects the
/// row type of the list payload.
/// </summary>
public sealed class FmsWebGroupSource<TRow> : IPeopleGroupSource where TRow : class, IPeopleGroupMember
{
    private readonly FmsBlazorHostState hostState;
    private readonly ILoggerFacade logger;

    public FmsWebGroupSource(string groupId, FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        GroupId = groupId;
        this.hostState = hostState;
        this.logger = logger;
    }

    public string GroupId { get; }

    public async Task<PeopleGroupListResult> ListAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default)
    {
        // The client is read on every call, so a farm opened or closed after construction is
        // picked up.
        var client = hostState.Runtime.ApiClient;
        if (client is null) return PeopleGroupListResult.Failed("No farm is loaded.");

        try
        {
            var payload = await client.GetSystemTextJsonAsync<PeopleGroupListPayload<TRow>>(
                $"people/groups/{GroupId}{BuildQueryString(request)}", 30);
            if (payload is null) return PeopleGroupListResult.Failed("The server returned no group result.");

            // Null Rows becomes an empty list, while the payload's status message is still passed
            // on.
            var rows = payload.Rows ?? Array.Empty<TRow>();
            return new PeopleGroupListResult(rows.Cast<IPeopleGroupMember>().ToList(), payload.StatusMessage);
        }
        catch (System.Exception ex)
        {
            logger.Error(ex);
            return PeopleGroupListResult.Failed("The group query could not reach the server.");
        }
    }

    public async Task<PeopleGroupCountResult> CountAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default)
    {
        var client = hostState.Runtime.ApiClient;
        if (client is null) return new PeopleGroupCountResult(0, System.DateTimeOffset.Now, "No farm is loaded.");

        try
        {
            var badges = await client.GetSystemTextJsonAsync<List<PeopleGroupBadge>>($"people/groups/counts?ids={GroupId}", 30);
            // The id match is exact and case-sensitive; a response without a matching entry yields
            // a zero count with a message.
            var badge = badges?.FirstOrDefault(b => b.GroupId == GroupId);
            if (badge is null) return new PeopleGroupCountResult(0, System.DateTimeOffset.Now, "The server returned no count.");
            return new PeopleGroupCountResult(badge.Count, badge.ComputedAt, badge.StatusMessage);
        }
        catch (System.Exception ex)
        {
            logger.Error(ex);
            return new PeopleGroupCountResult(0, System.DateTimeOffset.Now, "The count could not reach the server.");
        }
    }

    /// <summary>
    /// Builds "?key=value&amp;..." from the request parameters with key and value percent-escaped,
    /// or an empty string when there are no parameters.
    /// </summary>
    private static string BuildQueryString(PeopleGroupRequest request)
    {
        if (request.Parameters.Count == 0) return string.Empty;
        var parts = new List<string>();
        foreach (var pair in request.Parameters)
        {
            var value = pair.Value;
            // Any value ParseDate reads as a date is rewritten in invariant yyyy-MM-dd form, so
            // the server gets one date format whatever form the caller used; other values pass
            // through unchanged.
            if (PeopleGroupParameterValues.ParseDate(value) is { } date)
            {
                value = date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }
            parts.Add($"{Uri.EscapeDataString(pair.Key)}={Uri.EscapeDataString(value)}");
        }
        // Example: parameters name "a b" and status "x" give "?name=a%20b&status=x".
        return "?" + string.Join("&", parts);
    }
}
