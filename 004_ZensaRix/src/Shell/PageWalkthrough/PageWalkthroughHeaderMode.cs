namespace ZensaRix.Shell.PageWalkthrough
{
    /// <summary>
    /// What the walkthrough header offers for a page: nothing, a load button, or a work date with
    /// a load button.
    /// </summary>
    public enum PageWalkthroughHeaderMode
    {
        None,
        Load,
        WorkDateAndLoad
    }
}
