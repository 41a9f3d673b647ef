/*
 * Reads the security element from the intermediate format's security iterator and stops at its end
 * tag, when a SecurityNode is on top of the stack; character data is ignored.
 */
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.reading.security
{
    internal class SecurityReader : XMLEventReader
    {
        public SecurityReader()
        {
            _eventMap.Add("security", new SecurityEventHandler());
        }

        protected override IFIterator getIterator(FIntermediateFormat iform)
        {
            return iform.getSecurityIterator();
        }

        protected override bool finished(ObjectWithAttributes node)
        {
            return node is SecurityNode;
        }
    }
}
