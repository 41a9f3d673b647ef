using ibex4.formattingobjects;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.visitors
{
    /// <summary>
    /// Before a tagged (PDF/UA) page is written, gives each area without a language the xml:lang
    /// of the nearest enclosing area that has one, so that lines and words made during layout tag
    /// their text. The page takes the first language found on it.
    /// </summary>
    internal class PreRenderSetXMLLang : VisitorWithStack
    {
        private FRenderingContext _rc;
        private FLogicalPage _page;

        public PreRenderSetXMLLang(FRenderingContext rc)
        {
            _rc = rc;
        }

        public override bool getVisitFormattedElements()
        {
            return true;
        }

        public override bool getVisitInlineContent()
        {
            return true;
        }

        public override bool getVisitPageReferenceArea()
        {
            return true;
        }

        public override void visit(ObjectWithAttributes target)
        {
            if (target == null)
            {
                return;
            }
            if (target is FLogicalPage)
            {
                _page = (FLogicalPage)target;
            }
            if (target.XmlLang == null)
            {
                // The target is on top of the stack; its ancestors are below it.
                ExtendedList<ObjectWithAttributes> stack = getImplStackCopy();
                for (int i = stack.Count - 2; i >= 0; i--)
                {
                    if (stack[i] != null && stack[i].XmlLang != null)
                    {
                        target.XmlLang = stack[i].XmlLang;
                        break;
                    }
                }
            }
            if (_page != null && _page.XmlLang == null && target.XmlLang != null)
            {
                _page.XmlLang = target.XmlLang;
            }
        }
    }
}
