/*
 * Turns a prepared IdCardPrintJob into printable card pages. For each page it picks an item and
 * builds the template that IdCardPrintPlanner.ToWpfStyle chooses from the job layout and the
 * item's encoding. It then applies the padding and lets IdCardTool.GetPage fill the card with the
 * employee's data and the stored scale, rotation and offsets.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.People;

/// <summary>
/// WPF preview/printer for ID card print jobs.
/// This class only converts an already prepared immutable print job into card pages.
/// </summary>
public sealed class IdCardWpfPreviewGenerator : Printing.IPrintControlGenerator
{
    private readonly IdCardPrintJob job;
    private readonly double scaleX;
    private readonly double scaleY;
    private readonly double rotation;
    private readonly double offsetX;
    private readonly double offsetY;
    private readonly Thickness padding;

    public IdCardWpfPreviewGenerator(
        IdCardPrintJob job,
        double scaleX = 1,
        double scaleY = 1,
        Thickness? padding = null,
        double rotation = 0,
        double offsetX = 0,
        double offsetY = 0)
    {
        this.job = job ?? throw new ArgumentNullException(nameof(job));
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.padding = padding ?? new Thickness(0);
        this.rotation = rotation;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
    }

    /// <summary>
    /// Copies repeat the whole item list; for example, 2 items and 3 copies give 6 pages.
    /// </summary>
    public int PageCount => job.Items.Count * job.Copies;

    public UIElement GetPage(int pageNumber)
    {
        // The modulo cycles through the items, so pages 0 to 5 in that example print items
        // 0,1,0,1,0,1. A fresh control is built for every page.
        var item = job.Items[pageNumber % job.Items.Count];
        var card = CreateCard(item);
        card.Padding = padding;

        return IdCardTool.GetPage(
            item.Employee,
            card,
            scaleX,
            scaleY,
            rotation,
            offsetX,
            offsetY);
    }

    private UserControl CreateCard(IdCardPrintItem item)
    {
        var wpfStyle = IdCardPrintPlanner.ToWpfStyle(job.Layout, item.Encoding);

        // Both landscape styles share IdCardLandscape2. Any other style, including square fold,
        // uses IdCardSquareFold.
        return wpfStyle switch
        {
            IdCardStyle.HardPassport => new WorkerPassportCR80(),
            IdCardStyle.HardPortrait => new EmployeeIdCardCR80(),
            IdCardStyle.Landscape => new IdCardLandscape2(),
            IdCardStyle.LandscapeFold => new IdCardLandscape2(),
            _ => new IdCardSquareFold(),
        };
    }
}
