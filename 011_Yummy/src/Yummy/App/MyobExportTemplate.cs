/*
 * Holds the text templates for export descriptions and employee details, plus location, division,
 * activity and job mapping strings, as nine strings compared by value.
 */
namespace Yummy.App;
public record MyobExportTemplate(string PickingDescriptionTemplate, string PackingDescriptionTemplate,
    string PieceworkDescriptionTemplate
    , string HourlyDescriptionTemplate, string EmployeeDetailsTemplate, string LocationMappingString, string DivisionMappingString, string ActivityMappingString, string JobMappingString);
