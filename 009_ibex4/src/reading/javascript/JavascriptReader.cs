/*
 * Reads the script element from the intermediate format's JavaScript iterator and collects its
 * text into the rendering context's code block. ScriptEventHandler creates the node and code block
 * at the start tag, character data is appended as it arrives, and reading stops at the end element
 * where a JavascriptNode is on top of the stack.
 */
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.reading.javascript
{
    internal class JavascriptReader : XMLEventReader
    {
        public JavascriptReader()
        {
            _eventMap.Add("script", new ScriptEventHandler());
        }

        protected override IFIterator getIterator(FIntermediateFormat iform)
        {
            return iform.getJavascriptIterator();
        }

        protected override bool finished(ObjectWithAttributes node)
        {
            return node is JavascriptNode;
        }

        protected override void characters(FRenderingContext rc, ibex4.xml.XMLContext context, string text)
        {
            var js = rc.getJavascriptCodeBlock();
            if (js != null)
            {
                js.code.Append(text);
            }
        }
    }
}
