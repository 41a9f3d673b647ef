/*
 * Builds a PDF Link annotation for a run of text or an external graphic inside a basic-link.
 * cachePropertiesOfSourceObject runs first and records the source's destination. It prefers
 * external-destination over internal-destination, trims it, and reduces a url(...) wrapper to the
 * bare target. makePDFObjects then writes Subtype, Rect and, when a target string exists, a
 * borderless URI action. The action dictionary goes into the output list ahead of the annotation
 * that refers to it.
 */
using ibex4.formattingobjects;
using ibex4.renderer;
using ibex4.formattingobjects.inline;
using ibex4.logical;
using ibex4.logging;
using ibex4.regularex;
using ibex4.destinations.pdf.primitives;
using ibex4.interfaces;
using ibex4.constants;

namespace ibex4.destinations.pdf
{
  class HyperlinkAnnotation : FAnnotation, IWriteableAsPDF
  {
    /// <summary>
    /// Set for either supported source type, even when the source is outside a link; a URL is used
    /// only when _inside_basic_link is also set.
    /// </summary>
    bool _source_is_pcdata_or_image;
    string _url;
    bool _inside_basic_link;

    public HyperlinkAnnotation(FPDFObjectNum _number) : base(_number)
    {
    }

    public override void cachePropertiesOfSourceObject(FRenderingContext rc, ObjectWithAttributes source)
    {
      // Any other source type leaves both flags false, so makePDFObjects writes a Link with no
      // action.
      if (source is FPCDATA)
      {
        cachePropertiesOfSourceObject_PCDATA(rc, (FPCDATA)source);
      }
      else if (source is FOExternalGraphic)
      {
        cachePropertiesOfSourceObject_Image(rc, (FOExternalGraphic)source);
      }
    }

    void cachePropertiesOfSourceObject_Image(FRenderingContext rc, FOExternalGraphic source)
    {
      _source_is_pcdata_or_image = true;
      if (source.getInsideABasicLink())
      {
        _inside_basic_link = true;
        // If external-destination has no string, internal-destination is tried, and both targets
        // pass through the same url() parsing.
        var linkDestination = source.get(Ids.EXTERNAL_DESTINATION).getString(source);
        if(linkDestination == null)
        {
          linkDestination = source.get(Ids.INTERNAL_DESTINATION).getString(source);
        }

        if(linkDestination != null)
        {
          linkDestination = linkDestination.Trim();
        }
        _url = getUrl(rc, linkDestination);
      }
    }

    void cachePropertiesOfSourceObject_PCDATA(FRenderingContext rc, FPCDATA source)
    {
      _source_is_pcdata_or_image = true;
      if(source.getInsideABasicLink())
      {
        _inside_basic_link = true;
        var linkDestination = source.get(Ids.EXTERNAL_DESTINATION).getString(source);
        if(linkDestination == null)
        {
          linkDestination = source.get(Ids.INTERNAL_DESTINATION).getString(source);
        }
        if (linkDestination != null)
        {
          linkDestination = linkDestination.Trim();
        }
        _url = getUrl(rc, linkDestination);
      }
    }

    /// <summary>
    /// Strips a url(...) wrapper and returns the inner target, for example url('abc') gives abc. A
    /// null destination yields an empty string, and a value in no url() form is logged and returned
    /// unchanged.
    /// </summary>
    string getUrl(FRenderingContext rc, string destination)
    {
      if(destination == null)
      {
        // A null destination yields an empty string, so no link action is written for it.
        return "";
      }
      // The quoted forms are tried before the bare form because url\((.+)\) would also match
      // url("abc") and keep the quotes in group 2.
      var url1 = rc.getRegexWrapperFactory().make("(url\\(\\\"(.+)\\\"\\))");
      if (url1.getIsMatch(destination))
      {
        RegexResult res = url1.execute(destination);
        if (res.nomatch() || res.groupCount(0) < 3)
        {
          Logger.getLogger().warning("external-destination has value '" + destination + "' which is not in the required format url()");
          // A single space, not an empty string, is returned here, so makePDFObjects still writes
          // a URI action with that value.
          return " ";
        }
        // Group 2 is the text inside the quotes; group 1 is the whole url(...) match.
        return res.value(0,2);
      }
      var url2 = rc.getRegexWrapperFactory().make("(url\\(\\'(.+)\\'\\))");
      if (url2.getIsMatch(destination))
      {
        RegexResult res = url2.execute(destination);
        if (res.nomatch() || res.groupCount(0) < 3)
        {
          Logger.getLogger().warning("external-destination has value '" + destination + "' which is not in the required format url()");
          return " ";
        }
        return res.value(0, 2);
      }
      var url3 = rc.getRegexWrapperFactory().make("(url\\((.+)\\))");
      if (url3.getIsMatch(destination))
      {
        RegexResult res = url3.execute(destination);
        if (res.nomatch() || res.groupCount(0) < 3)
        {
          Logger.getLogger().warning("external-destination has value '" + destination + "' which is not in the required format url()");
          return " ";
        }
        return res.value(0, 2);
      }
      Logger.getLogger().warning("external-destination has value '" + destination + "' which is not in the required format url()");
      return destination;
    }

    public override void makePDFObjects(FRenderingContext rc, ExtendedList<object> return_these_objects)
    {
      setFieldsInBaseClass(rc);
      addEntry(Names.SUBTYPE, Names.LINK);

      // A Border array of three zeros tells a PDF viewer to draw no border around the link area.
      int[] border_widths = new int[3];
      
      PrimitiveArrayOfFloats rect = new PrimitiveArrayOfFloats(Corners);
      addEntry(Names.RECT, rect);

      var link_string = "";
      bool link_string_is_url = true;
      if (_source_is_pcdata_or_image && _inside_basic_link)
      {
        link_string = _url;
      }
      string url = link_string;
      // An empty or null string means there is no target, so neither Border nor an action is
      // added.
      if (link_string != null && link_string.Length > 0)
      {
        PrimitiveArrayOfInts b = new PrimitiveArrayOfInts(border_widths);
        addEntry(Names.BORDER, b);

        PDFDictionary action_dictionary = new PDFDictionary(rc.getNext());
        if (link_string_is_url)
        {
          action_dictionary.addEntry(Names.S, Names.URI);
          // The action dictionary is rendered before this annotation, which references it through
          // the A entry below.
          action_dictionary.addEntry(Names.URI, PrimitiveFactory.makeString(link_string, rc.getDocument(), action_dictionary));
          return_these_objects.push_back(new RenderedObject(rc, action_dictionary));
        }
        else
        {
          PDFDictionary fileSpec = new PDFDictionary(rc.getNext());
          fileSpec.addEntry(Names.TYPE, Names.FILESPEC);
          fileSpec.addEntry(Names.F, new PrimitiveString(fileSpec, url));
          return_these_objects.push_back(new RenderedObject(rc, fileSpec));

          PDFDictionary l = action_dictionary;
          l.addEntry(Names.F, new IndirectReference(fileSpec));
          l.addEntry(Names.S, Names.LAUNCH);
          return_these_objects.push_back(new RenderedObject(rc, action_dictionary));

        }
        addEntry(Names.A, new IndirectReference(action_dictionary));
      }

      // The annotation itself always goes last in the list, with or without an action.
      return_these_objects.push_back(new RenderedObject(rc, this));
    }
  }
}
