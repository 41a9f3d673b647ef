/*
 * Command carrying an id and a warning type. Accept turns it into a WarningTypeAddedEvent with the
 * same values, and Envelop wraps the command with org, user and station details.
 */
using Yummy.List;
using Yummy.Types;

namespace Yummy.Performance;

public class AddWarningTypeCommand : IYummyCommand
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

    public AddWarningTypeCommand(Guid id, WarningType warningType)
    {
        this.id = id;
        this.warningType = warningType;
    }

    public WarningTypeAddedEvent Accept() => new WarningTypeAddedEvent(id, warningType);

    /// <summary>
    /// Passes this command's id as the extra argument to Envelope.Create.
    /// </summary>
    public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<AddWarningTypeCommand>.Create(this, orgCode, username, stationName, id);
}
