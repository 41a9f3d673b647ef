/*
 * Groups an export's description templates and mapping strings into one immutable record; every
 * field is a plain string, parsed nowhere here.
 */
namespace Talredex.App
{
    public record MyobExportTemplate(
        string PickingDescriptionTemplate,
        string PackingDescriptionTemplate,
        string PieceworkDescriptionTemplate,
        string HourlyDescriptionTemplate,
        string EmployeeDetailsTemplate,
        string LocationMappingString,
        string DivisionMappingString,
        string ActivityMappingString,
        string JobMappingString);

}
