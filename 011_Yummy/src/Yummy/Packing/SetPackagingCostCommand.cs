/*
 * Command that sets a punnet type's packaging cost per outer and per inner from an effective date.
 * Accept turns it into a PackagingCostChangedEvent.
 */
using System;
using Yummy.Types;

namespace Yummy.Packing;


public class SetPackagingCostCommand(Guid id, DateTime effectiveDate, int punnetTypeId, decimal costPerOuter, decimal costPerInner) : IYummyCommand
{
    private readonly Guid id = id;
    private readonly DateTime effectiveDate = effectiveDate;
    private readonly int punnetTypeId = punnetTypeId;
    private readonly decimal costPerOuter = costPerOuter;
    private readonly decimal costPerInner = costPerInner;

    /// <summary>
    /// Copies the id and every value unchanged into the event without checking them, so zero or
    /// negative costs pass through as given.
    /// </summary>
    public PackagingCostChangedEvent Accept()
    {
        return new PackagingCostChangedEvent(id, effectiveDate, punnetTypeId, costPerOuter, costPerInner);
    }
    
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<SetPackagingCostCommand>.Create(this, orgCode, username, stationName);

    public Guid Id => id;

    public DateTime EffectiveDate => effectiveDate;

    public int PunnetTypeId => punnetTypeId;

    public decimal CostPerOuter => costPerOuter;

    public decimal CostPerInner => costPerInner;
}
