/*
 * Rolls a list of weekly contractor payroll reports into one year-to-date summary row. The
 * constructor takes the contractor's id and name from the first report and sums each money column
 * across all reports into bindable properties. Each property setter raises a change notification
 * so bound views refresh. The constructor does not set Commission, so it stays zero unless a
 * caller assigns it.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Yummy.Payroll;
using Yummy.Types;

namespace ZensaRix.Financial
{
    public class ContractorYTDReportVM : BindableBase
    {
        private int contractorId;
        private string contractorName;
        private decimal commission;
        private decimal gross;
        private decimal gstAmount;
        private decimal rent;
        private decimal super;
        private decimal supervision;
        private decimal total;
        private decimal workCover;

        public ContractorYTDReportVM(List<ContractorPayrollReport> weeklyReports)
        {
            // The guard keeps First() from throwing on an empty list; in that case the id stays 0,
            // the name stays null, and every Sum below returns zero.
            if (weeklyReports.Count > 0)
            {
                // Only the first report supplies identity. The ids and names of later reports are
                // not checked, so mixing contractors would still credit all the sums to the first
                // one.
                this.ContractorId = weeklyReports.First().ContractorId;
                this.ContractorName = weeklyReports.First().ContractorName;
            }
            this.Gross = weeklyReports.Sum(a => a.Gross);
            this.GSTAmount = weeklyReports.Sum(a => a.GstAmount);
            this.Rent = weeklyReports.Sum(a => a.Rent);
            this.Super = weeklyReports.Sum(a => a.Super);
            // Total adds up each report's own TotalCalculated and is not rebuilt from the columns
            // summed here. For example, weeks with TotalCalculated of 500 and 700 give a Total of
            // 1200.
            this.Total = weeklyReports.Sum(a => a.TotalCalculated);
            this.Supervision = weeklyReports.Sum(a => a.Supervision);
            this.WorkCover = weeklyReports.Sum(a => a.WorkCover);
        }

        public int ContractorId
        {
            get { return contractorId; }
            set
            {
                this.contractorId = value;
                OnPropertyChanged(nameof(this.ContractorId));
            }
        }

        public string ContractorName
        {
            get { return contractorName; }
            set
            {
                this.contractorName = value;
                OnPropertyChanged(nameof(this.ContractorName));
            }
        }

        public decimal Commission
        {
            get { return commission; }
            set
            {
                this.commission = value;
                OnPropertyChanged(nameof(this.Commission));
            }
        }

        public decimal Gross
        {
            get { return gross; }
            set
            {
                this.gross = value;
                OnPropertyChanged(nameof(this.Gross));
            }
        }

        public decimal GSTAmount
        {
            get { return gstAmount; }
            set
            {
                this.gstAmount = value;
                OnPropertyChanged(nameof(this.GSTAmount));
            }
        }

        public decimal Rent
        {
            get { return rent; }
            set
            {
                this.rent = value;
                OnPropertyChanged(nameof(this.Rent));
            }
        }

        public decimal Super
        {
            get { return super; }
            set
            {
                this.super = value;
                OnPropertyChanged(nameof(this.Super));
            }
        }

        public decimal Supervision
        {
            get { return supervision; }
            set
            {
                this.supervision = value;
                OnPropertyChanged(nameof(this.Supervision));
            }
        }

        public decimal Total
        {
            get { return total; }
            set
            {
                this.total = value;
                OnPropertyChanged(nameof(this.Total));
            }
        }

        public decimal WorkCover
        {
            get { return workCover; }
            set
            {
                this.workCover = value;
                OnPropertyChanged(nameof(this.WorkCover));
            }
        }
    }
}
