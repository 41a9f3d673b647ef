/*
 * Two fixed XAML templates are filled by the report engine. Each template has its rows under one
 * dictionary key, which must match the name in the template's each block. The engine writes the
 * filled XAML into a memory stream, which is then parsed into a WPF FlowDocument. The overview
 * builds its own WpfXamlReportType, while the audit uses the one the caller passes. Errors from
 * the engine are logged and rethrown, so callers still see the failure.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Markup;
using Punfai.Report.Wpf;
using Yummy.Employees;
using Yummy.Logging;

namespace BerryFMS.Printing
{
	/// <summary>
	/// The dongas overview (who holds which donga, keys and rent owed) and the rent audit (each
	/// tenant's weekly rent) as WPF flow documents, filled from their XAML templates.
	/// </summary>
	public static class DongasReporterFlowExtended
	{
		/// <summary>
		/// One table row is repeated for each occupancy. The :d and :0.00 suffixes format dates as
		/// short dates and amounts to two decimals.
		/// </summary>
		private const string OverviewTemplate = @"<FlowDocument xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" FontFamily=""Arial"" FontSize=""11"">
  <Paragraph FontSize=""18"" FontWeight=""Bold"">Dongas overview</Paragraph>
  <Table CellSpacing=""0"">
    <TableRowGroup>
      <TableRow FontWeight=""Bold"">
        <TableCell><Paragraph>Donga</Paragraph></TableCell>
        <TableCell><Paragraph>Name</Paragraph></TableCell>
        <TableCell><Paragraph>Assigned</Paragraph></TableCell>
        <TableCell><Paragraph>Key issued</Paragraph></TableCell>
        <TableCell><Paragraph>Weekly rent</Paragraph></TableCell>
        <TableCell><Paragraph>Rent owed</Paragraph></TableCell>
      </TableRow>
{{#each occupancies}}
      <TableRow>
        <TableCell><Paragraph>{{DongaNumber}}</Paragraph></TableCell>
        <TableCell><Paragraph>{{DisplayName}}</Paragraph></TableCell>
        <TableCell><Paragraph>{{AssignedAt:d}}</Paragraph></TableCell>
        <TableCell><Paragraph>{{KeyIssuedOn:d}}</Paragraph></TableCell>
        <TableCell><Paragraph>{{WeeklyRent:0.00}}</Paragraph></TableCell>
        <TableCell><Paragraph>{{RentOwed:0.00}}</Paragraph></TableCell>
      </TableRow>
{{/each}}
    </TableRowGroup>
  </Table>
</FlowDocument>";

		/// <summary>
		/// The each blocks are nested: one heading and table per audit, and inside it one row per
		/// entry of that audit's WeeklyReports.
		/// </summary>
		private const string AuditTemplate = @"<FlowDocument xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" FontFamily=""Arial"" FontSize=""11"">
  <Paragraph FontSize=""18"" FontWeight=""Bold"">Rent audit</Paragraph>
{{#each audits}}
  <Paragraph FontWeight=""Bold"">{{DisplayName}} ({{EmployeeId}}) · weekly rent {{CurrentWeeklyRent:0.00}} · key issued {{LatestKeyIssuedOn:d}} returned {{LatestKeyReturnedOn:d}}</Paragraph>
  <Table CellSpacing=""0"">
    <TableRowGroup>
{{#each WeeklyReports}}
      <TableRow>
        <TableCell><Paragraph>{{AsOfDate:d}}</Paragraph></TableCell>
        <TableCell><Paragraph>Paid {{PaidForWeek:0.00}}</Paragraph></TableCell>
        <TableCell><Paragraph>Due {{TotalRentDue:0.00}}</Paragraph></TableCell>
        <TableCell><Paragraph>Paid to date {{TotalRentPaid:0.00}}</Paragraph></TableCell>
        <TableCell><Paragraph>Owing {{Owing:0.00}}</Paragraph></TableCell>
      </TableRow>
{{/each}}
    </TableRowGroup>
  </Table>
{{/each}}
</FlowDocument>";

		/// <summary>
		/// The key "occupancies" is the name the template's each block iterates.
		/// </summary>
		public static Task<FlowDocument> ProduceOverviewXaml(List<ExtendedDongaOccupancyViewModel> overview, ILoggerFacade log)
			=> Produce(new WpfXamlReportType(), OverviewTemplate, "occupancies", overview, log);

		/// <summary>
		/// The key "audits" must match the outer each block in AuditTemplate.
		/// </summary>
		public static Task<FlowDocument> ProduceAuditXaml(List<RentAuditReport> audit, WpfXamlReportType reportType, ILoggerFacade log)
			=> Produce(reportType, AuditTemplate, "audits", audit, log);

		private static async Task<FlowDocument> Produce(WpfXamlReportType reportType, string template, string key, object rows, ILoggerFacade log)
		{
			// The stream lives until the method returns, after its bytes have been copied out by
			// ToArray.
			using var output = new MemoryStream();
			try
			{
				await reportType.WriteAsync(template, new Dictionary<string, object?> { [key] = rows }, output, false);
			}
			catch (System.Exception ex)
			{
				// Only the message is logged, and only if a logger was given. The bare throw keeps
				// the original exception and its stack.
				log?.Error("Error producing the dongas report: {0}", ex.Message);
				throw;
			}
			// The engine's output is decoded as UTF-8. XamlReader.Parse throws if the filled text
			// is not valid XAML.
			return (FlowDocument)XamlReader.Parse(Encoding.UTF8.GetString(output.ToArray()));
		}
	}
}
