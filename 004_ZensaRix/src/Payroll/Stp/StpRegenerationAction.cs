namespace ZensaRix.Payroll.Stp
{
    /// <summary>
    /// What the submission screen offers to do with an STP history row; StpSubmissionActionPolicy
    /// picks one from the row's status and kind.
    /// </summary>
    public enum StpRegenerationAction
    {
        None,
        RegenerateRegularSubmission,
        CreateFullFileReplacement,
        RegenerateFullFileReplacement,
        RegenerateMegaFinalUpdate,
        CreateRepeatedMegaFinalUpdate
    }
}
