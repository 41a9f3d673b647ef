/*
 * Fills WPF card templates with one employee's data and sends cards to the configured ID card
 * printer. GetPage looks up named elements in whichever card control it is given, and sets
 * transforms, barcodes, names, ids, photo and logo on those that exist. It shapes the layout by
 * whether the employee has a worker id. PrintBestFit picks a card style from the printer's page
 * shape, while Print uses a style chosen by the caller; both hand an EmployeeIdLabelGenerator to
 * RegularPrinter.
 */
namespace ZensaRix.People;

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Yummy.App;
using Yummy.Employees;
using Yummy.Types;
using ZensaRix.Printing;
using ZensaRix.Utils;

/// <summary>
/// Class for handling the printing of ID Cards
/// </summary>
public class IdCardTool
{
    /// <summary>
    /// Passed to RegularPrinter as the key that selects the printer used for ID cards.
    /// </summary>
    public const string IDCardPrinterKey = "IDCardPrinter";
    /// <summary>
    /// These are the element names GetPage looks up with FindName in the card XAML; a name changed
    /// on only one side leaves that element silently unfilled. FarmNameXamlElementName and
    /// FarmNameTextBlockName share one value, and GetPage fills that element whether it is a Run or
    /// a TextBlock.
    /// </summary>
    public const string ScaleTransformXamlElementName = "scaleTransform";
    public const string RotateTransformXamlElementName = "rotateTransform";
    public const string TranslateTransformXamlElementName = "translateTransform";
    public const string RecruiterXamlElementName = "recruiter";
    public const string ContractorXamlElementName = "contractor";
    public const string EmployerXamlElementName = "employer";
    public const string FarmNameXamlElementName = "farmName";
    public const string FarmNameAreaXamlElementName = "farmNameArea";
    public const string EmployeeId1XamlElementName = "employeeId1";
    public const string EmployeeName1XamlElementName = "employeeName1";
    public const string EmployeeId2XamlElementName = "employeeId2";
    public const string EmployeeName2XamlElementName = "employeeName2";
    public const string FarmName2XamlElementName = "farmName2";
    public const string WorkerHostIdPanelXamlElementName = "workerHostIdPanel";
    public const string PhotoSideDetailsRowXamlElementName = "photoSideDetailsRow";
    public const string PhotoSideFillerRowXamlElementName = "photoSideFillerRow";
    public const string BarcodeContent1XamlElementName = "barcodeContent1";
    public const string BarcodeContent2XamlElementName = "barcodeContent2";
    public const string EmployerTextBlockName = "employerName";
    public const string FarmNameTextBlockName = "farmName";
    public const string EmployeeIdTextBlockName = "employeeId";
    public const string EmployeeNameTextBlockName = "employeeName";
    public const string EmployeeShortName = "employeeShortName";
    public const string EmployeeFullName = "employeeFullName";
    public const string BarcodeContentTextBlockName = "barcodeContent";
    public const string PhotoXamlElementName = "mugshot";
    public const string LogoBannerXamlElementName = "logobanner";
    public const string WorkerCodeTextBlockName = "wCode";
    public const string IdPanelName = "idPanel";


    public static byte[]? logoBannerBytes;

    /// <summary>
    /// Clears existing children first, so refilling the same panel does not duplicate entries. It
    /// then adds one bold, centred, 90-wide block per farm id, showing the short code (or the farm
    /// code when the short code is null), a colon, and the employee id.
    /// </summary>
    private static void FillFarmIdPanel(WrapPanel idpanel, EmployeeCardVM vm)
    {
        idpanel.Children.Clear();

        foreach (var fid in vm.FarmIds)
        {
            var tb = new TextBlock
            {
                Text = $"{fid.FarmShortCode ?? fid.FarmCode}:{fid.EmployeeId}",
                FontSize = 12,   // 9pt equivalent
                FontWeight = FontWeights.Bold,
                Width = 90,
                TextAlignment = TextAlignment.Center
            };
            idpanel.Children.Add(tb);
        }
    }

    /// <summary>
    /// Build the ID Card XAML and substitute the Person data
    /// </summary>
    /// <param name="vm"></param>
    /// <returns></returns>
    public static UIElement GetPage(EmployeeCardVM vm, UserControl card,
        double scaleX, double scaleY, double rotation, double offsetX, double offsetY,
        Yummy.Hardware.IBarcode1DEncoder? encoder = null
    )
    {
        // Code 128B is used when no encoder is supplied.
        encoder ??= new Yummy.Hardware.Code128BEncoder();
        // Every lookup is optional: templates differ in which named elements they contain, so each
        // branch runs only when FindName returns an element of the expected type. The same control
        // that was passed in is returned, with whatever elements were found filled in.
        try
        {
            // The transforms let the caller scale the card, rotate it by the given degrees and
            // shift it by offsetX/offsetY without changing the template.
            if (card.FindName(ScaleTransformXamlElementName) is ScaleTransform scale)
            {
                scale.ScaleX = scaleX;
                scale.ScaleY = scaleY;
            }
            if (card.FindName(RotateTransformXamlElementName) is RotateTransform rot)
                rot.Angle = rotation;

            if (card.FindName(TranslateTransformXamlElementName) is TranslateTransform trans)
            {
                trans.X = offsetX;
                trans.Y = offsetY;
            }

            // Each barcode element has its inlines cleared before the encoded scancode is added,
            // so calling GetPage again on the same card replaces the barcode rather than appending
            // to it.
            if (card.FindName(BarcodeContent1XamlElementName) is TextBlock barcodecontent1)
            {
                var scancode = GetIdCardScancode(vm);
                barcodecontent1.Inlines.Clear();
                barcodecontent1.Inlines.Add(encoder.EncodeWithStartAndStop(scancode));
            }

            if (card.FindName(BarcodeContent2XamlElementName) is TextBlock barcodecontent2)
            {
                var scancode = GetIdCardScancode(vm);
                barcodecontent2.Inlines.Clear();
                barcodecontent2.Inlines.Add(encoder.EncodeWithStartAndStop(scancode));
            }

            // A worker id switches the card to worker mode: the farm name area and the numbered
            // employee id lines collapse, the photo-side rows swap their sizing, and the host id
            // panel is shown.
            var hasWorkerId = vm.WorkerId.HasValue;

            if (card.FindName(ContractorXamlElementName) is Run contractor)
                contractor.Text = vm.ContractorName;

            if (card.FindName(FarmNameAreaXamlElementName) is TextBlock farmNameArea)
                farmNameArea.Visibility = hasWorkerId ? Visibility.Collapsed : Visibility.Visible;

            // hard-copy FarmName (Run inside farmNameArea)
            if (card.FindName(FarmNameXamlElementName) is Run farmName)
                farmName.Text = vm.FarmName;

            // foldable panel FarmName
            if (card.FindName(FarmName2XamlElementName) is TextBlock farmName2)
                farmName2.Text = vm.FarmName;

            if (card.FindName(EmployeeId1XamlElementName) is TextBlock employeeId1)
            {
                employeeId1.Text = hasWorkerId ? string.Empty : GetIdCardDisplay(vm);
                employeeId1.Visibility = hasWorkerId ? Visibility.Collapsed : Visibility.Visible;
            }

            if (card.FindName(EmployeeName1XamlElementName) is TextBlock employeeName1)
                employeeName1.Text = GetFoldDisplayName(vm);

            if (card.FindName(EmployeeId2XamlElementName) is TextBlock employeeId2)
            {
                employeeId2.Text = hasWorkerId ? string.Empty : GetIdCardDisplay(vm);
                employeeId2.Visibility = hasWorkerId ? Visibility.Collapsed : Visibility.Visible;
            }

            if (card.FindName(EmployeeName2XamlElementName) is TextBlock employeeName2)
                employeeName2.Text = GetFoldDisplayName(vm);

            // With a worker id, the details row sizes to its content and the filler row takes the
            // remaining space. Without one, the details row takes all the remaining space and the
            // filler row has zero height.
            if (card.FindName(PhotoSideDetailsRowXamlElementName) is RowDefinition detailsRow)
                detailsRow.Height = hasWorkerId ? GridLength.Auto : new GridLength(1, GridUnitType.Star);

            if (card.FindName(PhotoSideFillerRowXamlElementName) is RowDefinition fillerRow)
                fillerRow.Height = hasWorkerId ? new GridLength(1, GridUnitType.Star) : new GridLength(0);

            // The panel is filled even when it is collapsed.
            if (card.FindName(WorkerHostIdPanelXamlElementName) is WrapPanel workerIdPanel)
            {
                workerIdPanel.Visibility = hasWorkerId ? Visibility.Visible : Visibility.Collapsed;
                FillFarmIdPanel(workerIdPanel, vm);
            }

            // Load Data from VM into the User Control
            if (card.FindName(BarcodeContentTextBlockName) is TextBlock barcodecontent)
            {
                var scancode = GetIdCardScancode(vm);
                barcodecontent.Inlines.Clear();
                barcodecontent.Inlines.Add(encoder.EncodeWithStartAndStop(scancode));
            }
            // Generic element names used by other templates. Unlike employeeId1/2, employeeId is
            // never hidden here; it shows the worker code when a worker id exists.
            if (card.FindName(EmployerTextBlockName) is TextBlock EmployerName)
            {
                EmployerName.Text = vm.EmployerName;
            }
            if (card.FindName(FarmNameTextBlockName) is TextBlock FarmName)
            {
                FarmName.Text = vm.FarmName;
            }

            if (card.FindName(EmployeeIdTextBlockName) is TextBlock EmployeeId)
            {
                EmployeeId.Text = GetIdCardDisplay(vm);
            }
            if (card.FindName(EmployeeNameTextBlockName) is TextBlock EmployeeName)
            {
                EmployeeName.Text = vm.DisplayName;
            }
            if (card.FindName(EmployeeShortName) is TextBlock employeeShortName)
            {
                employeeShortName.Text = vm.ShortName;
            }
            if (card.FindName(EmployeeFullName) is TextBlock employeeFullName)
            {
                // Joined with a single space, so a missing first or last name leaves a leading or
                // trailing space.
                employeeFullName.Text = vm.FirstName + " " + vm.LastName;
            }
            if (card.FindName(WorkerCodeTextBlockName) is TextBlock WorkerCode)
            {
                WorkerCode.Text = "wCode: " + vm.WorkerCode;
            }

            if (card.FindName(IdPanelName) is WrapPanel IdPanel)
            {
                FillFarmIdPanel(IdPanel, vm);
            }

            // Both branches use UniformToFill with clipping, so photos of any aspect ratio are
            // cropped to the frame rather than distorted or spilling past it.
            if (card.FindName(PhotoXamlElementName) is Image PhotoImage)
            {
                // Use the employee's photo
                if (vm.IdCardImage != null)
                {
                    PhotoImage.Source = vm.IdCardImage as BitmapImage;
                    PhotoImage.Stretch = Stretch.UniformToFill;
                    PhotoImage.ClipToBounds = true;
                }
                else
                {
                    // Fallback to random image if no photo exists
                    PhotoImage.Source = GetRandomImageSource();
                    PhotoImage.Stretch = Stretch.UniformToFill;
                    PhotoImage.ClipToBounds = true;
                }

            }
            // Uniform keeps the whole logo visible at its own aspect ratio.
            if (card.FindName(LogoBannerXamlElementName) is Image LogoBannerImage)
            {
                LogoBannerImage.Source = GetLogoBitmap();
                LogoBannerImage.Stretch = Stretch.Uniform;
            }

        }
        catch (Exception)
        {
        }
        return card;
    }

    /// <summary>
    /// A worker id encodes the worker code; otherwise the employee id is padded to four digits,
    /// e.g. 7 becomes "0007" and a missing id becomes "0000". This matches
    /// IdCardPrintItem.BarcodeValue but chooses by WorkerId rather than by an encoding.
    /// </summary>
    private static Yummy.Hardware.Scancode GetIdCardScancode(EmployeeCardVM vm) =>
        vm.WorkerId.HasValue
            ? new Yummy.Hardware.Scancode(Yummy.Hardware.BarcodeType.WorkerId, vm.WorkerCode)
            : new Yummy.Hardware.Scancode(
                Yummy.Hardware.BarcodeType.EmployeeId,
                vm.EmployeeId.GetValueOrDefault().ToString("0000")
            );

    /// <summary>
    /// Uses the worker code when a worker id exists, otherwise the view model's IdDisplay.
    /// </summary>
    private static string GetIdCardDisplay(EmployeeCardVM vm) => vm.WorkerId.HasValue
        ? vm.WorkerCode
        : vm.IdDisplay;

    /// <summary>
    /// When the first name and known-as name match, the full first and last name is shown. For
    /// example, FirstName "Ana", KnownAs " ana " and LastName "Silva" gives "Ana Silva". If the
    /// names differ, or the joined name is blank, DisplayName is used; two null names compare equal
    /// but join to an empty string.
    /// </summary>
    private static string GetFoldDisplayName(EmployeeCardVM vm)
    {
        if (NamesMatch(vm.FirstName, vm.KnownAs))
        {
            var fullName = $"{vm.FirstName} {vm.LastName}".Trim();
            if (!string.IsNullOrWhiteSpace(fullName)) return fullName;
        }

        return vm.DisplayName;
    }

    /// <summary>
    /// Trims both sides and compares case-insensitively in the current culture; two nulls are
    /// equal, while null and any text are not.
    /// </summary>
    private static bool NamesMatch(string? left, string? right) =>
        string.Equals(left?.Trim(), right?.Trim(), StringComparison.CurrentCultureIgnoreCase);

    /// <summary>
    /// Gets the Logo Banner Bitmap
    /// </summary>
    /// <returns></returns>
    public static BitmapImage GetLogoBitmap()
    {
        // Using a BitmapImage is the most reliable way to load XAML assets
        BitmapImage bmp = new BitmapImage();
        // UriSource must be set between BeginInit and EndInit. The image comes from the
        // application's packaged resources, and a new bitmap is built on every call.
        bmp.BeginInit();
        // This uri matches the Build Action "Resource" and Folder "Images"
        bmp.UriSource = new Uri("pack://application:,,,/FMS;component/Assets/Images/logo-banner.png");
        bmp.EndInit();
        return bmp;
    }


    /// <summary>
    /// Creates a placeholder image filled with random pixels
    /// </summary>
    /// <returns></returns>
    public static BitmapSource GetRandomImageSource()
    {
        // 1. Pixel format + geometry
        PixelFormat pixelFormat = PixelFormats.Bgr32;
        int width = 150;
        int height = 90;

        // Bgr32 has 32 bits per pixel, so bytesPerPixel is (32+7)/8 = 4, the stride is 150*4 = 600
        // bytes and the buffer is 600*90 = 54000 bytes.
        int bytesPerPixel = (pixelFormat.BitsPerPixel + 7) / 8;
        int stride = width * bytesPerPixel;

        // 2. Allocate buffer
        byte[] pixels = new byte[stride * height];

        // 3. Fill with random values
        var rng = new Random();
        // A new Random on each call gives different noise each time. The fourth byte of each Bgr32
        // pixel is filled too, but that byte is not displayed.
        rng.NextBytes(pixels);

        // 4. Create BitmapSource
        BitmapSource bitmap = BitmapSource.Create(
            width,
            height,
            96,
            96,
            pixelFormat,
            null,        // no palette
            pixels,
            stride
        );

        return bitmap;
    }

    /// <summary>
    /// Create the EmployeeIdLabelGenerator class with default values and print
    /// </summary>
    /// <param name="employeeVM"></param>
    /// <param name="farmApp"></param>
    /// <returns></returns>
    public static async Task<ResultMessage> PrintBestFit(EmployeeCardVM employeeVM, FarmAppSettings farmApp, bool rotate90)
    {
        // Starts as square fold; the page-size checks below may replace it.
        var style = IdCardStyle.SquareFold;
        var rotation = rotate90 ? 90.0 : 0.0;
        var scaleX = 1.0;
        var scaleY = 1.0;        

        var print = new RegularPrinter(IDCardPrinterKey, farmApp.LocalConfig, farmApp.Logger);
        var queue = await print.GetQueue(true);

        // check boundaries
        var PageSize = print.GetPageSizeDots(queue, new Size(300, 300));
        var is80x80 = false;
        // A page larger than 150 mm in both directions, such as an A4 sheet, is treated as holding
        // one 80 by 80 mm square fold card, printed with 25 units of padding.
        if (PageSize.Height > WpfUnits.MmToDots(150) && PageSize.Width > WpfUnits.MmToDots(150))
        {
            PageSize = new Size(WpfUnits.MmToDots(80), WpfUnits.MmToDots(80));
            is80x80 = true;
            style = IdCardStyle.SquareFold;
        }
        else
        {
            // Otherwise the width-to-height ratio picks the style. A ratio strictly between 0.82
            // and 1.18 gives square fold (a 100 by 100 mm page gives 1). A lower ratio gives
            // portrait (54 by 86 mm gives about 0.63), and a higher one gives landscape fold (86
            // by 54 mm gives about 1.59).
            var ratio = PageSize.Width / PageSize.Height;
            if (ratio > 0.82 && ratio < 1.18)
            {
                style = IdCardStyle.SquareFold;
            }
            else if (ratio < 1)
            {
                style = IdCardStyle.HardPortrait;
            }
            else if (ratio > 1)
            {
                style = IdCardStyle.LandscapeFold;
            }
        }

        // Portrait cards switch to the passport template for employees with a worker id; every
        // other style is kept as chosen.
        if (style == IdCardStyle.HardPortrait)
        {
            if (employeeVM.WorkerId != null)
            {
                style = IdCardStyle.HardPassport;
            }
        }

        // One employee, unit scale, zero margin and no offsets; only the rotation comes from the
        // caller.
        var generator = new EmployeeIdLabelGenerator(new[] { employeeVM }, style, scaleX, scaleY, new Thickness(WpfUnits.MmToDots(0)), rotation, 0, 0);

        var padding = is80x80 ? new Thickness(25) : new Thickness(0);

        // ResultMessage.EmptySuccess is returned after Print is called; nothing from the print
        // call is inspected.
        print.Print(generator, queue, padding, PageSize);

        return ResultMessage.EmptySuccess;
    }

    /// <summary>
    /// Create the EmployeeIdLabelGenerator class with default values and print
    /// </summary>
    /// <param name="employeeVM"></param>
    /// <param name="farmApp"></param>
    /// <returns></returns>
    public static async Task<ResultMessage> Print(EmployeeCardVM employeeVM, IdCardStyle style, FarmAppSettings farmApp,
        bool rotate90
    )
    {
        // Same setup as PrintBestFit, except the caller's style is used as given and the printer's
        // page size is passed through without the 80 mm substitution, so the padding stays zero.
        var rotation = rotate90 ? 90.0 : 0.0;
        var scaleX = 1.0;
        var scaleY = 1.0;
        bool is80x80 = false;

        var print = new RegularPrinter(IDCardPrinterKey, farmApp.LocalConfig, farmApp.Logger);
        var queue = await print.GetQueue(true);

        // check boundaries
        var PageSize = print.GetPageSizeDots(queue, new Size(300, 300));

        var generator = new EmployeeIdLabelGenerator(new[] { employeeVM }, style, scaleX, scaleY, new Thickness(WpfUnits.MmToDots(0)), rotation, 0, 0);

        var padding = is80x80 ? new Thickness(25) : new Thickness(0);

        print.Print(generator, queue, padding, PageSize);

        return ResultMessage.EmptySuccess;
    }

}
