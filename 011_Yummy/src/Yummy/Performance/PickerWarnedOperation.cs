/*
 * Operation carrying a Warning under an id. Envelop wraps it with org, user and station but passes
 * no id.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class PickerWarnedOperation(Guid id, Warning warning) : IYummyOperation
{
    private readonly Guid id = id;

    public readonly Warning Warning = warning;

    public Guid Id
    {
        get { return this.id; }
    }

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<PickerWarnedOperation>.Create(this, orgCode, username, stationName);
}
