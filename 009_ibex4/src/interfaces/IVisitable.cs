/*
 * Visitor pattern hook: accept hands the object to an IVisitor.
 */
namespace ibex4.interfaces
{
	internal interface IVisitable
	{
		void accept(IVisitor visitor);
	}
}
