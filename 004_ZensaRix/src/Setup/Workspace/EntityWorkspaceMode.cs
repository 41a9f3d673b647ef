namespace ZensaRix.Setup.Workspace
{
    /// <summary>
    /// What a setup workspace shows: the list, the editor of one record, or a module such as a
    /// barcode sheet.
    /// </summary>
    public enum EntityWorkspaceMode
    {
        Overview,
        Editor,
        Module,
    }
}
