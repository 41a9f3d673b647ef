/*
 * Kinds of section header in the intermediate format, such as page sequences, flows, static
 * content, declarations, bookmarks, markers, and PDF/A, PDF/X or PDF/UA settings.
 */
namespace ibex4.intermediateformat
{
     enum EHeaderType { undefined, page_sequence_wrapper, page_sequence,
         flow, static_content, layout_master_set, declarations, bookmark_tree,
         marker, root, javascript, PDF_A, PDF_X, PDF_UA, properties,
         folio_prefix, folio_suffix, security, viewer_preferences,
         attach, Rolemap };
}
