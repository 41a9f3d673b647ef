/*
 * Holds code text accumulated in one public StringBuilder, with no other behaviour.
 */
using System.Text;

namespace ibex4.xml
{
    class JavascriptCodeBlock
    {
        public StringBuilder code = new StringBuilder();

        public JavascriptCodeBlock()
        {
        }
    }
}
