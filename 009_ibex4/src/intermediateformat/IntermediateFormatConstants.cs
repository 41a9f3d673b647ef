/*
 * Defines static name tables for the intermediate format, together with header processors that
 * sort its top-level structure. Each processor answers for one element name. assignHeaderType
 * stamps an IntermediateFormatHeader with the matching EHeaderType and, for page-sequence, flow
 * and static-content, copies attributes into it. updateHeaderStack then files that header either
 * into the top-level headers list or into the _subheaders of the header on top of a
 * caller-supplied stack of open headers. Placement rules read the stack Count as nesting depth,
 * treating STACKSIZEWITHROOT (one) as directly inside root, and throw IbexException when an
 * element sits in the wrong place. The processors only Peek at the stack; pushing and popping are
 * left to the caller.
 */
using ibex4.constants;
using ibex4.logging;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ibex4.intermediateformat
{
	/// <summary>
	/// Holds static arrays only; the empty instance constructor adds no state, so the tables are
	/// read through the type name.
	/// </summary>
	class IntermediateFormatConstants
    {
		public IntermediateFormatConstants() { }

		// elements that can occur only once in this file, in order
		public static string[] uniqueElementNames = new string[] {
			"layout-master-set",
			"declarations",
			"bookmark-tree",
			"root"
		};

		// a list of all possible element names
		public static string[] names = new string[] {
			"root",
			"page-sequence",
			"page-sequence-wrapper",
			"page-sequence-master",
			"single-page-master-reference",
			"repeatable-page-master-reference",
			"repeatable-page-master-alternatives",
			"conditional-page-master-reference",
			"layout-master-set",
			"simple-page-master",
			"region-body",
			"region-before",
			"region-after",
			"region-start",
			"region-end",
			"declarations",
			"color-profile",
			"flow",
			"static-content",
			"title",
			"flow-map",
			"flow-assignment",
			"flow-source-list",
			"flow-name-specifier",
			"flow-target-list",
			"region-name-specifier",
			"block",
			"block-container",
			"bidi-override",
			"character",
			"initial-property-set",
			"external-graphic",
			"instream-foreign-object",
			"inline",
			"inline-container",
			"leader",
			"page-number",
			"page-number-citation",
			"page-number-citation-last",
			"folio-prefix",
			"folio-suffix",
			"scaling-value-citation",
			"table",
			"table-and-caption",
			"table-column",
			"table-caption",
			"table-header",
			"table-footer",
			"table-body",
			"table-row",
			"table-cell",
			"list-block",
			"list-item",
			"list-item-body",
			"list-item-label",
			"basic-link",
			"multi-switch",
			"multi-case",
			"multi-toggle",
			"multi-properties",
			"multi-property-set",
			"float",
			"footnote",
			"footnote-body",
			"index-page-citation-list",
			"index-key-reference",
			"index-page-number-prefix",
			"index-page-number-suffix",
			"index-page-citation-list-separator",
			"index-page-citation-range-separator",
			"index-range-begin",
			"index-range-end",
			"bookmark-tree",
			"bookmark",
			"bookmark-title",
			"change-bar-begin",
			"change-bar-end",
			"wrapper",
			"marker",
			"retrieve-marker",
			"retrieve-table-marker",
			"ibex:version",

			"ibex:custom",
			"ibex:custom-counter",
			"ibex:custom-counter-max",
			"ibex:security",
			"ibex:viewer-preferences",
			"ibex:subsample-threshold",
			"ibex:subsample-size",
			"ibex:subsample-sample-size",
			"ibex:properties",
			"ibex:attach",
			"ibex:bookmark",
			"ibex:mask",
			"ibex:bookmark-label",
			"ibex:document-base-url",
			"ibex:pdfx",

			"ibex:custom-counter",
			"ibex:custom-counter-max"
		};

		/// <summary>
		/// List of property keys - those that do not require any further parsing.
		/// Other properties are lists of properties, specifiers, lists containing
		/// lengths and special values etc.
		/// </summary>
		public static string[] props = new string[] {
			"absolute-position",
			"active-state",
			"alignment-adjust",
			"alignment-baseline",
			"allowed-height-scale",
			"allowed-width-scale",
			"auto-restore",
			"azimuth",

			"background",
			"background-attachment",
			"background-color",
			"background-image",
			"background-position",
			"background-position-horizontal",
			"background-repeat",

			"baseline-shift",
			"blank-or-not-blank",

			"border",
			"border-after-color",
			"border-after-precedence",
			"border-after-style",
			"border-after-width",
			"border-before-color",
			"border-before-precedence",
			"border-before-style",
			"border-before-width",
			"border-bottom",
			"border-bottom-color",
			"border-bottom-style",
			"border-bottom-width",
			"border-collapse",
			"border-color",
			"border-end-color",
			"border-end-precedence",
			"border-end-style",
			"border-end-width",
			"border-left",
			"border-left-color",
			"border-left-style",
			"border-left-width",
			"border-right",
			"border-right-color",
			"border-right-style",
			"border-right-width",
			"border-separation",
			"border-spacing",
			"border-start-color",
			"border-start-precedence",
			"border-start-style",
			"border-start-width",
			"border-style",
			"border-top",
			"border-top-color",
			"border-top-style",
			"border-top-width",
			"border-width",

			"bottom",
			"break-after",
			"break-before",

			"caption-side",
			"case-name",
			"case-title",

			"change-bar-class",
			"change-bar-color",
			"change-bar-offset",
			"change-bar-placement",
			"change-bar-style",
			"change-bar-width",

			"character",
			"clear",
			"clip",
			"color",
			"color-profile-name",
			"column-count",
			"column-gap",
			"column-number",
			"column-width",
			"content-height",
			"content-type",
			"content-width",
			"country",
			"cue",
			"cue-after",
			"cue-before",

			"destination-placement-offset",
			"direction",
			"display-align",
			"dominant-baseline",

			"elevation",
			"empty-cells",
			"end-indent",
			"ends-row",
			"extent",
			"external-destination",

			"float",
			"flow-map-name",
			"flow-map-reference",
			"flow-name",
			"flow-name-reference",
			"font",
			"font-family",
			"font-selection-strategy",
			"font-size",
			"font-size-adjust",
			"font-stretch",
			"font-style",
			"font-variant",
			"font-weight",
			"force-page-count",
			"format",

			"glyph-orientation-horizontal",
			"glyph-orientation-vertical",
			"grouping-separator",
			"grouping-size",

			"height",
			"hyphenate",
			"hyphenation-character",
			"hyphenation-keep",
			"hyphenation-ladder-count",
			"hyphenation-push-character-count",
			"hyphenation-remain-character-count",

			"id",
			"index-class",
			"index-key",
			"indicate-destination",
			"initial-page-number",
			"internal-destination",
			"intrinsic-scale-value",
			"intrusion-displace",

			"language",
			"last-line-end-indent",
			"leader-alignment",
			"leader-pattern",
			"leader-pattern-width",
			"left",
			"letter-spacing",
			"letter-value",
			"linefeed-treatment",
			"line-height",
			"line-height-shift-adjustment",
			"line-stacking-strategy",

			"margin",
			"margin-bottom",
			"margin-left",
			"margin-right",
			"margin-top",
			"marker-class-name",
			"master-name",
			"master-reference",
			"max-height",
			"maximum-repeats",
			"max-width",
			"media-usage",
			"merge-pages-across-index-key-references",
			"merge-ranges-across-index-key-references",
			"merge-sequential-page-numbers",
			"min-height",
			"min-width",

			"number-columns-repeated",
			"number-columns-spanned",
			"number-rows-spanned",

			"odd-or-even",
			"orphans",
			"overflow",

			"padding",
			"padding-after",
			"padding-before",
			"padding-bottom",
			"padding-end",
			"padding-left",
			"padding-right",
			"padding-start",
			"padding-top",
			"page-break-after",
			"page-break-before",
			"page-break-inside",
			"page-citation-strategy",
			"page-height",
			"page-number-treatment",
			"page-position",
			"page-width",
			"pause",
			"pause-after",
			"pause-before",
			"pitch",
			"pitch-range",
			"play-during",
			"position",
			"precedence",
			"provisional-distance-between-starts",
			"provisional-label-separation",

			"reference-orientation",
			"ref-id",
			"ref-index-key",
			"region-name",
			"region-name-reference",
			"relative-align",
			"relative-position",
			"rendering-intent",
			"retrieve-boundary",
			"retrieve-boundary-within-table",
			"retrieve-class-name",
			"retrieve-position",
			"retrieve-position-within-table",
			"richness",
			"right",
			"role",
			"rule-style",
			"rule-thickness",

			"scale-option",
			"scaling",
			"scaling-method",
			"score-spaces",
			"script",
			"show-destination",
			"size",
			"source-document",
			"span",
			"speak",
			"speak-header",
			"speak-numeral",
			"speak-punctuation",
			"speech-rate",
			"src",
			"start-indent",
			"starting-state",
			"starts-row",
			"stress",
			"suppress-at-line-break",
			"switch-to",

			"table-layout",
			"table-omit-footer-at-break",
			"table-omit-header-at-break",
			"target-presentation-context",
			"target-processing-context",
			"target-stylesheet",
			"text-align",
			"text-align-last",
			"text-altitude",
			"text-decoration",
			"text-depth",
			"text-indent",
			"text-shadow",
			"text-transform",
			"top",
			"treat-as-word-space",

			"unicode-bidi",

			"vertical-align",
			"visibility",
			"voice-family",
			"volume",

			"white-space",
			"white-space-collapse",
			"white-space-treatment",
			"widows",
			"width",

			"word-spacing",
			"wrap-option",
			"writing-mode",

			"xml:lang",

			"xmlns:fo",
			"xmlns:svg",
			"xmlns:ibex",
			"xmlns:msxsl",

			"z-index"
		};

		/// <summary>
		/// The three keep-* properties live here and appear nowhere in props, whose summary limits
		/// it to properties needing no further parsing.
		/// </summary>
		public static string[] keeps = new string[] {
			"keep-together",
			"keep-with-next",
			"keep-with-previous"
		};

		/// <summary>
		/// Space and dimension properties held apart from props; none of these seven names appears
		/// in that list.
		/// </summary>
		public static string[] spaces = new string[] {
			"block-progression-dimension",
			"inline-progression-dimension",
			"leader-length",
			"space-after",
			"space-before",
			"space-end",
			"space-start"
		};

	}

    /// <summary>
    /// Contract for turning one source element into an IntermediateFormatHeader. A processor
    /// recognises its element, types the header, then files it relative to the stack of open
    /// headers. None of the processors here pushes or pops that stack.
    /// </summary>
    abstract class HeaderProcessor
    {
        /// <summary>
        /// Stack Count that the placement checks treat as being directly inside root. Elements that
        /// must sit one level deeper compare against this value plus one.
        /// </summary>
        protected const int STACKSIZEWITHROOT = 1;
        /// <summary>
        /// Returns true and sets header.type when name is this processor's element; otherwise it
        /// returns false and leaves the header untouched. Some overrides also copy attributes into
        /// the header, or throw IbexException when a required attribute is missing.
        /// </summary>
        public abstract bool assignHeaderType(IntermediateFormatHeader header, string name, ibex4.collections.ExtendedMap<string, string> attributes);
        /// <summary>
        /// The implementation here is an exact, case-sensitive string comparison, with no prefix or
        /// namespace handling.
        /// </summary>
        public abstract bool matchesElementName(string name);
        /// <summary>
        /// Files the header into headers (the top-level list) or into the _subheaders of the header
        /// on top of headerStack. It throws IbexException when the element is nested where this
        /// processor does not allow it. headerStack holds IntermediateFormatHeader objects and is
        /// only read here.
        /// </summary>
        public abstract void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers);
        public abstract string getName();
    }

    /// <summary>
    /// Base for processors that map one fixed element name to one fixed EHeaderType. Its default
    /// placement appends to the top-level list with no nesting check.
    /// </summary>
    abstract class SimpleHeaderProcessor : HeaderProcessor
    {
        /// <summary>
        /// Protected so that overrides, such as the page-sequence one, can compare against it
        /// directly.
        /// </summary>
        protected string _name;
        /// <summary>
        /// Written by the default assignHeaderType only; overrides that set the type themselves
        /// never read it.
        /// </summary>
        private EHeaderType _type;

        public SimpleHeaderProcessor(string name, EHeaderType type)
        {
            _name = name; _type = type;
        }

        public override bool matchesElementName(string name)
        {
            // A null argument simply fails to match.
            return _name.Equals(name);
        }

        /// <summary>
        /// Attributes are ignored here; the element name alone decides.
        /// </summary>
        public override bool assignHeaderType(IntermediateFormatHeader header, string name, ibex4.collections.ExtendedMap<string, string> attributes)
        {
            if (_name.Equals(name))
            {
                header.type = _type;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Default placement: appends to the top-level headers list whatever the stack depth or the
        /// type of the header on top, so elements using it are accepted anywhere.
        /// </summary>
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            headers.push_back(header);
        }

        public override string getName()
        {
            return _name;
        }

    }

    
    /// <summary>
    /// root keeps the default placement, so its header lands in the top-level list.
    /// </summary>
    class HeaderProcessor_Root: SimpleHeaderProcessor {
        public HeaderProcessor_Root(): base("root", EHeaderType.root) {}
    }

    /// <summary>
    /// static-content headers carry the flow-name of their content and are filed only under a
    /// page-sequence header.
    /// </summary>
    class HeaderProcessor_StaticContent: SimpleHeaderProcessor {
        public HeaderProcessor_StaticContent() : base("static-content", EHeaderType.static_content) { }

        /// <summary>
        /// Compares against the literal element name rather than _name, which holds the same text.
        /// </summary>
        public override bool assignHeaderType(IntermediateFormatHeader header, string name, ibex4.collections.ExtendedMap<string, string> attributes)
        {
            if ("static-content".Equals(name))
            {
                // The type is stamped before the flow-name check, so a header that fails the check
                // has already been retyped when IbexException is thrown.
                header.type = EHeaderType.static_content;

                // retrieve which flow this belongs to
                if (attributes != null)
                    header.flowName = attributes.get("flow-name");

                // flow is a mandatory property
                if (ibex4.utils.helpers.StringHelper.empty(header.flowName)) throw new ibex4.exceptions.IbexException("found a static-content with missing or empty flow-name attribute");

                return true;
            }

            return false; // did not match this element
        }

        /// <summary>
        /// Requires a non-empty stack whose top header is a page_sequence; a page_sequence_wrapper
        /// or root on top is rejected. For root &gt; page-sequence &gt; static-content, the header
        /// joins the page-sequence's _subheaders.
        /// </summary>
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // retrieve whatever is on the top of the header stack - this should be the 
            // PageSequenceHeader
            if (headerStack.Count == 0) throw new ibex4.exceptions.IbexException("found static-content not inside page-sequence");
            IntermediateFormatHeader pageSequenceOrWrapper = (IntermediateFormatHeader)headerStack.Peek();
            // Only a direct page_sequence parent is accepted. Otherwise the error text names the
            // parent's type and, when header is non-null, its line number.
            if (pageSequenceOrWrapper.type == EHeaderType.page_sequence)
                pageSequenceOrWrapper._subheaders.push_back(header);
            else
                if (header != null)
                    throw new ibex4.exceptions.IbexException("Cannot have an fo:static-content contained in a " + pageSequenceOrWrapper.type.ToString() + " at line " + header.lineNumber.ToString());
                else
                    throw new ibex4.exceptions.IbexException("Cannot have an fo:static-content contained in a " + pageSequenceOrWrapper.type.ToString());
        }
    }

    /// <summary>
    /// declarations goes into the top-level list, but only when exactly one header is open.
    /// </summary>
    class HeaderProcessor_Declarations : SimpleHeaderProcessor
    {
        public HeaderProcessor_Declarations() : base("declarations", EHeaderType.declarations) { }

        /// <summary>
        /// The Count test does not look at the type of the single open header, so any one entry
        /// passes, not only root.
        /// </summary>
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // declarations should only exist directly above the root element
            if (headerStack.Count != HeaderProcessor.STACKSIZEWITHROOT) throw new ibex4.exceptions.IbexException("found declarations element not directly inside the root element");
            
            // use the superclass function now that we have verified ok
            base.updateHeaderStack(header, headerStack, headers);
        }
    }

    /// <summary>
    /// page-sequence-wrapper headers can nest inside one another, building a tree through
    /// _subheaders.
    /// </summary>
    class HeaderProcessor_PageSequenceWrapper : SimpleHeaderProcessor
    {
        public HeaderProcessor_PageSequenceWrapper() : base("page-sequence-wrapper", EHeaderType.page_sequence_wrapper) { }

        /// <summary>
        /// Example: root &gt; wrapper A &gt; wrapper B puts A in headers and B in A._subheaders;
        /// root &gt; page-sequence &gt; wrapper throws.
        /// </summary>
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            if (headerStack.Count > 0)
            {
                // retrieve whatever is on the top of the header stack - this should be the 
                // PageSequenceWrapperHeader or RootHeader
                IntermediateFormatHeader contextElement = (IntermediateFormatHeader)headerStack.Peek();
                // A wrapper directly under root joins the top-level list, so root's own
                // _subheaders never receive it here.
                if (contextElement.type == EHeaderType.root)
                    headers.push_back(header);
                else if (contextElement.type == EHeaderType.page_sequence_wrapper)
                    contextElement._subheaders.push_back(header);
                else
                    throw new ibex4.exceptions.IbexException("cannot have a page-sequence-wrapper contained in a " + contextElement.type.ToString());
            }
            else
            {
                // With an empty stack the wrapper becomes a top-level header with no parent check.
                headers.push_back(header);
            }
        }
    }

    /// <summary>
    /// page-sequence headers may sit under root or under a page-sequence-wrapper, and they record
    /// the flow map and starting page number.
    /// </summary>
    class HeaderProcessor_PageSequence : SimpleHeaderProcessor
    {
        public HeaderProcessor_PageSequence() : base("page-sequence", EHeaderType.page_sequence) { }
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // The test is strict greater-than, so with only one header open (Count 1) or an empty
            // stack, the header goes straight to headers without its parent being examined. For
            // root > wrapper > page-sequence, Count is 2 and the wrapper on top receives it.
            if (headerStack.Count > STACKSIZEWITHROOT)
            {
                // retrieve whatever is on the top of the header stack - this should be the 
                // PageSequenceWrapperHeader or RootHeader
                IntermediateFormatHeader contextElement = (IntermediateFormatHeader)headerStack.Peek();
                // Any other parent type at depth two or more, such as another page-sequence, is
                // rejected.
                if (contextElement.type == EHeaderType.page_sequence_wrapper)
                    contextElement._subheaders.push_back(header);
                else if (contextElement.type == EHeaderType.root)
                    headers.push_back(header);
                else
                    throw new ibex4.exceptions.IbexException("Cannot have a page-sequence contained in a " + contextElement.type.ToString());
            }
            else
            {
                headers.push_back(header);
            }
        }

        /// <summary>
        /// Matches against _name and sets the type directly instead of through the stored type.
        /// </summary>
        public override bool assignHeaderType(IntermediateFormatHeader header, string name, ibex4.collections.ExtendedMap<string, string> attributes)
        {
            if (_name.Equals(name))
            {
                header.type = EHeaderType.page_sequence;
                if (attributes != null)
                {
                    // If this leaves flowMapReference null, the implied fallback below applies; a
                    // null attributes map leads there too.
                    header.flowMapReference = attributes.get("flow-map-reference");
                    // Guarded by ContainsKey, so initialPageNumber stays null when the attribute
                    // is absent or attributes is null.
                    if (attributes.ContainsKey("initial-page-number"))
                        header.initialPageNumber = attributes.get("initial-page-number");
                }

                // if no flow map is specified, we use the implied one
                if (header.flowMapReference == null) header.flowMapReference = "implied";
                return true;
            }

            return false; // did not match this element
        }
    }

    /// <summary>
    /// flow headers record their flow-name and are accepted only directly under a page-sequence
    /// header.
    /// </summary>
    class HeaderProcessor_Flow : SimpleHeaderProcessor
    {
        public HeaderProcessor_Flow() : base("flow", EHeaderType.flow) { }

        /// <summary>
        /// Same placement rule as static-content: an empty stack or a parent that isn't a
        /// page_sequence throws, and the message covers both elements.
        /// </summary>
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // retrieve whatever is on the top of the header stack - this should be the 
            // PageSequenceHeader
            if (headerStack.Count == 0) throw new ibex4.exceptions.IbexException("found static-content or flow not inside page-sequence");
            IntermediateFormatHeader pageSequenceOrWrapper = (IntermediateFormatHeader)headerStack.Peek();
            if (pageSequenceOrWrapper.type == EHeaderType.page_sequence)
                pageSequenceOrWrapper._subheaders.push_back(header);
            else
                throw new ibex4.exceptions.IbexException("Cannot have a static-content or flow contained in a " + pageSequenceOrWrapper.type.ToString());
        }

        /// <summary>
        /// Like the static-content override, this sets the type before checking flow-name, so a
        /// failing header is already typed when IbexException is thrown.
        /// </summary>
        public override bool assignHeaderType(IntermediateFormatHeader header, string name, ibex4.collections.ExtendedMap<string, string> attributes)
        {
            if ("flow".Equals(name))
            {
                header.type = EHeaderType.flow;

                // retrieve which flow this belongs to
                if (attributes != null)
                    header.flowName = attributes.get("flow-name");

                // flow is a mandatory property
                if (ibex4.utils.helpers.StringHelper.empty(header.flowName)) throw new ibex4.exceptions.IbexException("found a flow with missing or empty flow-name attribute");

                return true;
            }

            return false; // did not match this element
        }
    }

    /// <summary>
    /// layout-master-set must be the child of the single open header; it then goes into the
    /// top-level list.
    /// </summary>
    class HeaderProcessor_LayoutMasterSet: SimpleHeaderProcessor
    {
        public HeaderProcessor_LayoutMasterSet() : base("layout-master-set", EHeaderType.layout_master_set) { }
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // layout-master-set should only exist directly above the root element
            if (headerStack.Count != HeaderProcessor.STACKSIZEWITHROOT) throw new ibex4.exceptions.IbexException("found layout-master-set element not directly inside the root element");
            // Reached only after the depth check, which rejects both an empty stack and deeper
            // nesting.
            base.updateHeaderStack(header, headerStack, headers);
        }
    }

    /// <summary>
    /// bookmark-tree follows the same depth rule as layout-master-set before joining the top-level
    /// list.
    /// </summary>
    class HeaderProcessor_BookmarkTree: SimpleHeaderProcessor
    {
        public HeaderProcessor_BookmarkTree() : base("bookmark-tree", EHeaderType.bookmark_tree) { }
        /// <summary>
        /// Count must equal STACKSIZEWITHROOT exactly, so an empty stack and any depth above one
        /// both throw.
        /// </summary>
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // bookmark-tree should only exist directly above the root element
            if (headerStack.Count != HeaderProcessor.STACKSIZEWITHROOT) throw new ibex4.exceptions.IbexException("found a bookmark-tree element not directly inside the root element");
            base.updateHeaderStack(header, headerStack, headers);
        }
    }

    /// <summary>
    /// folio-prefix must sit directly in a page-sequence and is stored among that page-sequence's
    /// _subheaders.
    /// </summary>
    class HeaderProcessor_FolioPrefix : SimpleHeaderProcessor
    {
        public HeaderProcessor_FolioPrefix() : base("folio-prefix", EHeaderType.folio_prefix) { }
        /// <summary>
        /// Needs at least two open headers, then checks the type of the top one. For root &gt;
        /// page-sequence &gt; folio-prefix, Count is 2 with page_sequence on top, so it is
        /// accepted; root &gt; folio-prefix has Count 1 and throws.
        /// </summary>
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // should only exist directly above a page-sequence element
            if (headerStack.Count < (HeaderProcessor.STACKSIZEWITHROOT + 1)) throw new ibex4.exceptions.IbexException("found a folio-prefix element not directly inside the a page-sequence element");
            // retrieve whatever is on the top of the header stack - this should be the 
            // PageSequenceHeader
            IntermediateFormatHeader pageSequenceOrWrapper = (IntermediateFormatHeader)headerStack.Peek();
            // FPageSequenceOrPageSequenceWrapperIterator passes over this entry when walking the
            // _subheaders, since its type is neither page_sequence nor page_sequence_wrapper.
            if (pageSequenceOrWrapper.type == EHeaderType.page_sequence)
                pageSequenceOrWrapper._subheaders.push_back(header);
            else
                throw new ibex4.exceptions.IbexException("Cannot have a folio-prefix contained in a " + pageSequenceOrWrapper.type.ToString());
        }
    }

    /// <summary>
    /// folio-suffix mirrors folio-prefix: it needs at least two open headers and a page_sequence on
    /// top.
    /// </summary>
    class HeaderProcessor_FolioSuffix : SimpleHeaderProcessor
    {
        public HeaderProcessor_FolioSuffix() : base("folio-suffix", EHeaderType.folio_suffix) { }
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // should only exist directly above a page-sequence element
            if (headerStack.Count < (HeaderProcessor.STACKSIZEWITHROOT+1)) throw new ibex4.exceptions.IbexException("found a folio-suffix element not directly inside the a page-sequence element");
            // retrieve whatever is on the top of the header stack - this should be the 
            // PageSequenceHeader
            IntermediateFormatHeader pageSequenceOrWrapper = (IntermediateFormatHeader)headerStack.Peek();
            // Stored beside the page-sequence's flow, static-content and folio-prefix entries in
            // the same _subheaders list.
            if (pageSequenceOrWrapper.type == EHeaderType.page_sequence)
                pageSequenceOrWrapper._subheaders.push_back(header);
            else
                throw new ibex4.exceptions.IbexException("Cannot have a folio-suffix contained in a " + pageSequenceOrWrapper.type.ToString());
        }
    }

    /// <summary>
    /// Matches the element name script but stamps the header EHeaderType.javascript; like
    /// declarations, it must be the child of the single open header.
    /// </summary>
    class HeaderProcessor_Script : SimpleHeaderProcessor
    {
        public HeaderProcessor_Script() : base("script", EHeaderType.javascript) { }
        public override void updateHeaderStack(IntermediateFormatHeader header, System.Collections.Stack headerStack, ibex4.formattingobjects.ExtendedList<object> headers)
        {
            // script should only exist directly above the root element
            if (headerStack.Count != HeaderProcessor.STACKSIZEWITHROOT) throw new ibex4.exceptions.IbexException("found a script element not directly inside the root element");
            // Runs only after the exact-depth check passes, then appends to the top-level list.
            base.updateHeaderStack(header, headerStack, headers);
        }
    }

    /// <summary>
    /// The pdfx, pdfa, pdfua, rolemap, properties, attachments, security and viewer-preferences
    /// processors all keep the default matching and placement, so their headers go to the top-level
    /// list at any nesting depth.
    /// </summary>
    class HeaderProcessor_PDFX : SimpleHeaderProcessor
    {
        public HeaderProcessor_PDFX() : base("pdfx", EHeaderType.PDF_X) { }
    }

    class HeaderProcessor_PDFA : SimpleHeaderProcessor
    {
        public HeaderProcessor_PDFA() : base("pdfa", EHeaderType.PDF_A) { }
    }

    class HeaderProcessor_PDFUA : SimpleHeaderProcessor
    {
        public HeaderProcessor_PDFUA() : base("pdfua", EHeaderType.PDF_UA) { }
    }

    /// <summary>
    /// Matching is case-sensitive, so only the exact lower-case name rolemap produces a Rolemap
    /// header.
    /// </summary>
    class HeaderProcessor_Rolemap : SimpleHeaderProcessor
    {
        public HeaderProcessor_Rolemap() : base("rolemap", EHeaderType.Rolemap) { }
    }

    class HeaderProcessor_Properties : SimpleHeaderProcessor
    {
        public HeaderProcessor_Properties() : base("properties", EHeaderType.properties) { }
    }


    /// <summary>
    /// The element name attachments maps to EHeaderType.attach.
    /// </summary>
    class HeaderProcessor_Attachments : SimpleHeaderProcessor
    {
        public HeaderProcessor_Attachments() : base("attachments", EHeaderType.attach) { }
    }

    class HeaderProcessor_Security : SimpleHeaderProcessor
    {
        public HeaderProcessor_Security() : base("security", EHeaderType.security) { }
    }

    class HeaderProcessor_ViewerPreferences : SimpleHeaderProcessor
    {
        public HeaderProcessor_ViewerPreferences() : base("viewer-preferences", EHeaderType.viewer_preferences) { }

    }
}
