namespace ZensaRix.Shell.Controls
{
    /// <summary>
    /// What a column footer shows of a numeric column: nothing, the sum or the average.
    /// </summary>
    public enum FooterAggregate
    {
        None,
        Sum,
        Avg
    }
}
