/*
 * Holds the current organisation and raises Changed only when its code differs; reselecting the
 * same code does nothing.
 */
using Talredex.Central;

namespace NorraRel.Services;

public sealed class OrganisationSelectionState
{
    public OrgSumm? Current { get; private set; }

    public event Action? Changed;

    public void Select(OrgSumm? organisation)
    {
        if (Current?.Code == organisation?.Code)
            return;

        Current = organisation;
        Changed?.Invoke();
    }
}
