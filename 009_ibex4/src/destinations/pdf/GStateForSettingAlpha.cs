using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.renderer;

namespace ibex4.destinations.pdf
{
    class GStateForSettingAlpha : NamedExtendedGraphicsState
    {
        private int _alpha = 0;

        /// <summary>
        /// Alpha 0–255 maps to 0–1, so 0 gives 0 and 128 gives about 0.502. Stroking sets CA;
        /// otherwise ca is set.
        /// </summary>
        public GStateForSettingAlpha(FPDFObjectNum sequenceForName, int alpha, bool stroking)
            : base(sequenceForName)
        {
            this._alpha = alpha;

            // The way Alpha works, if the Fox Alpha which is range 0-255 is 0 then the PDF alpha should be 0
            if (stroking)
            {
                addEntry(Names.CA, new PrimitiveFloat(_alpha / 255f));
            }
            else
            {
                addEntry(Names.ca, new PrimitiveFloat(_alpha / 255f));
            }
        }

        public virtual void MakePDFObjects(FRenderingContext rc, ExtendedList<object> objs)
        {
            objs.push_back(new RenderedObject(rc, this));
        }
    }
}
