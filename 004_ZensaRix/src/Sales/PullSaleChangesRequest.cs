/*
 * A message carrying only an id; Envelop wraps it with the organisation code, user and station
 * name for sending.
 */
using System;
using Yummy.Types;

namespace ZensaRix.Sales;

public class PullSaleChangesRequest(Guid id) : IMessage
{
    public Guid Id { get; } = id;
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
       return Envelope<PullSaleChangesRequest>.Create(this, orgCode, username, stationName);
    }
}
