// Stand-in for the outside library SvgLib (not served by any registry): the SVG document calls that
// 010's SouthBarcode makes, written with System.Xml.Linq. Only the members its callers use.
using System.Globalization;
using System.Xml.Linq;

namespace SvgLib;

public sealed class SvgViewBox
{
    public double Top { get; set; }
    public double Left { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
}

public sealed class SvgRect
{
    private readonly XElement element;

    internal SvgRect(XElement element) => this.element = element;

    public double X { set => Set("x", value); }
    public double Y { set => Set("y", value); }
    public double Width { set => Set("width", value); }
    public double Height { set => Set("height", value); }

    private void Set(string name, double value) => element.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
}

public sealed class SvgDocument
{
    private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";
    private readonly XElement root = new(Svg + "svg");

    private SvgDocument() { }

    public static SvgDocument Create() => new();

    public double Width { set => Set("width", value); }
    public double Height { set => Set("height", value); }
    public string Fill { set => root.SetAttributeValue("fill", value); }

    public SvgViewBox ViewBox
    {
        set => root.SetAttributeValue("viewBox", string.Join(" ", new[] { value.Left, value.Top, value.Width, value.Height }.Select(v => v.ToString(CultureInfo.InvariantCulture))));
    }

    public SvgRect AddRect()
    {
        var rect = new XElement(Svg + "rect");
        root.Add(rect);
        return new SvgRect(rect);
    }

    /// <summary>Writes the svg element alone (UTF-8, no byte order mark, no XML declaration), so that the
    /// text can stand inside another document, such as a label's XSL-FO.</summary>
    public void Save(Stream stream)
    {
        using var writer = System.Xml.XmlWriter.Create(stream, new System.Xml.XmlWriterSettings
        {
            Encoding = new System.Text.UTF8Encoding(false),
            OmitXmlDeclaration = true
        });
        root.Save(writer);
    }

    private void Set(string name, double value) => root.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
}
