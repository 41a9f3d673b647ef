/*
 * View model for printing worker tag barcodes. LoadAsync loads the employees and restores the last
 * printed sequence number from local config. Changing the employee or the start sequence refreshes
 * the preview content and caption. Printing produces SequenceCount tags starting one after
 * SequenceStart, sends them to the chosen printer, then stores the last printed number so the next
 * print continues from it. isLoading blocks printing while loading or printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.DataStore;
using Yummy.Employees;
using Yummy.Hardware;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.CommonViews;
using ZensaRix.Printing;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes
{
    public class WorkerTagVM : BindableBase, IBarcodeModule
    {
        /// <summary>
        /// The same config key is read in LoadAsync and written after each print, which carries the
        /// sequence across sessions.
        /// </summary>
        public const string WorkerTagSequenceKey = "workerTagSequence";

        private bool hasLoaded;
        private bool isLoading;

        private RegularPrinter regularPrinter;
        private SimpleLocalQuery<EmployeeSummary, int> employeeQuery;
        private IAppConfig localUserConfig;
        private Code128BEncoder encoder = new Code128BEncoder();

        private string title;
        private int? sequenceStart;
        private int? sequenceCount;
        private int employeeSelector;
        private EmployeeSummary employee;
        private IEnumerable<EmployeeSummary> employees;
        private string caption;

        /// <summary>
        /// Fills sample values without a printer, query or config, and ChoosePrinterCommand stays
        /// null. Preview and PrintCommand are created before Employee is set because the Employee
        /// setter refreshes the preview and raises the command.
        /// </summary>
        public WorkerTagVM()
        {
            title = "Worker Tag";
            sequenceStart = 100;
            sequenceCount = 1;
            Preview = new BarcodePreviewViewModel(BarcodeType.WorkerTag, new Code128BEncoder());
            PrintCommand = new DelegateCommand(ExecutePrint, CanPrint);
            Employee = new EmployeeSummary(1024, "Sam", "Lee", "Sample", true, 1);
        }

        /// <summary>
        /// Employee stays unset here, so printing is disabled until one is chosen. The start of 0
        /// is a placeholder that LoadAsync replaces with the stored value.
        /// </summary>
        public WorkerTagVM(
            RegularPrinter regularPrinter,
            SimpleLocalQuery<EmployeeSummary, int> employeeQuery,
            IAppConfig localUserConfig)
        {
            this.regularPrinter = regularPrinter;
            this.employeeQuery = employeeQuery;
            this.localUserConfig = localUserConfig;

            Preview = new BarcodePreviewViewModel(BarcodeType.WorkerTag, new Code128BEncoder());
            Preview.Layout.Margin = "3 2";

            PrintCommand = new DelegateCommand(ExecutePrint, CanPrint);
            ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
            title = "Worker tag";
            sequenceStart = 0;
            sequenceCount = 1;
        }

        public bool IsLoading => isLoading;

        public string Name => "Worker tag";
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public int? SequenceStart
        {
            get { return sequenceStart; }
            set
            {
                sequenceStart = value;
                OnPropertyChanged(nameof(SequenceStart));
                // Refreshes the preview so it shows the tag for the new start number.
                setDisplay();
            }
        }

        /// <summary>
        /// Does not refresh the preview; the count is read only when printing.
        /// </summary>
        public int? SequenceCount
        {
            get { return sequenceCount; }
            set
            {
                sequenceCount = value;
                OnPropertyChanged(nameof(SequenceCount));
            }
        }

        public int EmployeeSelector
        {
            get { return employeeSelector; }
            set
            {
                employeeSelector = value;
                // Looks the employee up in the list loaded by LoadAsync. An id with no match sets
                // Employee to null, which clears the preview and disables printing.
                Employee = employees.FirstOrDefault(a => a.EmployeeId == value);
                OnPropertyChanged(nameof(Employee));
            }
        }

        public EmployeeSummary Employee
        {
            get { return employee; }
            set
            {
                employee = value;
                OnPropertyChanged(nameof(Employee));
                setDisplay();
                raise();
            }
        }

        /// <summary>
        /// Encoded text for the tag at the current start number, or null when no start is set.
        /// </summary>
        public string? BarcodeText
        {
            get
            {
                if (sequenceStart is null)
                {
                    return null;
                }

                return encoder.EncodeWithStartAndStop(getBarcode(sequenceStart.Value));
            }
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged(nameof(Caption));
                Preview.Caption = caption;
            }
        }

        public BarcodePreviewViewModel Preview { get; private set; }

        public DelegateCommand ChoosePrinterCommand { get; private set; }

        public DelegateCommand PrintCommand { get; private set; }

        /// <summary>
        /// Uses an 80 x 80 mm page by default and switches to the chosen printer's page size when a
        /// queue is available.
        /// </summary>
        private async void ExecuteChoosePrinter()
        {
            await regularPrinter.ChoosePrinter();
            var queue = await regularPrinter.GetQueue(false);
            var pageSize = WpfUnits.MmToDots(new Size(80, 80));
            if (queue != null)
            {
                pageSize = regularPrinter.GetPageSizeDots(queue, pageSize);
            }
            Preview.Layout.SetPageSize(pageSize);
        }

        private async void ExecutePrint()
        {
            var (seq, count, empId) = readInput();

            // Returns before setting the busy flag when no queue is obtained, so nothing needs
            // resetting.
            var queue = await regularPrinter.GetQueue(true);
            if (queue is null) return;

            var items = new List<(string, string)>();

            // set the printing flag
            isLoading = true;
            PrintCommand.RaiseCanExecuteChanged();

            try
            {
                // Each tag uses the number after the previous one, and the counter wraps to 0 once
                // it reaches this limit. For example, start 100 and count 3 print 101, 102 and
                // 103, while start limit-1 and count 2 print 0 and 1.
                var limit = 14776336;
                var lastSeq = SequenceStart!.Value;
                for (int i = 0; i < SequenceCount!; i++)
                {
                    lastSeq++;
                    if (lastSeq >= limit)
                        lastSeq = 0;

                    var sc = getBarcode(lastSeq)!;
                    // Each label's caption carries the employee id and that label's own sequence
                    // number.
                    items.Add((encoder.EncodeWithStartAndStop(sc), getCaption(lastSeq, Employee.EmployeeId)));
                }

                var p = Preview.Layout;
                var generator = new ShortBarcodeGenerator(items, p.ScaleXDouble, p.ScaleYDouble, Preview.CaptionSizeDouble,
                    p.PaddingThickness, p.Rotation, p.OffsetX, p.OffsetY, Preview.BarcodeFontFamily);
                regularPrinter.Print(generator, queue, Preview.Layout.MarginThickness, Preview.Layout.PageSize);

                // Going through the setter moves the preview to the last printed tag. Saving it
                // means the next print, even in a later session, starts after it.
                SequenceStart = lastSeq;
                localUserConfig.Set(WorkerTagSequenceKey, lastSeq);
                await localUserConfig.Save();
            }
            catch (Exception ex)
            {
                // Any failure in building, printing or saving is shown in a message box. Because
                // the save comes after Print, a failed print leaves the stored sequence unchanged.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // reset the printing flag
                isLoading = false;
                PrintCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Printing is blocked while loading or printing, when no employee is selected, or when the
        /// start number is null.
        /// </summary>
        private bool CanPrint()
        {
            if (isLoading)
            {
                return false;
            }

            if (Employee is null)
            {
                return false;
            }

            if (sequenceStart is null)
            {
                return false;
            }

            return sequenceStart is not null;
        }

        /// <summary>
        /// The employee list must be loaded before EmployeeSelector is used, because the selector
        /// searches it.
        /// </summary>
        public async Task LoadAsync()
        {
            isLoading = true;
            raise();

            this.employees = await employeeQuery.GetAllAsync();
            var seq = localUserConfig.GetInt32(WorkerTagSequenceKey);
            // A missing stored value starts the sequence at 0. Setting it through the property
            // also refreshes the preview.
            this.SequenceStart = seq ?? 0;

            isLoading = false;
            hasLoaded = true;
            raise();

            var queue = await regularPrinter.GetQueue(false);
            var pageSize = WpfUnits.MmToDots(new Size(80, 80));
            if (queue != null)
            {
                pageSize = regularPrinter.GetPageSizeDots(queue, pageSize);
            }

            // Page size is set the same way as in ExecuteChoosePrinter but without prompting, so
            // the preview matches the current default printer.
            Preview.Layout.SetPageSize(pageSize);
        }

        /// <summary>
        /// With no employee the preview content is cleared and the caption shows id 0.
        /// </summary>
        private void setDisplay()
        {
            var (start, count, empId) = readInput();
            var s = getBarcode(start);
            if (s is not null)
            {
                Preview.Content = s.Value;
            }
            else
            {
                Preview.Content = null;
            }

            Caption = getCaption(start, Employee?.EmployeeId);
        }

        private (int seqStart, int seqCount, int? empId) readInput()
        {
            // A null start reads as 1 and a null count as 1.
            var seq = this.SequenceStart ?? 1;
            var seqCount = this.SequenceCount ?? 1;

            var empId = Employee?.EmployeeId;
            return (seq, seqCount, empId);
        }

        /// <summary>
        /// For example, employee 1024 with sequence 100 gives "id:1024, seq:100".
        /// </summary>
        string getCaption(int seq, int? employeeId)
        {
            return $"id:{employeeId ?? 0}, seq:{seq}";
        }

        /// <summary>
        /// Returns null when no employee is selected. Otherwise the tag combines the employee id
        /// with the given sequence number.
        /// </summary>
        private Scancode getBarcode(int seq)
        {
            if (Employee is null)
            {
                return null;
            }

            var wt = new WorkerTag(Employee.EmployeeId, seq);

            return wt.GetBarcode();
        }

        /// <summary>
        /// Refreshes every binding that depends on the loading flag or the selected employee, and
        /// re-evaluates CanPrint.
        /// </summary>
        void raise()
        {
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(Caption));
            OnPropertyChanged(nameof(BarcodeText));
            PrintCommand.RaiseCanExecuteChanged();
        }
    }
}
