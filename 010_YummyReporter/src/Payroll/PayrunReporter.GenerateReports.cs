/*
 * Splits payslips by contractor or recruiter and calls this class's report writers for each group,
 * naming every output file after that contractor. The batch methods loop over each distinct
 * ContractorId in the payslips, find the matching contractor and await the writers one after
 * another, so files are produced one at a time. GenerateWeeklyReports chains those batch methods
 * and then writes two sheets covering all payslips. The single-contractor, in-house and recruiter
 * methods return the file paths their writers report back.
 */
#pragma warning disable CS8625
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.Ibex;
using Yummy.Types;
using Barcoder;
using SvgLib;
using Yummy.Payroll;
using Yummy.Work;
using Yummy.Logging;

namespace Yummy.Reporter.Payroll;
public partial class PayrunReporter
{
    public async Task<ResultMessage> GenerateContractorPayslipSummaries(Yummy.Contractors.Contractor[] contractors, IEnumerable<PayslipDisplayViewModel> payslips)
    {
        // Distinct keeps each contractor to a single pass, so a contractor with ten payslips still
        // gets one file rather than ten.
        foreach (var conId in payslips.Select(a => a.ContractorId).Distinct())
        {
            // Single throws if no contractor, or more than one, has this id, so every ContractorId
            // in the payslips must appear exactly once in contractors.
            var contractor = contractors.Single(a => a.Id == conId);
            // The payslips sequence is enumerated again for each contractor; ToArray fixes this
            // contractor's subset before it is handed to the writer.
            var conslips = payslips.Where(a => a.ContractorId == conId).ToArray();
            this.logger.Debug("generating payslip summaries for {0}", contractor.ContractorName);
            await this.PayslipsSummary(conslips, $"{contractor.ContractorName} payslips summary.pdf");
        }
        // Success is returned without looking at what the writers returned; only an exception
        // thrown by a writer stops the loop.
        return ResultMessage.EmptySuccess;
    }

    public async Task<ResultMessage> GeneratePayItemSheets(Yummy.Contractors.Contractor[] contractors, IEnumerable<PayslipDisplayViewModel> payslips)
    {
        foreach (var conId in payslips.Select(a => a.ContractorId).Distinct())
        {
            var contractor = contractors.Single(a => a.Id == conId);
            var conslips = payslips.Where(a => a.ContractorId == conId).ToArray();
            this.logger.Debug("generating pay item sheet for {0}", contractor.ContractorName);
            await this.PayItemSheet(conslips, $"{contractor.ContractorName} pay items.csv");
        }
        return ResultMessage.EmptySuccess;
    }
    
    public async Task<ResultMessage> GeneratePaySheets(Yummy.Contractors.Contractor[] contractors, IEnumerable<PayslipDisplayViewModel> payslips)
    {
        foreach (var conId in payslips.Select(a => a.ContractorId).Distinct())
        {
            var contractor = contractors.Single(a => a.Id == conId);
            var conslips = payslips.Where(a => a.ContractorId == conId).ToArray();
            this.logger.Debug("generating pay sheet for {0}", contractor.ContractorName);
            await this.PaySheet(conslips, $"{contractor.ContractorName} pay sheet.csv");
        }
        return ResultMessage.EmptySuccess;
    }
    
    public async Task<ResultMessage> GenerateInvoicingReports(Yummy.Contractors.Contractor[] contractors, IEnumerable<PayslipDisplayViewModel> payslips)
    {
        foreach (var conId in payslips.Select(a => a.ContractorId).Distinct())
        {
            var contractor = contractors.Single(a => a.Id == conId);
            var conslips = payslips.Where(a => a.ContractorId == conId).ToArray();
            this.logger.Debug("generating invoicing report for {0}", contractor.ContractorName);
            await this.InvoicingReport(conslips, $"{contractor.ContractorName} invoicing report.csv");
        }
        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// When oneBigPDFPerContractor is true, each contractor's payslips go into one combined PDF;
    /// otherwise Payslip is called once per payslip.
    /// </summary>
    public async Task<ResultMessage> GenerateContractorPayslipPDFs(Yummy.Contractors.Contractor[] contractors, IEnumerable<PayslipDisplayViewModel> payslips,
        bool oneBigPDFPerContractor = true, bool showPersonalLeave = true, bool showYtd = false)
    {
        foreach (var conId in payslips.Select(a => a.ContractorId).Distinct())
        {
            var contractor = contractors.Single(a => a.Id == conId);
            var conslips = payslips.Where(a => a.ContractorId == conId).ToArray();
            if (oneBigPDFPerContractor)
            {
                this.logger.Debug("payslips for {0}", contractor.ContractorName);
                await this.Payslips(conslips, $"{contractor.ContractorName} payslips.pdf", showPersonalLeave, showYtd);
            }
            else
            {
                // Payslip receives no file name here, so the per-slip output name is chosen inside
                // Payslip.
                foreach (var slip in conslips)
                {
                    this.logger.Debug("payslip for {0}", slip.EmployeeName);
                    await this.Payslip(slip, showPersonalLeave, showYtd);
                }
            }
        }
        return ResultMessage.EmptySuccess;
    }

    public async Task<ResultMessage> GenerateWeeklyReports(YummyWeek week, Yummy.Contractors.Contractor[] contractors,
        IEnumerable<PayslipDisplayViewModel> payslips, Yummy.Contractors.Contractor farmBusiness, decimal gstRate, decimal superRate,
        IEnumerable<TimesheetActivity> activities, bool showPersonalLeave, bool showYtd)
    {
        // Passing true forces the combined per-contractor PDF for the weekly run, while the
        // caller's leave and year-to-date flags are passed through.
        await this.GenerateContractorPayslipPDFs(contractors, payslips, true, showPersonalLeave, showYtd);
        await this.GenerateContractorPayslipSummaries(contractors, payslips);
        // This is the only step in the weekly run that takes the week, the farm business, the GST
        // and super rates and the activities.
        await this.GenerateSummaryReports(week, contractors, payslips, farmBusiness, gstRate, superRate, activities);
        await this.GeneratePayItemSheets(contractors, payslips);
        await this.GeneratePaySheets(contractors, payslips);
        await this.GenerateInvoicingReports(contractors, payslips);
        // The full sheet covers every contractor. It is sorted by contractor name, then employee
        // id, so contractors "A" and "B" with employees 7 and 3 give rows A-3, A-7, B-3, B-7 when
        // each has both.
        await this.PaySheet(payslips.OrderBy(a => a.ContractorName).ThenBy(a => a.EmployeeId), "Full Pay Sheet.csv");
        await this.PayItemSheet(payslips.OrderBy(a => a.ContractorName).ThenBy(a => a.EmployeeId), "Full Pay Items Sheet.csv");

        return ResultMessage.EmptySuccess;
    }

    public async Task<ResultMessage<string[]>> GenerateContractorReports(YummyWeek week, Yummy.Contractors.Contractor contractor,
        IEnumerable<PayslipDisplayViewModel> payslips, Yummy.Contractors.Contractor farm, decimal gstRate, decimal superRate,
        IEnumerable<TimesheetActivity> activities, bool showPersonalLeave, bool showYtd)
    {
        // Only this contractor's payslips are kept and there is no contractor lookup. If none
        // match, the writers still run with an empty array.
        var conslips = payslips.Where(a => a.ContractorId == contractor.Id).ToArray();
        this.logger.Debug("generating contractor reports for {0}", contractor.ContractorName);
        // ContractorRCTI is the only writer here that receives the week, the farm, the rates and
        // the activities.
        var contractorReportPath = await this.ContractorRCTI(week, contractor, conslips, farm, gstRate, superRate, activities);
        var summaryPath = await this.PayslipsSummary(conslips, $"{contractor.ContractorName} payslips summary.pdf");
        var payslipsPath = await this.Payslips(conslips, $"{contractor.ContractorName} payslips.pdf", showPersonalLeave, showYtd);
        var payItemsPath = await this.PayItemSheet(conslips, $"{contractor.ContractorName} pay items.csv");
        await this.InvoicingReport(conslips, $"{contractor.ContractorName} invoicing report.csv");
        // The invoicing report path is not returned. The array order is fixed as RCTI, summary,
        // payslips and pay items, so callers can index it by position.
        return ResultMessage<string[]>.Succeed([contractorReportPath, summaryPath, payslipsPath, payItemsPath], "");
    }

    public async Task<ResultMessage<string[]>> GenerateInHouseReports(YummyWeek week, Yummy.Contractors.Contractor employer,
        IEnumerable<PayslipDisplayViewModel> payslips,
        Yummy.Contractors.Contractor farm, IEnumerable<TimesheetActivity> activities, bool showPersonalLeave, bool showYtd, decimal superRate)
    {
        var conslips = payslips.Where(a => a.ContractorId == employer.Id).ToArray();
        this.logger.Debug("generating contractor reports for {0}", employer.ContractorName);
        // The in-house report takes the super rate but no GST rate, unlike ContractorRCTI.
        var contractorReportPath = await InHousePayReport(week, employer, conslips, farm, activities, superRate);
        var summaryPath = await this.PayslipsSummary(conslips, $"{employer.ContractorName} payslips summary.pdf");
        var payslipsPath = await this.Payslips(conslips, $"{employer.ContractorName} payslips.pdf", showPersonalLeave, showYtd);
        var payItemsPath = await this.PayItemSheet(conslips, $"{employer.ContractorName} pay items.csv");
        await this.InvoicingReport(conslips, $"{employer.ContractorName} invoicing report.csv");
        // Returns the same four paths in the same order as GenerateContractorReports, so both
        // results can be read the same way.
        return ResultMessage<string[]>.Succeed([contractorReportPath, summaryPath, payslipsPath, payItemsPath], "");
    }

    public async Task<ResultMessage<string[]>> GenerateRecruiterReports(YummyWeek week, Yummy.Contractors.Contractor recruiter,
        IEnumerable<PayslipDisplayViewModel> payslips, Yummy.Contractors.Contractor farm, decimal gstRate,
        IEnumerable<TimesheetActivity> activities)
    {
        // Payslips are chosen by RecruiterId rather than ContractorId, so one recruiter's set can
        // span several contractors.
        var recslips = payslips.Where(a => a.RecruiterId == recruiter.Id).ToArray();
        // When the recruiter has no payslips, the method fails before any file is written.
        if (recslips.Count() == 0)
        {
            return ResultMessage<string[]>.Fail("no recruiter payslips here");
        }
        this.logger.Debug("generating recruiter reports for {0}", recruiter.ContractorName);
        // RecruiterRCTI takes the GST rate but no super rate.
        var recruiterReportPath = await this.RecruiterRCTI(week, recruiter, recslips, farm, gstRate, activities);
        var payItemsPath = await this.PayItemSheet(recslips, $"{recruiter.ContractorName} pay items.csv");
        await this.InvoicingReport(recslips, $"{recruiter.ContractorName} invoicing report.csv");
        // Only two paths are returned, the RCTI and the pay items sheet; the invoicing report path
        // is left out.
        return ResultMessage<string[]>.Succeed([recruiterReportPath, payItemsPath], "");
    }
}
