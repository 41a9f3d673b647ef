namespace ibex4.destinations.pdf
{
    using ibex4.formattingobjects;
    using ibex4.renderer;

    class FDeferredLine
    {
        private FLogicalPageNum LogicalPageNumber;
        private FPDFObjectNum _objectNumber;

        private string _name;
        private int _saved_inline_progression_dimension;
        private FFOLine _line;
        private FTransform _transform;

        /**
         Creates an object for a deferred line.
         <p>
         For next time, it is only necessary to save the inline progression dimension and the InlineAreaInfoList, not the whole line.
         <p>
         The inline progression dimension is in multiples of 1/1000 pt (mPt).
         @param	line	the FOLine object
         @param	line_transform	the Transform object
         @param	inline_progression_dimension	the inline progression dimension
         */
        public FDeferredLine(FRenderingContext rc,
            FFOLine line,
            FTransform line_transform,
            FLogicalPageNum InLogicalPageNumber,
            int inline_progression_dimension)
        {
            this._line = line;
            // Flags the line itself so later stages can tell its content is filled in afterwards.
            if (_line != null) _line.bIsDeferred = true;
            this.LogicalPageNumber = InLogicalPageNumber;
            this._saved_inline_progression_dimension = inline_progression_dimension;
            // The name is "DL" followed by the counter in lowercase hex, so the third deferred
            // line gets "DL2"; the post-increment keeps names unique within one rendering context.
            System.Text.StringBuilder sb = new();   // to improve the performance of using "DL" + Integer.toString(rc.DeferredLineCounter++, 16)
            sb.Append("DL").Append(System.Convert.ToString(rc.DeferredLineCounter++, 16));
            this._name = sb.ToString();
            this._transform = line_transform;
            // The stored transform is detached from whatever object it previously pointed at, so
            // the deferred line holds only the matrix.
            this._transform.transformed_object = null;
        }

        public int getSavedInlineProgressionDimension()
        {
            return _saved_inline_progression_dimension;
        }

        /// <summary>
        /// Always reports physical page zero; only the logical page number is kept.
        /// </summary>
        public FPhysicalPageNum getPhysicalPageNumber()
        {
            return new FPhysicalPageNum(0);
        }

        public FLogicalPageNum getLogicalPageNumber()
        {
            return this.LogicalPageNumber;
        }

        public void setObjectNumber(FPDFObjectNum n)
        {
            this._objectNumber = n;
        }

        public FPDFObjectNum getPDFObjectNumber()
        {
            return this._objectNumber;
        }

        public string getName()
        {
            return this._name;
        }

        public FFOLine getLine()
        {
            return this._line;
        }

        /// <summary>
        /// Drops the reference to the line once it is no longer needed; getLine returns null
        /// afterwards.
        /// </summary>
        public void clearLine()
        {
            this._line = null;
        }

        public FTransform getTransform()
        {
            return this._transform;
        }
    }
}
