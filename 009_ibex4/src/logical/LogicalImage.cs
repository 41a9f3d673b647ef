/*
 * Holds the working model for an image and for one page built from a simple page master.
 * LogicalImage stores pixel data, palette, pixel format, masks and size, both in pixels and in
 * thousandths of a point, for later output as an XObject. FLogicalPage makes a viewport the size
 * of the page and a reference area inset by the page margins and turned by the reference
 * orientation. It then places the four static regions by extent and precedence and insets each
 * body region by its own margins. The steps must run in the order recreateRegions uses, because
 * each reads sizes the one before it set.
 */
namespace ibex4.logical;

using ibex4.collections;
using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.imageloaders;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.masters;
using ibex4.properties;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils;
using ibex4.utils.helpers;
using System;
using System.Linq;

internal class LogicalImage
{
  /// <summary>
  /// Defaults to true, but getInterpolate still reports false whenever a color mask is present.
  /// </summary>
  private bool _interpolate = true;
  public string Alt = string.Empty;
  public ImageType type;
  public bool indexed;
  public bool cmyk;
  public ImageCompression compression;
  public int width;
  public int height;
  public ImageComponents components;
  public ImageBitsPerComponent bits;
  public byte[] paletteColorData;

  /// <summary>
  /// Created on the first addNestedLogicalImage call, so it stays null for images that never get
  /// nested images.
  /// </summary>
  private ExtendedList<object>? _nested_logical_images;
  private XObject? _image_xobject;
  private LogicalImageSMask? _smask;
  private ClipRect? _clippingArea;
  private string? _logicalName;
  private int _width_mps;
  private int _height_mps;
  private string? _fileName;
  private bool _use_transparency_group;
  private byte[]? _data;
  private ImageMask? _colorMask;
  private AlphaMask? _alphaMask;

  /// <summary>
  /// Only the image type is set here; format, size, data and masks are filled in later through the
  /// setters.
  /// </summary>
  public LogicalImage(in ImageType InType)
  {
    type = InType;
  }

  // returns the palette size
  public int getMapSize() => paletteColorData == null
      ? 0
      : paletteColorData.Length / (int)components;

  public void setColorMask(ImageMask mask)
  {
    _colorMask = mask;
  }

  public void setAlphaMask(AlphaMask mask)
  {
    _alphaMask = mask;
  }

  public bool hasColorMask() => _colorMask != null;

  public bool getHasAlphaMask() => _alphaMask != null;

  public ImageMask? getColorMask() => _colorMask;

  public AlphaMask? getAlphaMask() => _alphaMask;

  /// <summary>
  /// A color mask turns interpolation off whatever setInterpolate stored, so clearing the mask
  /// brings the stored value back.
  /// </summary>
  public bool getInterpolate()
  {
    return _interpolate && _colorMask == null;
  }

  public void setInterpolate(bool b)
  {
    _interpolate = b;
  }

  public void setLogicalName(string? s)
  {
    _logicalName = s;
  }

  public string? getLogicalName() => _logicalName;

  public void setData(in byte[] d)
  {
    _data = d;
  }

  public void setFileName(string s) => _fileName = s;

  /// <summary>
  /// Does nothing in this class; being virtual, a subclass can work out the size from the rendering
  /// context and the external graphic.
  /// </summary>
  public virtual void computeDimensions(FRenderingContext rc, FOExternalGraphic word)
  {
  }

  public int getWidthMps() => _width_mps;

  /// <summary>
  /// Stores the pixel count, then turns pixels into inches (pixels / dpi), into 72nds of an inch,
  /// and scales that by 1000. For example, 300 pixels at 150 dpi gives 1000 * 300 * 72 / 150 =
  /// 144000. A dpi of 0 is read as 72 dpi, one pixel per point, so 300 pixels gives 300000.
  /// </summary>
  public void setHeightPixels(int pixels, float dpi)
  {
    height = pixels;

    if (dpi == 0)
    {
      setHeightMps(pixels * 1000);
    }
    else
    {
      setHeightMps((int)(1000 * pixels * 72.0f / dpi));
    }
  }

  public void setHeightPixels(int pixels, double dpi)
      => setHeightPixels(pixels, (float)dpi);

  /// <summary>
  /// Uses the same conversion as setHeightPixels. 600 pixels at 96 dpi gives 1000 * 600 * 72 / 96 =
  /// 450000, and a dpi of 0 gives 600000.
  /// </summary>
  public void setWidthPixels(int pixels, float dpi)
  {
    width = pixels;

    if (dpi == 0)
    {
      setWidthMps(pixels * 1000);
    }
    else
    {
      setWidthMps((int)(1000 * pixels * 72.0f / dpi));
    }
  }

  public void setWidthPixels(int pixels, double dpi)
      => setWidthPixels(pixels, (float)dpi);

  public void setHeightMps(int h) => _height_mps = h;

  public void setWidthMps(int w) => _width_mps = w;

  public byte[]? getData() => _data;

  public void setPixelFormat(in ImageComponents components, in ImageBitsPerComponent bits)
  {
    this.components = components;
    this.bits = bits;
  }

  public int getHeightMps() => _height_mps;

  /// <summary>
  /// Works from the pixel sizes, not the scaled ones. An 800 by 600 image gives about 1.333. A
  /// height of 0 or less returns 0 and avoids a division by zero.
  /// </summary>
  public float getAspectRatio()
  {
    float asp = 0;

    if (height > 0)
    {
      asp = (float)width / (float)height;
    }

    return asp;
  }

  public ClipRect? getClippingArea() => _clippingArea;

  public void setImageClippingArea(ClipRect prop) => _clippingArea = prop;
  public void setSMask(LogicalImageSMask im) => _smask = im;
  public LogicalImageSMask? getSMask() => _smask;

  /// <summary>
  /// An SMask or an alpha mask forces a transparency group whatever was set. The stored flag only
  /// matters when the image has neither. The method is virtual, so a subclass can change this rule.
  /// </summary>
  public virtual bool getUseTransparencyGroup()
  {
    if (_smask != null)
    {
      return true;
    }

    if (getHasAlphaMask())
    {
      return true;
    }

    return _use_transparency_group;
  }

  public void setUseTransparencyGroup(bool value)
  {
    _use_transparency_group = value;
  }

  public XObject? getXObject() => _image_xobject;

  public void setXObject(XObject xo) => _image_xobject = xo;

  /// <summary>
  /// Nested images are appended in call order, and duplicates are kept.
  /// </summary>
  public void addNestedLogicalImage(LogicalImage nested)
  {
    _nested_logical_images ??= [];

    _nested_logical_images.push_back(nested);
  }
}

/// <summary>
/// The flogicalpage class is like the page-sequence in that it is just a collection
/// of other areas. it contains the reference area and viewport areas for the page and uses
/// the page regions.
/// </summary>
internal class FixedLogicalPage : ObjectWithAttributes, AReferenceArea
{
  /// <summary>
  /// Page width and height from the master. setupViewportReferenceAreas fills them and throws if
  /// either is zero or negative.
  /// </summary>
  public NonRotateableArea nonrotateablearea = new();

  public FixedLogicalPage(FRenderingContext rc) : base(rc)
  {
  }
}

internal class FLogicalPage : FixedLogicalPage, IVisitable, IAnObjectWithBorders
{
  /// <summary>
  /// Always true and never changed; getCompressed hands it out as the single setting for all pages.
  /// </summary>
  private static readonly bool _compressed = true;
  public bool bIsFirstPageInPageSequence;
  /// <summary>
  /// Whether the before region spans the full width over the start and end regions. It goes back to
  /// true at the start of each createStaticRegions call, before the template is read.
  /// </summary>
  private bool _before_region_has_precedence = true;
  private bool _after_region_has_precedence = true;
  /// <summary>
  /// Only the body regions. _used_regions also holds every static region that has a template, so
  /// the viewport visit and the content-rectangle and trait passes reach both kinds.
  /// </summary>
  private readonly ExtendedList<object> _body_regions = [];
  private readonly ExtendedList<object> _used_regions = [];
  private int _margin_left;
  private int _margin_right;
  private int _margin_top;
  private int _margin_bottom;
  /// <summary>
  /// Extents of the static regions, read before any region is placed, because each placeRegion
  /// method reads the extents of its neighbours.
  /// </summary>
  private int _extent_before;
  private int _extent_after;
  private int _extent_start;
  private int _extent_end;
  private bool _digitalSignatureEnabled;
  /// <summary>
  /// Keyed by insertion index 0, 1, 2 and so on, since each new annotation takes the current count
  /// as its key.
  /// </summary>
  private ExtendedMap<int, FAnnotation> Annotations = [];
  private PageViewportArea _page_viewport_area;
  private PageReferenceArea _page_reference_area;
  private FORegion? _region_start;
  private RegionEnd? _region_end;
  private FORegion? _region_before;

  private FORegion? _region_after;

  private string? _single_page_master_name;
  private readonly FLogicalPageNum _logical_page_number;
  private readonly FPhysicalPageNum _physicalPageNumber;

  /// <summary>
  /// The reference area is parented to this page, so its properties can resolve against the page.
  /// The page itself hangs under the document.
  /// </summary>
  public FLogicalPage(FRenderingContext rc, FLogicalPageNum logicalPageNumber, FPhysicalPageNum physicalPageNumber) : base(rc)
  {
    setParent(rc.getDocument());
    _page_viewport_area = new PageViewportArea(rc);
    _page_reference_area = new PageReferenceArea(rc);
    _page_reference_area.setParent(this);
    _logical_page_number = logicalPageNumber;
    _physicalPageNumber = physicalPageNumber;
  }

  public static bool getCompressed() => _compressed;

  public FLogicalPageNum getPageNumberLogical() => _logical_page_number;

  public FPhysicalPageNum getPageNumberPhysical() => _physicalPageNumber;

  /// <summary>
  /// Never looks up an existing link; it always adds a new one under the next index and reports
  /// success. For example, with two annotations stored, the link goes in at key 2.
  /// </summary>
  public (bool Success, HyperlinkAnnotation linkInfo) getOrCreateHyperlink(FRenderingContext rc)
  {
    int i = Annotations.Count();

    Annotations[i] = new HyperlinkAnnotation(new FPDFObjectNum(0));

    return (true, (HyperlinkAnnotation)Annotations[i]);
  }

  /// <summary>
  /// Works like getOrCreateHyperlink. It also passes whether PDF/UA output is being made, plus the
  /// word the reference came from, so the annotation can log against it.
  /// </summary>
  public (bool Success, CrossReferenceAnnotation annotation) getOrCreateCrossReference(FRenderingContext rc, WordBase InCreatedFromWord)
  {
    bool createLogging = rc.CreatingPDFUA();

    int i = Annotations.Count();

    Annotations[i] = new CrossReferenceAnnotation(new FPDFObjectNum(0), createLogging, InCreatedFromWord);

    return (true, (CrossReferenceAnnotation)Annotations[i]);
  }

  public ExtendedList<object> getUsedRegions() => _used_regions;

  public ExtendedMap<int, FAnnotation> GetAnnotations() => Annotations;

  public PageReferenceArea getPageReferenceArea() => _page_reference_area;

  public PageViewportArea getPageViewportArea() => _page_viewport_area;

  /// <summary>
  /// The local precedence holds the master's column count, and it is 1 when there is no master.
  /// Static regions are built as limited regions, with a dedicated type for the end region. Body
  /// regions get a column count, and the column gap is read only for more than one column, so a
  /// one-column body never reads COLUMN_GAP. The parent is set before constructChildAreas, so child
  /// areas can resolve against the reference area.
  /// </summary>
  private FORegion createRegion(FRenderingContext rc, bool limited, string name, RegionTemplateInPageMaster master, ERegionType type)
  {
    int precedence = 1;

    if (master != null)
    {
      precedence = master.get(Ids.COLUMN_COUNT).getInteger(master);
    }

    FORegion newRegion = null;
    if (limited == true)
    {
      if (type == ERegionType.End)
      {
        newRegion = new RegionEnd(rc, this, name);
      }
      else
      {
        newRegion = new LimitedRegion(rc, name, type);
      }
    }
    else if (precedence == 1)
    {
      newRegion = new FORegionBody(rc, name, type, 1);
    }
    else
    {
      int gap = master.get(Ids.COLUMN_GAP).getMps(this);

      newRegion = new FORegionBody(rc, name, type, precedence);
      newRegion.setGap(gap);
    }

    newRegion.setParent(getPageReferenceArea());
    newRegion.constructChildAreas(rc);

    return newRegion;
  }

  public FLogicalPage setupViewportReferenceAreas(FOPageSequence ps, FFOSimplePageMaster master)
  {
    // The master name is kept only for the error message getRegion throws when a flow names a
    // region the page lacks.
    _single_page_master_name = master.get(Ids.MASTER_NAME).getString(master);

    int height = master.get(Ids.PAGE_HEIGHT).getMps(this);
    int width = master.get(Ids.PAGE_WIDTH).getMps(this);

    nonrotateablearea.height = height;
    nonrotateablearea.width = width;

    if (nonrotateablearea.height <= 0)
    {
      Logger.getLogger().severe("page height is zero");
      throw new ibex4.exceptions.IbexException("page height is zero");
    }

    if (nonrotateablearea.width <= 0)
    {
      Logger.getLogger().severe("page width is zero");
      throw new ibex4.exceptions.IbexException("page width is zero");
    }

    // The viewport takes the full page size for allocation and content. Its top edge sits at minus
    // the page height, so it covers the page measured down from its top.
    _page_viewport_area.nonrotateablearea.width = nonrotateablearea.width;
    _page_viewport_area.allocation_ipd = nonrotateablearea.width;
    _page_viewport_area.content_ipd = nonrotateablearea.width;

    _page_viewport_area.nonrotateablearea.height = nonrotateablearea.height;
    _page_viewport_area.allocation_block_progression_dimension = nonrotateablearea.height;
    _page_viewport_area.content_block_progression_dimension = nonrotateablearea.height;
    _page_viewport_area.allocation_offset_top_edge = -nonrotateablearea.height;
    _page_viewport_area.allocation_offset_left_edge = 0;

    // margins define the reference area inside the viewport area
    _margin_left = master.get(Ids.MARGIN_LEFT).getMps(this);
    _margin_right = master.get(Ids.MARGIN_RIGHT).getMps(this);
    _margin_top = master.get(Ids.MARGIN_TOP).getMps(this);
    _margin_bottom = master.get(Ids.MARGIN_BOTTOM).getMps(this);

    // The sequence's attributes come first, then the master's reference orientation. calcTraits
    // must run after both are appended, so the rotation read below reflects them.
    _page_reference_area
        .appendAttributesFrom(ps)
        .appendAttributeFrom(master, Ids.REFERENCE_ORIENTATION);
    _page_reference_area.calcTraits();

    _page_reference_area.allocation_offset_left_edge = _margin_left;
    _page_reference_area.allocation_offset_top_edge = _margin_top;

    // Margins are taken off the viewport content size. A page 595000 wide with left and right
    // margins of 72000 gives a reference area 451000 wide.
    _page_reference_area.allocation_ipd = _page_viewport_area.content_ipd - _margin_left - _margin_right;
    _page_reference_area.allocation_block_progression_dimension =
    _page_viewport_area.content_block_progression_dimension - _margin_top - _margin_bottom;

    // At 90 and 270 degrees the content inline and block sizes swap. With an allocation of 451000
    // by 697000 turned 90 degrees, content is 697000 inline by 451000 in block progression, with
    // its origin moved down by 697000. At 180 the sizes stay and the origin moves to the far
    // corner. Any other value takes the unrotated default.
    int rotation = _page_reference_area.getRotationDegreesChecked();

    switch (rotation)
    {
      case 90:
        _page_reference_area.content_rotation_ccw_degrees = 90f;
        _page_reference_area.content_origin_offset_x = 0;
        _page_reference_area.content_origin_offset_y = _page_reference_area.allocation_block_progression_dimension;
        _page_reference_area.content_block_progression_dimension = _page_reference_area.allocation_ipd;
        _page_reference_area.content_ipd = _page_reference_area.allocation_block_progression_dimension;
        break;

      case 180:
        _page_reference_area.content_rotation_ccw_degrees = 180;
        _page_reference_area.content_origin_offset_x = _page_reference_area.allocation_ipd;
        _page_reference_area.content_origin_offset_y = _page_reference_area.allocation_block_progression_dimension;
        _page_reference_area.content_block_progression_dimension = _page_reference_area.allocation_block_progression_dimension;
        _page_reference_area.content_ipd = _page_reference_area.allocation_ipd;
        break;

      case 270:
        _page_reference_area.content_rotation_ccw_degrees = 270f;
        _page_reference_area.content_origin_offset_x = _page_reference_area.allocation_ipd;
        _page_reference_area.content_origin_offset_y = 0;
        _page_reference_area.content_block_progression_dimension = _page_reference_area.allocation_ipd;
        _page_reference_area.content_ipd = _page_reference_area.allocation_block_progression_dimension;
        break;

      default:
        _page_reference_area.content_rotation_ccw_degrees = 0;
        _page_reference_area.content_offset_top_edge = 0;
        _page_reference_area.content_offset_left_edge = 0;
        _page_reference_area.content_block_progression_dimension = _page_reference_area.allocation_block_progression_dimension;
        _page_reference_area.content_ipd = _page_reference_area.allocation_ipd;
        break;
    }

    return this;
  }

  /// <summary>
  /// Must run after setupViewportReferenceAreas, because placement reads the reference area's
  /// content size. It clears _body_regions, so it must also run before createBodyRegions, or the
  /// new body regions would be dropped.
  /// </summary>
  public FLogicalPage createStaticRegions(FRenderingContext rc, FFOSimplePageMaster master)
  {
    // generate xsl:region-before, xsl:region-after, xsl:region-start and xsl:region-end
    // according to the lengths and other attributes specified in the optional xsl:region-xxx
    // elements in the fo:simple-page-master.

    // remove regions if any left over from a previous formatting run.
    _used_regions.clear();
    _body_regions.clear();

    // create the regions that will always be present
    RegionTemplateInPageMaster[] array = master.getStaticRegions();

    // The templates come in the order before, after, start and end. Any of them may be null when
    // the master has no such region.
    RegionTemplateInPageMaster? region_before_master = array[0];
    RegionTemplateInPageMaster? region_after_master = array[1];
    RegionTemplateInPageMaster? region_start_master = array[2];
    RegionTemplateInPageMaster? region_end_master = array[3];

    // All four regions are created even with no template, so later code can call getExists on them
    // without a null check. Only regions with a template are marked as existing.
    _region_start = createRegion(rc, true, RegionNames.XSL_REGION_START, region_start_master, ERegionType.Start);
    _region_end = (RegionEnd)createRegion(rc, true, RegionNames.XSL_REGION_END, region_end_master, ERegionType.End);
    _region_before = createRegion(rc, true, RegionNames.XSL_REGION_BEFORE, region_before_master, ERegionType.Before);
    _region_after = createRegion(rc, true, RegionNames.XSL_REGION_AFTER, region_after_master, ERegionType.After);

    // get the precedence
    _before_region_has_precedence = true;
    _after_region_has_precedence = true;
    // Precedence stays true unless the template says otherwise. The before template is checked
    // through getSpecifiedEquals, and the after template through a string match on its specified
    // value with units.
    if (region_before_master != null)
    {
      if (!region_before_master.get(Ids.PRECEDENCE).getSpecifiedEquals("true"))
      {
        _before_region_has_precedence = false;
      }
    }

    if (region_after_master != null)
    {
      if (!"true".Equals(region_after_master.get(Ids.PRECEDENCE).getSpecifiedWithUnits()))
      {
        _after_region_has_precedence = false;
      }
    }

    // get the extents of the regions.
    // account for the percentages in these properties which can refer
    // to either the width or height of the page viewport.

    ePercentRefersTo refersTo = ePercentRefersTo.width;
    // A percentage extent is resolved against the page height for before and after, and against
    // the page width for start and end. The old refers-to value returned by setRefersTo is put
    // back after reading, so the shared template property is left as it was. Read-only properties
    // are read without this swap.
    if (region_before_master != null)
    {
      Property extent_before_property = region_before_master.get(Ids.EXTENT);

      if (!extent_before_property.getIsReadOnly())
      {
        refersTo = extent_before_property.setRefersTo(ePercentRefersTo.nonrotatable_height);
      }

      _extent_before = extent_before_property.getMps(this);
      if (!extent_before_property.getIsReadOnly())
      {
        extent_before_property.setRefersTo(refersTo);
      }

      _region_before.setExists(true);
    }

    if (region_after_master != null)
    {
      Property extent_after_property = region_after_master.get(Ids.EXTENT);

      if (!extent_after_property.getIsReadOnly())
      {
        refersTo = extent_after_property.setRefersTo(ePercentRefersTo.nonrotatable_height);
      }

      _extent_after = extent_after_property.getMps(this);

      if (!extent_after_property.getIsReadOnly())
      {
        extent_after_property.setRefersTo(refersTo);
      }

      _region_after.setExists(true);
    }

    if (region_start_master != null)
    {
      Property extent_start_property = region_start_master.get(Ids.EXTENT);

      if (!extent_start_property.getIsReadOnly())
      {
        refersTo = extent_start_property.setRefersTo(ePercentRefersTo.nonrotatable_width);
      }

      _extent_start = extent_start_property.getMps(this);

      if (!extent_start_property.getIsReadOnly())
      {
        extent_start_property.setRefersTo(refersTo);
      }

      _region_start.setExists(true);
    }

    if (region_end_master != null)
    {
      Property extent_end_property = region_end_master.get(Ids.EXTENT);

      if (!extent_end_property.getIsReadOnly())
      {
        refersTo = extent_end_property.setRefersTo(ePercentRefersTo.nonrotatable_width);
      }

      _extent_end = extent_end_property.getMps(this);

      if (!extent_end_property.getIsReadOnly())
      {
        extent_end_property.setRefersTo(refersTo);
      }

      _region_end.setExists(true);
    }

    // give the regions the properties from the page master
    if (region_before_master != null)
    {
      // Placement runs only after every extent and existence flag is set above. placeRegionBefore
      // and placeRegionAfter read the start and end extents, and placeRegionStart and
      // placeRegionEnd read the before and after flags. Regions are also added to _used_regions in
      // this order.
      _region_before.appendAttributesFrom(region_before_master).calcTraits();
      _region_before.setName(region_before_master.get(Ids.REGION_NAME).getString(region_before_master));
      _used_regions.push_back(_region_before);
      placeRegionBefore();
    }

    if (region_after_master != null)
    {
      _region_after.appendAttributesFrom(region_after_master).calcTraits();
      _used_regions.push_back(_region_after);
      string name = region_after_master.get(Ids.REGION_NAME).getString(region_after_master);
      _region_after.setName(region_after_master.get(Ids.REGION_NAME).getString(region_after_master));
      placeRegionAfter();
    }

    if (region_start_master != null)
    {
      _region_start.appendAttributesFrom(region_start_master).calcTraits();
      _used_regions.push_back(_region_start);
      _region_start.setName(region_start_master.get(Ids.REGION_NAME).getString(region_start_master));
      placeRegionStart();
    }

    if (region_end_master != null)
    {
      _region_end.appendAttributesFrom(region_end_master).calcTraits();
      _used_regions.push_back(_region_end);
      _region_end.setName(region_end_master.get(Ids.REGION_NAME).getString(region_end_master));
      placeRegionEnd();
    }

    return this;
  }

  /// <summary>
  /// Each body region is inset inside the reference area's content box by its template's margins.
  /// With a content width of 451000 and side margins of 18000 each, the allocation is 415000 wide
  /// at offset 18000. Relies on createStaticRegions having cleared _body_regions first.
  /// </summary>
  public FLogicalPage createBodyRegions(FRenderingContext rc, FFOSimplePageMaster master)
  {
    ExtendedList<object> body_regions = master.getBodyRegionTemplates();
    if (body_regions != null)
    {
      foreach (object body_region_as_object in body_regions)
      {
        RegionTemplateInPageMaster master_for_this_region = (RegionTemplateInPageMaster)body_region_as_object;

        int margin_left = master_for_this_region.get(Ids.MARGIN_LEFT).getMps(this);
        int margin_right = master_for_this_region.get(Ids.MARGIN_RIGHT).getMps(this);
        int margin_top = master_for_this_region.get(Ids.MARGIN_TOP).getMps(this);
        int margin_bottom = master_for_this_region.get(Ids.MARGIN_BOTTOM).getMps(this);

        string name = master_for_this_region.get(Ids.REGION_NAME).getString(master_for_this_region);
        FORegion body_region = createRegion(rc, false, name, master_for_this_region, ERegionType.Body);

        body_region.setExists(true)
          .appendAttributesFrom(master_for_this_region)
          .calcTraits();
        _used_regions.push_back(body_region);
        _body_regions.push_back(body_region);

        body_region.allocation_offset_top_edge = margin_top;
        body_region.allocation_offset_left_edge = margin_left;
        body_region.allocation_ipd = _page_reference_area.content_ipd - margin_left - margin_right;
        body_region.allocation_block_progression_dimension = _page_reference_area.content_block_progression_dimension - margin_top - margin_bottom;

        // width and height are set by call to calculateRegionContentRectangle()
      } // each body region template
    } // there are body regions

    return this;
  }

  /// <summary>
  /// Must follow all placement and body-region setup, since each content rectangle is derived from
  /// the allocation set there.
  /// </summary>
  public FLogicalPage calculateRegionContentRectangles()
  {
    // can only be done when all regions are finalised.
    foreach (var item in _used_regions)
    {
      FORegion region = (FORegion)item;
      region.calculateContentRectangle();
    }

    return this;
  }

  public FLogicalPage calculateRegionTraits()
  {
    foreach (var item in _used_regions)
    {
      FORegion region = (FORegion)item;
      region.calcTraits();
    }

    return this;
  }

  /// <summary>
  /// Static regions are disposed through their fields and body regions through _body_regions.
  /// _used_regions is only cleared, because it holds the same objects, and disposing them again
  /// would repeat the work.
  /// </summary>
  public void Dispose()
  {
    if (Annotations != null)
    {
      Annotations.Clear();
    }

    if (_region_before != null)
    {
      _region_before.Dispose();
    }

    if (_region_after != null)
    {
      _region_after.Dispose();
    }

    if (_region_start != null)
    {
      _region_start.Dispose();
    }

    if (_region_end != null)
    {
      _region_end.Dispose();
    }

    if (!ExtendedList<object>.empty(_body_regions))
    {
      foreach (FORegion region in _body_regions)
      {
        region.Dispose();
      }
    }

    if (!ExtendedList<object>.empty(_used_regions))
    {
      _used_regions.clear();
    }
  }

  /// <summary>
  /// Exact names are tried first, in the order before, after, start, end, then body regions, and a
  /// region counts only if it exists. If nothing matches, a standard region name falls back to the
  /// existing region of that kind. For example, the standard body name returns the first existing
  /// body region even when that region has its own name. Needs createStaticRegions to have run,
  /// since the static fields are read without null checks.
  /// </summary>
  public FORegion? getRegion(string name, bool exceptionIfMissing)
  {
    // it better match at least one of these.
    if (_region_before.getExists() && _region_before.getName().Equals(name))
    {
      return _region_before;
    }

    // it better match at least one of these.
    if (_region_after.getExists() && _region_after.getName().Equals(name))
    {
      return _region_after;
    }

    if (_region_start.getExists() && _region_start.getName().Equals(name))
    {
      return _region_start;
    }

    if (_region_end.getExists() && _region_end.getName().Equals(name))
    {
      return _region_end;
    }

    foreach (FORegion body_region in _body_regions)
    {
      if (body_region.getExists() && body_region.getName().Equals(name))
      {
        return body_region;
      }
    }

    // we cannot find any standard regions so try to match these
    if (RegionNames.XSL_REGION_BODY.Equals(name))
    {
      // Only reached when no region carries the standard body name exactly, so a custom-named body
      // region still answers to it.
      foreach (FORegion body_region in _body_regions)
      {
        if (body_region.getExists())
        {
          return body_region;
        }
      }
    }

    if (RegionNames.XSL_REGION_AFTER.Equals(name))
    {
      if (_region_after.getExists())
      {
        return _region_after;
      }
    }

    if (RegionNames.XSL_REGION_BEFORE.Equals(name))
    {
      if (_region_before.getExists())
      {
        return _region_before;
      }
    }

    if (RegionNames.XSL_REGION_END.Equals(name))
    {
      if (_region_end.getExists())
      {
        return _region_end;
      }
    }

    if (RegionNames.XSL_REGION_START.Equals(name))
    {
      if (_region_start.getExists())
      {
        return _region_start;
      }
    }

    // Reaching this point means neither an exact nor a standard-name match was found.
    if (exceptionIfMissing)
    {
      throw new ibex4.exceptions.IbexException("an fo:flow references a page-master '" + _single_page_master_name
          + "' which does not have a region with region-name='" + name + "'");
    }

    return null;
  }

  /// <summary>
  /// Matches names exactly, with no standard-name fallback and no existence check, unlike
  /// getRegion. An empty list or an empty name returns null.
  /// </summary>
  public FORegion? getBodyRegion(string region_name)
  {
    // returns the FORegion by searching for matching region_name

    if (ExtendedList<object>.empty(_body_regions) || StringHelper.empty(region_name))
    {
      return null;
    }

    foreach (FORegion body_region in _body_regions)
    {
      if (region_name.Equals(body_region.getName()))
      {
        return body_region;
      }
    }

    // not found
    return null;
  }

  public FORegion? getBodyRegionFirst()
  {
    // returns the first FORegion (regardless of region_name)
    if (ExtendedList<object>.empty(_body_regions))
    {
      return null;
    }

    // Body regions keep the order of the master's templates, so this is the first one the master
    // declares.
    return (FORegion)_body_regions.first()!;
  }

  /// <summary>
  /// The before region sits at the top, spanning the full content width and as tall as its extent.
  /// Without precedence it gives way to the side regions that exist. For a width of 451000 with
  /// start and end extents of 36000, it starts at 36000 and is 379000 wide.
  /// </summary>
  private void placeRegionBefore()
  {
    _region_before.allocation_offset_top_edge = 0;
    _region_before.allocation_offset_left_edge = 0;
    _region_before.allocation_block_progression_dimension = _extent_before;
    _region_before.allocation_ipd = _page_reference_area.content_ipd;

    if (!(_before_region_has_precedence))
    {
      if (_region_start.getExists())
      {
        _region_before.allocation_offset_left_edge += _extent_start;
        _region_before.allocation_ipd -= _extent_start;
      }

      if (_region_end.getExists())
      {
        _region_before.allocation_ipd -= _extent_end;
      }
    }
  }

  /// <summary>
  /// Its top edge is the content height minus its extent. A height of 697000 with an extent of
  /// 50000 puts it at 647000. Without precedence it narrows beside the existing side regions, just
  /// as the before region does.
  /// </summary>
  private void placeRegionAfter()
  {
    _region_after.allocation_offset_top_edge = _page_reference_area.content_block_progression_dimension - _extent_after;
    _region_after.allocation_offset_left_edge = 0;
    _region_after.allocation_block_progression_dimension = _extent_after;
    _region_after.allocation_ipd = _page_reference_area.content_ipd;

    if (!(_after_region_has_precedence))
    {
      if (_region_start.getExists())
      {
        _region_after.allocation_offset_left_edge += _extent_start;
        _region_after.allocation_ipd -= _extent_start;
      }

      if (_region_end.getExists())
      {
        _region_after.allocation_ipd -= _extent_end;
      }
    }
  }

  /// <summary>
  /// Starts full height at the left edge. A before region that exists and has precedence moves its
  /// top down and shortens it, and an after region with precedence shortens it too. A height of
  /// 697000 with before and after extents of 50000 gives 597000, starting at 50000.
  /// </summary>
  private void placeRegionStart()
  {
    _region_start.allocation_offset_top_edge = 0;
    _region_start.allocation_offset_left_edge = 0;
    _region_start.allocation_ipd = _extent_start;
    _region_start.allocation_block_progression_dimension = _page_reference_area.content_block_progression_dimension;

    if (_region_before != null)
    {
      if (_region_before.getExists())
      {
        if (_before_region_has_precedence)
        {
          _region_start.allocation_block_progression_dimension -= _extent_before;
          _region_start.allocation_offset_top_edge = _extent_before;
        }
      }
    }

    if (_region_after != null)
    {
      if (_region_after.getExists())
      {
        if (_after_region_has_precedence)
        {
          _region_start.allocation_block_progression_dimension -= _extent_after;
        }
      }
    }
  }

  /// <summary>
  /// Sits at the right edge: left offset is the content width minus its extent, so 451000 - 36000 =
  /// 415000. Its height is trimmed by before and after regions that have precedence, just as for
  /// the start region.
  /// </summary>
  private void placeRegionEnd()
  {
    _region_end.allocation_offset_top_edge = 0;
    _region_end.allocation_offset_left_edge = _page_reference_area.content_ipd - _extent_end;
    _region_end.allocation_ipd = _extent_end;
    _region_end.allocation_block_progression_dimension = _page_reference_area.content_block_progression_dimension;

    if (_region_before != null)
    {
      if (_region_before.getExists())
      {
        if (_before_region_has_precedence)
        {
          _region_end.allocation_block_progression_dimension -= _extent_before;
          _region_end.allocation_offset_top_edge = _extent_before;
        }
      }
    }

    if (_region_after != null)
    {
      if (_region_after.getExists())
      {
        if (_after_region_has_precedence)
        {
          _region_end.allocation_block_progression_dimension -= _extent_after;
        }
      }
    }
  }

  public void enableDigitalSignature()
  {
    _digitalSignatureEnabled = true;
  }

  public bool isDigitalSignatureEnabled()
  {
    return _digitalSignatureEnabled;
  }

  /// <summary>
  /// Rebuilds the page geometry from another master while keeping formatted content. The page's own
  /// attributes are reset to the master's first, then the steps run in the only order that works.
  /// Viewport and reference area come first, then static regions, which also clear the lists, then
  /// body regions, content rectangles and traits.
  /// </summary>
  public void recreateRegions(FRenderingContext rc, FOPageSequence ps, FFOSimplePageMaster master)
  {
    // we want to make it possible to change the page
    // for individual pages without deleting the content that has
    // already been formatted.

    FODocument_Implementation? document = (FODocument_Implementation)rc.getDocument();

    clearAttributes();
    appendAttributesFrom(master);
    setupViewportReferenceAreas(ps, master);
    createStaticRegions(rc, master);
    createBodyRegions(rc, master);
    calculateRegionContentRectangles();
    calculateRegionTraits();
  }

  /// <summary>
  /// The page is pushed before it is visited and popped after its children, so the visitor's stack
  /// stays balanced. The reference area is visited only if the visitor asks for it, and the used
  /// regions always are.
  /// </summary>
  public void accept(IVisitor visitor)
  {
    visitor.push(this);
    visitor.visit(this);

    if (_page_reference_area != null && visitor.getVisitPageReferenceArea())
    {
      _page_reference_area.accept(visitor);
    }

    _used_regions.accept(visitor);

    visitor.pop();
  }

  /// <summary>
  /// only true for __regions__ assigned to the page __body_regions__
  /// </summary>
  public ExtendedList<object> getBodyRegions() => _body_regions;

  /// <summary>
  /// True when the list is null or empty, or when every body region reports nothing in it. Static
  /// regions are not checked.
  /// </summary>
  public bool getHasNothingInBodyRegions()
  {
    if (_body_regions == null)
    {
      return true;
    }

    foreach (FORegion body_region in _body_regions)
    {
      if (!body_region.getHasNothingInIt())
      {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// Unlike Dispose, this releases the regions and drops the references to them, the annotation map
  /// and both areas. The page keeps only its numbers, master name and flags.
  /// </summary>
  public void DisposeOfCurrentPageContents()
  {
    Annotations = null;

    if (!ExtendedList<object>.empty(_body_regions))
    {
      foreach (FORegion body_region in _body_regions)
      {
        body_region.release();
      }

      _body_regions.clear();
    }

    _page_reference_area = null;
    _page_viewport_area = null;

    if (_region_before != null)
    {
      _region_before.release();
      _region_before = null;
    }

    if (_region_after != null)
    {
      _region_after.release();
      _region_after = null;
    }

    if (_region_start != null)
    {
      _region_start.release();
      _region_start = null;
    }

    if (_region_end != null)
    {
      _region_end.release();
      _region_end = null;
    }

    _used_regions.clear();
  }
}
