/*
 * Abstract base for objects written to a page, holding an FTransform set by callers and writing
 * PDF through writeAsPDF with the current text state.
 */
namespace ibex4.destinations.pdf
{
    using ibex4.renderer;
    using ibex4.interfaces;

    abstract class GraphicObject : IWriteable_NeedsPageState
    {
        protected FTransform _transform;
        abstract public void writeAsPDF(FRenderingContext rc, FTextState s);

        public void setTransform(FTransform transform)
        {
            this._transform = transform;
        }

        public FTransform getTransform()
        {
            return this._transform;
        }
    }
}
