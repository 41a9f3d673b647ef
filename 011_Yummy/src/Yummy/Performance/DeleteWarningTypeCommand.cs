/*
 * Command to delete a warning type under a Guid id. Accept produces a WarningTypeDeletedEvent with
 * the same id and warning type, while Envelop wraps the command with org, user and station.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class DeleteWarningTypeCommand : IYummyCommand
{
    private readonly Guid id;
    private readonly WarningType warningType;

    public Guid Id
    {
        get
        {
            return id;
        }
    }

    public WarningType WarningType
    {
        get
        {
            return warningType;
        }
    }

    public DeleteWarningTypeCommand(Guid id, WarningType warningType)
    {
        this.id = id;
        this.warningType = warningType;
    }

    /// <summary>
    /// The resulting event takes its stream value of 30 from its own initializer.
    /// </summary>
    public WarningTypeDeletedEvent Accept() => new WarningTypeDeletedEvent(id, warningType);

    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<DeleteWarningTypeCommand>.Create(this, orgCode, username, stationName, id);
}
