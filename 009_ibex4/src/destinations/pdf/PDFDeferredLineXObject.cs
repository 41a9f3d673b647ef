namespace ibex4.destinations.pdf
{
    using ibex4.collections;
    using ibex4.interfaces;
    using ibex4.renderer;

    /// <summary>
    /// A form XObject that stands in for a deferred line on a page; its content is written later.
    /// </summary>
    class PDFDeferredLineXObject : FormXObject, IEnumerateUsedFonts
    {
        /** page numbers */
        private FLogicalPageNum _logical_page_number = new(0);
        /// <summary>
        /// Starts at page zero and is never set by the constructor.
        /// </summary>
        private FPhysicalPageNum _physical_page_number = new(0);

        /**
         Creates an empty object.
         */
        public PDFDeferredLineXObject(FRenderingContext rc,
            FLogicalPageNum logical,
            FPDFObjectNum objnumber)
            : base(rc, objnumber)
        {
            this._logical_page_number = logical;
        }

        /**
         Returns true if this XObject uses fonts.
         @return	boolean
         */
        protected override bool getUsesFonts()
        {
            // Always true, so font resources are gathered for this object even though getFonts
            // adds none.
            return true;
        }

        /**
         Collects the fonts used; this object adds none itself.
         @see	#getUsesFonts
         */
        public void getFonts(FRenderingContext rc, ExtendedMap<object, object> putHere)
        {
        }
    }
}
