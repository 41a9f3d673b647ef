namespace ZensaRix.Work.PunnetIssue
{
    /// <summary>
    /// What the punnet issue screen shows: loading, the week status, the pay sheet or one day.
    /// </summary>
    public enum PissuScreenStates
    {
        Loading,
        Status,
        Sheet,
        Day,
    }
}
