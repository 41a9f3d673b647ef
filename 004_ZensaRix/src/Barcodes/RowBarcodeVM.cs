/*
 * Backs a screen that prints linear row barcodes for one field across a range of rows. Every text
 * input is kept as a string, and each setter calls setDisplay. setDisplay runs readInput to parse
 * all inputs with fallbacks, then updates the preview label, caption and numeric values, and fits
 * the preview page box into 290 by 100. Printing runs readInput again, builds one label and
 * caption for each row from RowFrom to RowTo inclusive, and hands them to a ShortBarcodeGenerator
 * for the printer. LoadAsync fills the field list from the local query and takes the page size
 * from the current print queue; choosing a printer updates that size the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Prism.Commands;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Hardware;
using Yummy.Types;
using ZensaRix.Printing;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes;

public class RowBarcodeVM : BindableBase, IBarcodeModule
{
    private const double uiWidth = 290.0;
    private const double uiHeight = 100.0;
    /// <summary>
    /// Set only by LoadAsync, around the field query; IsLoading has no setter.
    /// </summary>
    private bool isLoading;
    private RetroEncoder encoder = new RetroEncoder();

    private string fieldInput;
    private string rowFrom = "1";
    private string rowTo = "1";
    private string scaleX = "1";
    private string scaleY = "1";
    private string captionSize = "12";
    private string sMargin = "0 0 0 0";
    private string spageWidth = "80";
    private string spageHeight = "80";
    private string title;
    private string caption;
    private string content;
    /// <summary>
    /// Preview page box in WPF units, replaced by setPageDimensionsMm; both dimensions start at
    /// uiWidth.
    /// </summary>
    private double pageWidth = uiWidth;
    private double pageHeight = uiWidth;
    private BarcodeType btype = BarcodeType.FieldRow;
    private readonly RegularPrinter regularPrinter;
    private readonly SimpleLocalQuery<FieldSummary, int> fieldQuery;
    private ObservableCollection<FieldSummary> fieldList;

    /// <summary>
    /// Fills in sample values only. No printer, query, field list, commands or Fields are created,
    /// so members that depend on them cannot be used from this instance.
    /// </summary>
    public RowBarcodeVM() {
        // Sample field 5, row 38: Title becomes ROW 38 and the caption FIELD 5. The caption is
        // written to its field directly, so no change event is raised for it.
        var r = new FieldRow(5, 38, 80);
        var label = FieldRow.MakeRowLabel(r.FieldNumber, r.RowNumber);
        Title = $"ROW {r.RowNumber}";
        Content = label.Value;
        this.caption = $"FIELD {r.FieldNumber}";
    }

    /// <summary>
    /// The CurrentChanged handler is attached before MoveCurrentToFirst, so the first current item,
    /// if any, feeds FieldInput; the list is still empty here and LoadAsync fills it.
    /// </summary>
    public RowBarcodeVM(RegularPrinter regularPrinter, SimpleLocalQuery<FieldSummary, int> fieldQuery) {
        this.regularPrinter = regularPrinter;
        this.fieldQuery = fieldQuery;
        PrintCommand = new DelegateCommand(ExecutePrint);
        ChoosePrinterCommand = new DelegateCommand(ExecuteChoosePrinter);
        fieldList = new ObservableCollection<FieldSummary>();
        Fields = new ListCollectionView(fieldList);
        Fields.CurrentChanged += Fields_CurrentChanged;
        Fields.MoveCurrentToFirst();
    }

    /// <summary>
    /// A selected field copies its number into FieldInput, whose setter already runs setDisplay.
    /// setDisplay runs again here so that losing the selection also refreshes the preview from the
    /// last typed field.
    /// </summary>
    private void Fields_CurrentChanged(object? sender, EventArgs e) {
        var fs = Fields.CurrentItem as FieldSummary;
        if (fs != null) {
            FieldInput = fs.FieldNumber.ToString();
        }
        setDisplay();

    }

    /// <summary>
    /// The preview shows only the first row of the range. ScaleXDouble, ScaleYDouble,
    /// CaptionSizeDouble and MarginThickness have silent setters, so their change events are raised
    /// here after all of them are assigned.
    /// </summary>
    private void setDisplay() {
        var input = readInput();
        var label = FieldRow.MakeRowLabel(input.field, input.rowFrom);
        Content = label.Value;
        Caption = $"{input.fieldlabel} ROW {input.rowFrom}";
        ScaleXDouble = input.scaleX;
        ScaleYDouble = input.scaleY;
        CaptionSizeDouble = input.captionSize;
        MarginThickness = input.rest.thick;
        setPageDimensionsMm(input.rest.mm);
        OnPropertyChanged("ScaleXDouble");
        OnPropertyChanged("ScaleYDouble");
        OnPropertyChanged("CaptionSizeDouble");
        OnPropertyChanged("MarginThickness");
    }
    private (int rowFrom, int rowTo, int field, string fieldlabel, double scaleX, double scaleY, double captionSize, (Thickness thick, Size mm) rest) readInput() {
        // Numbers that do not parse fall back to field 1, rows 1 to 1, scales of 1 and a caption
        // size of 1.
        int fn;
        if (!int.TryParse(fieldInput, out fn)) {
            fn = 1;
        }
        int rf;
        if (!int.TryParse(rowFrom, out rf)) {
            rf = 1;
        }
        int rt;
        if (!int.TryParse(rowTo, out rt)) {
            rt = 1;
        }
        double sx;
        if (!double.TryParse(scaleX, out sx)) {
            sx = 1;
        }
        double sy;
        if (!double.TryParse(scaleY, out sy)) {
            sy = 1;
        }
        double cs;
        if (!double.TryParse(captionSize, out cs)) {
            cs = 1;
        }
        // The field label is the display name of the loaded field with this number, or FIELD n
        // when the list holds no such field, for example before LoadAsync has run.
        var finfo = fieldList.FirstOrDefault((a) => { return a.FieldNumber == fn; });
        string fieldlabel;
        if (finfo != null) {
            fieldlabel = finfo.DisplayName;
        }
        else {
            fieldlabel = $"FIELD {fn}";
        }

        Thickness thick;
        double left;
        double right;
        double top;
        double bottom;
        // Margin text is split on spaces and commas with empty pieces dropped, so "2, 3" gives two
        // parts.
        string[] parts = sMargin.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        // One value applies to all sides. Two values are horizontal then vertical, so "2 3" gives
        // left and right 2 and top and bottom 3. Four values are left, top, right, bottom. Any
        // other count gives zero on every side, and a part that does not parse becomes 0.
        if (parts.Length == 1) {
            if (!double.TryParse(parts[0], out left)) {
                left = 0;
            }
            right = top = bottom = left;
        }
        else if (parts.Length == 2) {
            if (!double.TryParse(parts[0], out left)) {
                left = 0;
            }
            right = left;
            if (!double.TryParse(parts[1], out top)) {
                top = 0;
            }
            bottom = top;
        }
        else if (parts.Length == 4) {
            if (!double.TryParse(parts[0], out left)) {
                left = 0;
            }
            if (!double.TryParse(parts[1], out top)) {
                top = 0;
            }
            if (!double.TryParse(parts[2], out right)) {
                right = 0;
            }
            if (!double.TryParse(parts[3], out bottom)) {
                bottom = 0;
            }
        }
        else {
            left = right = top = bottom = 0;
        }
        // Margins are typed in millimetres and converted to dots for the Thickness used by
        // printing and the preview.
        thick = new Thickness(WpfUnits.MmToDots(left), WpfUnits.MmToDots(top), WpfUnits.MmToDots(right), WpfUnits.MmToDots(bottom));

        // page
        double pageWidth;
        // Page size stays in millimetres here; text that does not parse falls back to the number
        // uiWidth for both width and height.
        if (!double.TryParse(spageWidth, out pageWidth)) {
            pageWidth = uiWidth;
        }
        double pageHeight;
        if (!double.TryParse(spageHeight, out pageHeight)) {
            pageHeight = uiWidth;
        }
        Size size = new Size(pageWidth, pageHeight);
        return (rf, rt, fn, fieldlabel, sx, sy, cs, (thick, size));
    }

    /// <summary>
    /// Converts the millimetre page size to dots and fits it in the 290 by 100 box while keeping
    /// its aspect ratio. A page whose dot size is equal in both directions gives ratio 1 and a 100
    /// by 100 preview; one four times wider than high gives 290 by 72.5.
    /// </summary>
    private void setPageDimensionsMm(Size mm) {
        var size = WpfUnits.MmToDots(mm);
        double ratio = size.Width / size.Height;
        double targetRatio = uiWidth / uiHeight;
        if (ratio > targetRatio) {
            PageWidth = uiWidth;
            PageHeight = uiWidth / ratio;
        }
        else {
            PageWidth = uiHeight * ratio;
            PageHeight = uiHeight;
        }
    }
    /// <summary>
    /// Writes the backing fields instead of the text setters so that setDisplay does not run, then
    /// raises the text change events so the inputs show the new size.
    /// </summary>
    private void setPageDimensionsInput(Size mm) {
        spageWidth = mm.Width.ToString();
        spageHeight = mm.Height.ToString();
        OnPropertyChanged("PageWidthText");
        OnPropertyChanged("PageHeightText");
    }

    public bool IsLoading {
        get => isLoading;
    }

    public string FieldInput {
        get => fieldInput;
        set {
            fieldInput = value;
            OnPropertyChanged("FieldInput");
            setDisplay();
        }
    }

    public string RowFrom {
        get => rowFrom;
        set {
            rowFrom = value;
            OnPropertyChanged("RowFrom");
            setDisplay();
        }
    }

    public string RowTo {
        get => rowTo;
        set {
            rowTo = value;
            OnPropertyChanged("RowTo");
            setDisplay();
        }
    }

    public string Name => "Row";
    public string Title {
        get => title;
        set {
            title = value;
            OnPropertyChanged("Title");
        }
    }

    public string Caption {
        get => caption;
        set {
            caption = value;
            OnPropertyChanged("Caption");
        }
    }

    public string Content {
        get => content;
        set {
            content = value;
            OnPropertyChanged("Content");
            OnPropertyChanged("BarcodeText");
        }
    }

    public string ScaleX {
        get => scaleX;
        set {
            scaleX = value;
            OnPropertyChanged("ScaleX");
            setDisplay();
        }
    }

    public string ScaleY {
        get => scaleY;
        set {
            scaleY = value;
            OnPropertyChanged("ScaleY");
            setDisplay();
        }
    }

    public string CaptionSize {
        get => captionSize;
        set {
            captionSize = value;
            OnPropertyChanged("CaptionSize");
            setDisplay();
        }
    }

    public string Margin {
        get => sMargin;
        set {
            sMargin = value;
            OnPropertyChanged("Margin");
            setDisplay();
        }
    }

    public string PageWidthText {
        get => spageWidth;
        set {
            spageWidth = value;
            OnPropertyChanged("PageWidthText");
            setDisplay();
        }
    }

    public string PageHeightText {
        get => spageHeight;
        set {
            spageHeight = value;
            OnPropertyChanged("PageHeightText");
            setDisplay();
        }
    }

    public double ScaleXDouble { get; private set; }
    public double ScaleYDouble { get; private set; }
    public double CaptionSizeDouble { get; private set; }
    public Thickness MarginThickness { get; private set; }

    public double PageWidth {
        get => pageWidth;
        set {
            pageWidth = value;
            OnPropertyChanged("PageWidth");
        }
    }

    public double PageHeight {
        get => pageHeight;
        set {
            pageHeight = value;
            OnPropertyChanged("PageHeight");
        }
    }

    public ListCollectionView Fields { get; private set; }

    public string BarcodeText {
        get {

            var scancode = new Scancode(btype, content);
            return encoder.EncodeWithStartAndStop(scancode);
        }
    }

    public DelegateCommand ChoosePrinterCommand { get; private set; }

    public DelegateCommand PrintCommand { get; private set; }

    private async void ExecuteChoosePrinter() {
        await regularPrinter.ChoosePrinter();

        // When no queue is returned, the page size stays at the 80 by 80 mm default converted to
        // dots. When a queue is returned, GetPageSizeDots supplies the size, with that default
        // passed in as its second argument.
        PrintQueue queue = await regularPrinter.GetQueue(false);
        Size pageSize = WpfUnits.MmToDots(new Size(80.0, 80.0));
        if (queue != null) {
            pageSize = this.regularPrinter.GetPageSizeDots(queue, pageSize, false);
        }
        // The size is converted back to millimetres for both the preview box and the page size
        // inputs; the inputs are written without running setDisplay.
        setPageDimensionsMm(WpfUnits.DotsToMm(pageSize));
        setPageDimensionsInput(WpfUnits.DotsToMm(pageSize));
    }

    /// <summary>
    /// Printing reads the inputs again, so it uses the same parsed values as the preview; if no
    /// queue is returned, it ends without printing.
    /// </summary>
    private async void ExecutePrint() {
        var input = readInput();
        PrintQueue queue = await regularPrinter.GetQueue(true);
        if (queue == null) {
            return;
        }
        Size pageSize = WpfUnits.MmToDots(input.rest.mm);

        List<(string barcodeText, string caption)> codes = new List<(string barcodeText, string caption)>();
        // The range is inclusive: rows 3 to 5 give three pages, with captions such as FIELD 5 ROW
        // 3 when no display name is loaded. If RowTo is below RowFrom, the list is empty.
        for (int r = input.rowFrom; r <= input.rowTo; r++) {
            var label = FieldRow.MakeRowLabel(input.field, r);
            string caption = $"{input.fieldlabel} ROW {r}";
            var text = encoder.EncodeWithStartAndStop(label);
            codes.Add((text, caption));
        }
        // Card padding, rotation and offsets are zero; the margin goes to Print instead, together
        // with the page size in dots.
        var generator = new ShortBarcodeGenerator(codes, input.scaleX, input.scaleY, input.captionSize, new Thickness(), 0, 0, 0);
        this.regularPrinter.Print(generator, queue, input.rest.thick, pageSize);
    }

    private bool CanPrint() {
        return true;
    }

    /// <summary>
    /// IsLoading is true only while the field query runs; the list is cleared and refilled in
    /// place, so the Fields view over it stays valid.
    /// </summary>
    public async Task LoadAsync() {
        isLoading = true;
        raise();

        fieldList.Clear();
        foreach (var f in await this.fieldQuery.GetAllAsync()) {
            fieldList.Add(f);
        }
        isLoading = false;
        raise();

        // Same page size lookup as ExecuteChoosePrinter, but without first asking for a printer.
        var queue = await this.regularPrinter.GetQueue(false);
        Size pageSize = WpfUnits.MmToDots(new Size(80.0, 80.0));
        if (queue != null) {
            pageSize = regularPrinter.GetPageSizeDots(queue, pageSize, false);
        }
        setPageDimensionsMm(WpfUnits.DotsToMm(pageSize));
        setPageDimensionsInput(WpfUnits.DotsToMm(pageSize));
    }

    private void raise() {
        OnPropertyChanged("IsLoading");
    }

}
