/*
 * Base visitor whose hooks all do nothing; getFinished defaults to true and every visit-scope flag
 * defaults to false, so a subclass overrides only the hooks and flags it needs.
 */
using ibex4.logical;

namespace ibex4.interfaces
{
	// Part of the visitor stuff
	internal abstract class IVisitor
	{
		public virtual void visit(ObjectWithAttributes target)
		{
		}

		public virtual void push(ObjectWithAttributes node)
		{
		}

		public virtual void pop()
		{
		}

		public virtual bool getFinished()
		{
			return true;
		}

		public virtual bool getVisitFormattedElements()
		{
			return false;
		}

		public virtual bool getVisitInlineContent()
		{
			return false;
		}

		public virtual bool getVisitPageReferenceArea()
		{
			return false;
		}

		public virtual bool getIsaBreakFindingVisitor()
		{
			return false;
		}
	}
}
