/*
 * Replays stored fragments of the intermediate format into the current flow. Each readXMLFrom
 * method wraps a byte offset in a SubsetIterator of a specific kind over the temp file. It then
 * passes that iterator to readXMLFromIndexComponent, which advances the current multi-flow reader
 * through it with a new context built on the caller's FO stack. An offset of zero means there is
 * no such fragment, and every entry point returns at once. insertFolioPrefix and insertFolioSuffix
 * take the offset from a child folio header of the current page sequence header; when either
 * header is missing, nothing is read.
 */
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.reading.ps;
using ibex4.renderer;

namespace ibex4.xml.tags;

/// <summary>
/// Class to help read-XML-from-the-index.
/// </summary>
internal class FolioPrefixHelper
{
    /// <summary>
    /// Here the offset is only checked for zero; the read position itself travels in itr. If itr is
    /// null or the current multi-flow reader has no reader, the call does nothing.
    /// </summary>
    public static void readXMLFromIndexComponent(FRenderingContext rc, long offset, XMLContext context, SubsetIterator? itr)
    {
        if (offset == 0)
        {
            return;
        }

        rc.getIntermediateFormat(); //don't store it this time, file is already open, getting offset of current element won't work
        if (itr != null)
        {
            FlowReader? reader = rc.getCurrentMultiFlowReader().getReader();
            if (reader != null)
            {
                // The reader consumes itr with a new context, passing the context's FO stack along
                // with it.
                reader.advanceWithNewContext(rc, itr, true, context.getFOStack());
            }
        }
    }

    public static void readXMLFromIndexPageCitationListSeparator(FRenderingContext rc, long offset, XMLContext context)
    {
        if (offset == 0)
        {
            return;
        }

        FIntermediateFormat iform = rc.getIntermediateFormat();
        // The iterator starts at offset inside the file named by getTempFileFullPath. The other
        // read methods below follow the same pattern and differ only in the iterator type.
        SubsetIterator? folio = new IndexPageCitationListSeparatorIterator(iform, offset, iform.getTempFileFullPath());
        if (folio != null)
        {
            readXMLFromIndexComponent(rc, offset, context, folio);
        }
    }

    public static void readXMLFromIndexPageCitationRangeSeparator(FRenderingContext rc, long offset, XMLContext context)
    {
        if (offset == 0)
        {
            return;
        }
        FIntermediateFormat iform = rc.getIntermediateFormat();
        SubsetIterator? folio = new IndexPageCitationRangeSeparatorIterator(iform, offset, iform.getTempFileFullPath());
        if (folio != null)
        {
            readXMLFromIndexComponent(rc, offset, context, folio);
        }
    }

    public static void readXMLFromIndexPageNumberPrefix(FRenderingContext rc, long offset, XMLContext context)
    {
        if (offset == 0)
        {
            return;
        }

        FIntermediateFormat iform = rc.getIntermediateFormat();
        SubsetIterator? folio = new IndexPageNumberPrefixIterator(iform, offset, iform.getTempFileFullPath());
        if (folio != null)
        {
            readXMLFromIndexComponent(rc, offset, context, folio);
        }
    }

    public static void readXMLFromIndexPageNumberSuffix(FRenderingContext rc, long offset, XMLContext context)
    {
        if (offset == 0)
        {
            return;
        }

        FIntermediateFormat iform = rc.getIntermediateFormat();
        SubsetIterator? folio = new IndexPageNumberSuffixIterator(iform, offset, iform.getTempFileFullPath());
        if (folio != null)
        {
            readXMLFromIndexComponent(rc, offset, context, folio);
        }
    }

    public static void readXMLFromFolioPrefix(FRenderingContext rc, long offset, XMLContext context)
    {
        if (offset == 0)
        {
            return;
        }

        FIntermediateFormat iform = rc.getIntermediateFormat();
        SubsetIterator? folio = new FolioPrefixIterator(iform, offset, iform.getTempFileFullPath());
        if (folio != null)
        {
            readXMLFromIndexComponent(rc, offset, context, folio);
        }
    }

    public static void readXMLFromFolioSuffix(FRenderingContext rc, long offset, XMLContext context)
    {
        if (offset == 0)
        {
            return;
        }

        FIntermediateFormat iform = rc.getIntermediateFormat();
        SubsetIterator? folio = new FolioSuffixIterator(iform, offset, iform.getTempFileFullPath());
        if (folio != null)
        {
            readXMLFromIndexComponent(rc, offset, context, folio);
        }
    }

    public static void insertFolioPrefix(FRenderingContext rc, XMLContext context)
    {
        // Without a current page sequence header there is no folio prefix to look up.
        IntermediateFormatHeader? iHead = rc.getCurrentPageSequenceHeader();
        if (iHead == null)
        {
            return;
        }

        IntermediateFormatHeader? ifo = FIntermediateFormat.getChildFolioPrefixHeader(iHead);
        if (ifo == null)
        {
            return;
        }

        // The child header's byte_offset is where the prefix content is stored; a zero offset
        // makes readXMLFromFolioPrefix return without reading.
        readXMLFromFolioPrefix(rc, ifo.byte_offset, context);
    }

    public static void insertFolioSuffix(FRenderingContext rc, XMLContext context)
    {
        IntermediateFormatHeader? iHead = rc.getCurrentPageSequenceHeader();
        if (iHead == null)
        {
            return;
        }

        IntermediateFormatHeader? ifo = FIntermediateFormat.getChildFolioSuffixHeader(iHead);
        if (ifo == null)
        {
            return;
        }

        // Same steps as insertFolioPrefix, using the folio suffix header and reader instead.
        readXMLFromFolioSuffix(rc, ifo.byte_offset, context);
    }
}
