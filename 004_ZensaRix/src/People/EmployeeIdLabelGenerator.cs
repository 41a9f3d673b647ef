/*
 * Turns employee card view models into printable pages for a printing component that reads
 * PageCount and then asks GetPage for each index. The card style decides how many pages each card
 * takes and which WPF control draws it. The two fold styles spend two pages on each card. Scale,
 * rotation, offset and padding are stored once and applied to every page through
 * IdCardTool.GetPage.
 */
namespace ZensaRix.People;
using System.Collections.Generic;
using Yummy.Employees;
using ZensaRix.Printing;

public class EmployeeIdLabelGenerator : IPrintControlGenerator
{
    public const string IDCardPrinterKey = "IDCardPrinter";

    /// <summary>
    /// In a fold style each card takes two pages, so three cards in LandscapeFold give six pages.
    /// </summary>
    public int PageCount
    {
        get
        {
            if (style == IdCardStyle.PortraitFold || style == IdCardStyle.LandscapeFold)
                return data.Count() * 2;
            else
                return data.Count();
        }

    }          

    private readonly EmployeeCardVM[] data;
    private double scaleX;
    private double scaleY;
    private double rotation;
    private double offsetX;
    private double offsetY;
    private System.Windows.Thickness padding;
    private IdCardStyle style;

    public EmployeeIdLabelGenerator(IEnumerable<EmployeeCardVM> data, IdCardStyle style, double scaleX, double scaleY,
        System.Windows.Thickness padding, double rotation, double offsetX, double offsetY)
    {
        // Copies the input into an array, so GetPage can index it and the page order stays fixed.
        this.data = data.ToArray();
        this.style = style;
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
        this.rotation = rotation;
        this.padding = padding;
    }
    public System.Windows.UIElement GetPage(int pageNumber)
    {
        var card = pageNumber;
        // In fold styles, pages 4 and 5 both map to card 2. In LandscapeFold, odd pages use
        // IdCardLandscape1 and even pages use IdCardLandscape2.
        if (style == IdCardStyle.PortraitFold || style == IdCardStyle.LandscapeFold)
            card = pageNumber / 2;

        var inCard = data[card];
        System.Windows.Controls.UserControl? userControl = null;
        if (style == IdCardStyle.SquareFold)
            userControl = new IdCardSquareFold();
        else if (style == IdCardStyle.HardPassport)
            userControl = new WorkerPassportCR80();
        else if (style == IdCardStyle.HardPortrait)
            userControl = new EmployeeIdCardCR80();
        else if (style == IdCardStyle.Landscape)
            userControl = new IdCardLandscape2();
        else if (style == IdCardStyle.LandscapeFold && pageNumber % 2 == 1)
            userControl = new IdCardLandscape1();
        else if (style == IdCardStyle.LandscapeFold && pageNumber % 2 == 0)
            userControl = new IdCardLandscape2();
        else
            userControl = new IdCardSquareFold();
        userControl.Padding = padding;

        return IdCardTool.GetPage(inCard, userControl, scaleX, scaleY, rotation, offsetX, offsetY, null);
    }
}
