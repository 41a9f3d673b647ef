/*
 * Handles a script start tag: it creates and registers a JavascriptNode, builds its properties
 * from the attributes, pushes it, and gives the context a fresh code block for the script text.
 */
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.reading.javascript
{
    internal class ScriptEventHandler : XMLEventHandler
    {
        public override void OnStart(FRenderingContext rc, XMLEvent evnt)
        {
            JavascriptNode jsnode = new JavascriptNode(rc);
            rc.setJavascriptNode(jsnode);
            jsnode.createProperties(evnt.context, evnt.attrs);
            evnt.context.push(jsnode);

            xml.JavascriptCodeBlock jsblock = new xml.JavascriptCodeBlock();
            rc.setJavascriptCodeBlock(jsblock);
        }
    }
}
