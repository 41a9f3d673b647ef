namespace ZensaRix.Work.PunnetIssue
{
    /// <summary>
    /// Why an employee is offered as a packer: packing this week, holding a balance from last
    /// week, or new.
    /// </summary>
    public enum PotentialPackerState
    {
        Active,
        HasBalance,
        New,
    }
}
