/*
 * Dispatches XML element events to tag handlers. The constructor fills two maps with one handler
 * instance per name: one keyed by XSL-FO element local names, one by names of the ibex extension
 * namespace. startElement picks the map by the element's namespace, strips the prefix, and calls
 * the handler's start. Unknown elements, and those with visibility="collapse", have their whole
 * content skipped instead. endElement finds the handler again and marks the object on top of the
 * context as completely loaded before calling end. The assembler is fetched once from the
 * document's rendering context and cached.
 */
using ibex4.collections;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.xml.tags;
using ibex4.xml.tags.ibex;
using System;
using System.Collections;
using System.Text;

namespace ibex4.xml
{
    class ElementHandler : XMLLoader
    {
        /// <summary>
        /// Filled on the first getAssembler call and reused afterwards.
        /// </summary>
        private Assembler _cachedAssembler = null;

        private StringBuilder _bufferForCleanControlCodes = new StringBuilder();
        private ExtendedList<Object> _listForCleanControlCodes = new ExtendedList<Object>();
        private Stack _foStack = new Stack();
        private FODocument_Implementation _document;
        /// <summary>
        /// Each map key is a bare local name. Handler instances are created once here and shared by
        /// every occurrence of that element.
        /// </summary>
        public ElementHandler(FODocument_Implementation document)
        {
            this._document = document;
            // see pages 416-417
            _elements["block"] = new BlockTag();
            _elements["basic-link"] = new BasicLinkTag();
            _elements["block-container"] = new BlockContainerTag();
            _elements["bidi-override"] = new BidiOverrideTag();
            _elements["character"] = new CharacterTag();
            _elements["color-profile"] = new ColorProfileTag();
            _elements["change-bar-begin"] = new ChangeBarBeginTag();
            _elements["change-bar-end"] = new ChangeBarEndTag();
            _elements["external-graphic"] = new ExternalGraphicTag();
            _elements["declarations"] = new DeclarationsTag();
            _elements["flow"] = new FlowTag();
            _elements["footnote"] = new FootnoteTag();
            _elements["footnote-body"] = new FootnoteBodyTag();
            _elements["float"] = new FloatTag();
            _elements["inline"] = new InlineTag();
            _elements["inline-container"] = new InlineContainerTag();
            _elements["initial-property-set"] = new InitialPropertySetTag();
            _elements["leader"] = new LeaderTag();
            _elements["list-block"] = new ListBlockTag();
            _elements["list-item"] = new ListItemTag();
            _elements["list-item-body"] = new ListItemBodyTag();
            _elements["list-item-label"] = new ListItemLabelTag();
            _elements["marker"] = new MarkerTag();
            _elements["title"] = new TitleTag();
            _elements["table-and-caption"] = new TableAndCaptionTag();
            _elements["table-caption"] = new TableCaptionTag();
            _elements["instream-foreign-object"] = new InstreamForeignObjectTag();
            _elements["page-number"] = new PageNumberTag();
            _elements["page-number-citation"] = new PageNumberCitationTag();
            _elements["page-number-citation-last"] = new PageNumberCitationLastTag();
            _elements["retrieve-marker"] = new RetrieveMarkerTag();
            _elements["retrieve-table-marker"] = new RetrieveTableMarkerTag();
            _elements["scaling-value-citation"] = new ScalingValueCitationTag();
            _elements["table"] = new TableTag();
            _elements["table-body"] = new TableBodyTag();
            _elements["table-header"] = new TableHeaderTag();
            _elements["table-footer"] = new TableFooterTag();
            _elements["table-column"] = new TableColumnTag();
            _elements["table-cell"] = new TableCellTag();
            _elements["table-row"] = new TableRowTag();
            _elements["wrapper"] = new WrapperTag();

            _elements["index-range-begin"] = new IndexRangeBeginTag();
            _elements["index-range-end"] = new IndexRangeEndTag();
            _elements["index-page-citation-list"] = new IndexPageCitationListTag();
            _elements["index-key-reference"] = new IndexKeyReferenceTag();
            _elements["index-page-number-prefix"] = new IndexPageNumberPrefixTag();
            _elements["index-page-number-suffix"] = new IndexPageNumberSuffixTag();
            _elements["index-page-citation-list-separator"] = new IndexPageCitationListSeparatorTag();
            _elements["index-page-citation-range-separator"] = new IndexPageCitationRangeSeparatorTag();


            // getTag consults this map only for elements in the ibex namespace.
            _ibex_elements["version"] = new IbexVersionTag ();
            _ibex_elements["mask"] = new IbexMaskTag();
            _ibex_elements["document-base-url"] = new IbexDocumentBaseURLTag();
            _ibex_elements["custom-counter"] = new IbexCustomCounterTag();
            _ibex_elements["custom-counter-max"] = new IbexCustomCounterMaxTag();
        }

        public FODocument_Implementation getDocument()
        {
            return this._document;
        }
        /// <summary>
        /// Strips any prefix from localname before the lookup. Elements of any other namespace give
        /// null, which startElement treats as unsupported; context and attrs play no part in the
        /// lookup.
        /// </summary>
        private Tag getTag(FRenderingContext rc, string namespace_uri, XMLContext context, string localname, ExtendedMap<string,string> attrs)
        {
            FIntermediateFormat ifmt = rc.getIntermediateFormat();
            if (ifmt.getIsFONamespace(namespace_uri))
            {
                string plain_localname = XMLHelper.removePrefix(localname);
                return (Tag)_elements[plain_localname];
            }
            else if (ifmt.getIsIbexNamespace(namespace_uri))
            {
                string plainname = XMLHelper.removePrefix(localname);
                return (Tag)_ibex_elements[plainname];
            }



            return null;

        }
        public void startElement(FRenderingContext rc, string namespace_uri,XMLContext context, ExtendedMap<string,string> attrs, long DebugOffset, IFIterator Itr = null)
        {
            Tag tag = getTag(rc, namespace_uri, context, context.getLocalName(), attrs);

            bool hide = false;
            // Only elements that have a handler are checked for collapse, so an unsupported
            // element with visibility collapse still gets the warning.
            if (tag != null && attrs != null)
            {
                string v = attrs.get("visibility");
                // visibility="collapse" drops the element and its content without the
                // unsupported-element warning.
                if (v != null && v == "collapse")
                {
                    tag = null;
                    hide = true;
                }
            }
            if (tag != null)
            {
                tag.start(rc, context, attrs, Itr);
            }
            else
            {
                if (hide == false)
                    Logger.getLogger().warning(context.getXMLLocation() + " element '" + context.getLocalName() + "' is not a supported XSL-FO element and will be skipped");
                // Both unsupported and collapsed elements reach skipRestOfCurrentElement, so their
                // content is passed over rather than handled.
                context.current_itr.skipRestOfCurrentElement();
            }
        }
        /// <summary>
        /// The third parameter is ignored and the name comes from context. The FO map is tried
        /// first by the context local name, and the ibex map only when the current namespace is the
        /// ibex one. Elements with no handler end silently, matching their skip in startElement.
        /// </summary>
        public void endElement(FRenderingContext rc, XMLContext context, string unused_moved_to_context_localname)
        {
            string localname = context.getLocalName();
            Tag tag = (Tag)this._elements[localname];
            if (tag == null)
            {
                // see if the namespace indicates this is our own, pseudo, ibex element
                string ns = context.current_itr.getNamespaceURI();
                if (rc.getIntermediateFormat().getIsIbexNamespace(ns))
                {
                    tag = (Tag)this._ibex_elements.getObject(context.getLocalName());
                }
            }
            if (tag != null)
            {
                // The top object is flagged as completely loaded before tag.end runs, so end sees
                // it as finished.
                context.peek().setCompletelyLoaded(true);
                tag.end(rc, context);
            }
        }
        /// <summary>
        /// Fetched lazily from the document's rendering context and cached for later calls.
        /// </summary>
        public Assembler getAssembler()
        {
            if (_cachedAssembler == null)
            {
                _cachedAssembler = getDocument().getRC().getAssembler();
            }
            return _cachedAssembler;
        }
    }
}
