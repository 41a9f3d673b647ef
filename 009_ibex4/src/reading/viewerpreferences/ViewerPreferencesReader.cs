/*
 * Reads the viewer-preferences element from its own iterator in the intermediate format, sends the
 * start tag to ViewerPreferencesEventHandler, and stops at the end tag where a
 * ViewerPreferencesNode is on top of the stack; text is ignored.
 */
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.reading.viewerpreferences
{
    internal class ViewerPreferencesReader : XMLEventReader
    {
        public ViewerPreferencesReader()
        {
            _eventMap.Add("viewer-preferences", new ViewerPreferencesEventHandler());
        }

        protected override IFIterator getIterator(FIntermediateFormat iform)
        {
            return iform.getViewerPreferencesIterator();
        }

        protected override bool finished(ObjectWithAttributes node)
        {
            return node is ViewerPreferencesNode;
        }
    }
}
