namespace ZensaRix.Work.WorkReports
{
    /// <summary>
    /// An editable field mapping of the export template, whatever its key type.
    /// </summary>
    public interface IFieldMapping
    {
        string Mapping { get; set; }
    }
}
