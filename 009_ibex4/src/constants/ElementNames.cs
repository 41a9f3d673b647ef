/*
 * Names the local names of formatting object elements, for comparison with element names in the
 * document. Each value is a bare local name with no namespace prefix. Being const, each string is
 * copied into every assembly that uses it at compile time, so changing a value needs those callers
 * rebuilt. The constants are grouped only loosely, by area: page masters, regions, flows, blocks
 * and inlines, lists, indexes, tables and multi-switching objects.
 */
using ibex4;

namespace ibex4.constants {
    /// <summary>
    ///     This class stores constant element names found in the Formatting Object document.
    /// </summary>
    internal class ElementNames {
        public const string BLOCK = "block";
        public const string BLOCK_CONTAINER = "block-container";
        public const string BASIC_LINK = "basic-link";
        public const string BEGIN_INDEX_RANGE = "begin-index-range";
        public const string BIDI_OVERRIDE = "bidi-override";
        public const string BOOKMARK_TREE = "bookmark-tree";
        public const string BOOKMARK = "bookmark";
        public const string BOOKMARK_TITLE = "bookmark-title";
        /// <summary>
        /// Page master selection names appear here and again further down; the list is neither
        /// alphabetical nor ordered by nesting, so search the whole class before adding a name.
        /// </summary>
        public const string CONDITIONAL_PAGE_MASTER_REFERENCE = "conditional-page-master-reference";
        public const string CHARACTER = "character";
        public const string COLOR_PROFILE = "color-profile";
        public const string CHANGE_BAR_BEGIN = "change-bar-begin";
        public const string CHANGE_BAR_END = "change-bar-end";
        public const string DECLARATIONS = "declarations";
        public const string EXTERNAL_GRAPHIC = "external-graphic";
        public const string END_INDEX_RANGE = "end-index-range";
        /// <summary>
        /// These are element names, distinct both from the REGION_START and REGION_END elements
        /// below and from the xsl-region-extension region names in RegionNames.
        /// </summary>
        public const string EXTENSION_REGION_START = "extension-region-start";
        public const string EXTENSION_REGION_END = "extension-region-end";
        public const string FLOW = "flow";
        public const string FOOTNOTE = "footnote";
        public const string FOOTNOTE_BODY = "footnote-body";
        public const string FLOAT = "float";
        /// <summary>
        /// Flow map elements: a flow-assignment pairs a flow-source-list of flow-name-specifier
        /// children with a flow-target-list of region-name-specifier children.
        /// </summary>
        public const string FLOW_MAP = "flow-map";
        public const string FLOW_ASSIGNMENT = "flow-assignment";
        public const string FLOW_SOURCE_LIST = "flow-source-list";
        public const string FLOW_TARGET_LIST = "flow-target-list";
        public const string FLOW_NAME_SPECIFIER = "flow-name-specifier";
        public const string FOLIO_PREFIX = "folio-prefix";
        public const string FOLIO_SUFFIX = "folio-suffix";
        public const string REGION_NAME_SPECIFIER = "region-name-specifier";
        public const string INLINE = "inline";
        public const string INLINE_CONTAINER = "inline-container";
        public const string INITIAL_PROPERTY_SET = "initial-property-set";
        public const string INSTREAM_FOREIGN_OBJECT = "instream-foreign-object";
        public const string LAYOUT_MASTER_SET = "layout-master-set";
        public const string LIST_BLOCK = "list-block";
        public const string LIST_ITEM = "list-item";
        public const string LIST_ITEM_LABEL = "list-item-label";
        public const string LIST_ITEM_BODY = "list-item-body";
        public const string LEADER = "leader";
        public const string MARKER = "marker";
        /// <summary>
        /// Multi-switch family: a multi-switch holds multi-case children, and a multi-toggle inside
        /// one case switches to another.
        /// </summary>
        public const string MULTI_TOGGLE = "multi-toggle";
        public const string MULTI_SWITCH = "multi-switch"; 
        public const string MULTI_PROPERTIES = "multi-properties"; 
        public const string MULTI_PROPERTY_SET = "multi-property-set"; 
        public const string MULTI_CASE = "multi-case"; 
        /// <summary>
        /// INDEX_RANGE_BEGIN and INDEX_RANGE_END hold different strings from BEGIN_INDEX_RANGE and
        /// END_INDEX_RANGE above, so a comparison against one pair never matches the other
        /// spelling.
        /// </summary>
        public const string INDEX_PAGE_CITATION_LIST = "index-page-citation-list";
        public const string INDEX_KEY_REFERENCE = "index-key-reference";
        public const string INDEX_PAGE_NUMBER_PREFIX = "index-page-number-prefix";
        public const string INDEX_PAGE_NUMBER_SUFFIX = "index-page-number-suffix";
        public const string INDEX_PAGE_CITATION_LIST_SEPARATOR = "index-page-citation-list-separator";
        public const string INDEX_PAGE_CITATION_RANGE_SEPARATOR = "index-page-citation-range-separator";
        public const string INDEX_RANGE_BEGIN = "index-range-begin";
        public const string INDEX_RANGE_END = "index-range-end";
        /// <summary>
        /// Several names are prefixes of others, such as page-sequence of page-sequence-wrapper and
        /// page-sequence-master, or table of table-cell, so matching must compare whole strings.
        /// </summary>
        public const string PAGE_SEQUENCE = "page-sequence";
        public const string PAGE_SEQUENCE_WRAPPER = "page-sequence-wrapper";
        public const string PAGE_SEQUENCE_MASTER = "page-sequence-master";
        public const string PAGE_NUMBER = "page-number";
        public const string PAGE_NUMBER_CITATION = "page-number-citation";
        /// <summary>
        /// PAGE_NUMBER_CITATION_LAST cites the last page of the referenced content, where
        /// PAGE_NUMBER_CITATION cites the first.
        /// </summary>
        public const string PAGE_NUMBER_CITATION_LAST = "page-number-citation-last";
        public const string REGION_BODY = "region-body";
        public const string REGION_BEFORE = "region-before";
        public const string REGION_AFTER = "region-after";
        public const string REGION_START = "region-start";
        public const string REGION_END = "region-end";
        public const string RETRIEVE_MARKER = "retrieve-marker";
        public const string RETRIEVE_TABLE_MARKER = "retrieve-table-marker";
        public const string REPEATABLE_PAGE_MASTER_REFERENCE = "repeatable-page-master-reference";
        public const string REPEATABLE_PAGE_MASTER_ALTERNATIVES = "repeatable-page-master-alternatives";
        /// <summary>
        /// ROOT is the document element; every other formatting object nests below it.
        /// </summary>
        public const string ROOT = "root";
        public const string SIMPLE_PAGE_MASTER = "simple-page-master";
        public const string SINGLE_PAGE_MASTER_REFERENCE = "single-page-master-reference";
        public const string SCALING_VALUE_CITATION = "scaling-value-citation";
        public const string STATIC_CONTENT = "static-content";
        /// <summary>
        /// TABLE has the same value as ERetrieveBoundaryWithinTableConstants.TABLE, but one is an
        /// element name and the other a property value.
        /// </summary>
        public const string TABLE = "table";
        public const string TABLE_FOOTER = "table-footer";
        public const string TABLE_HEADER = "table-header";
        public const string TABLE_BODY = "table-body";
        public const string TABLE_CELL = "table-cell";
        public const string TABLE_ROW = "table-row";
        public const string TABLE_COLUMN = "table-column";
        public const string TABLE_CAPTION = "table-caption";
        /// <summary>
        /// TABLE_AND_CAPTION groups a TABLE_CAPTION and its TABLE as siblings.
        /// </summary>
        public const string TABLE_AND_CAPTION = "table-and-caption";
        public const string TITLE = "title";
        /// <summary>
        /// WRAPPER carries inherited properties for its children without generating areas of its
        /// own.
        /// </summary>
        public const string WRAPPER = "wrapper";
    }
}
