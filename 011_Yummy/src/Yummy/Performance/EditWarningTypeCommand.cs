/*
 * Command recording both the old and the new warning type under one id. Accept yields a
 * WarningTypeEditedEvent with the values in the same old-then-new order, and Envelop wraps the
 * command with the caller's org, user and station.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class EditWarningTypeCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly WarningType oldWarningType;
    private readonly WarningType newWarningType;

    public Guid Id
    {
        get
        {
            return id;
        }
    }

    public WarningType OldWarningType
    {
        get
        {
            return oldWarningType;
        }
    }

    public WarningType NewWarningType
    {
        get
        {
            return newWarningType;
        }
    }

    /// <summary>
    /// Argument order matters: oldWarningType comes before newWarningType, and both are
    /// WarningType, so swapping them still compiles.
    /// </summary>
    public EditWarningTypeCommand(Guid id, WarningType oldWarningType, WarningType newWarningType)
    {
        this.id = id;
        this.oldWarningType = oldWarningType;
        this.newWarningType = newWarningType;
    }

    public WarningTypeEditedEvent Accept() => new WarningTypeEditedEvent(id, oldWarningType, newWarningType);

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<EditWarningTypeCommand>.Create(this, orgCode, username, stationName, id);
}
