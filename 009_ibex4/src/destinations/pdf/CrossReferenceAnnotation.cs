using ibex4.collections;
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.destinations.pdf
{
    /// <summary>
    /// Cross reference link that points to an internal destination
    /// </summary>
    class CrossReferenceAnnotation : FAnnotation, IWriteableAsPDF
    {
        private string InternalDestination;
        /// <summary>
        /// Tells an attribute that is present but yields null apart from a missing one, which
        /// changes the warning text below.
        /// </summary>
        private bool bInternalDestinationPropertyExists = false;
        public bool bCreatedByPDFA = false;

        /// <summary>
        /// Keep a record of the WordBase this FCrossReferenceAnnotation annotation was made from so it can be recalculated later.
        /// </summary>
        public WordBase CreatedFromWord = null;

        public CrossReferenceAnnotation(FPDFObjectNum number, bool bInCreatedByPDFA, WordBase InCreatedFromWord)
            : base(number)
        {
            bCreatedByPDFA = bInCreatedByPDFA;
            CreatedFromWord = InCreatedFromWord;
        }

        /// <summary>
        /// Only a property set directly on the source counts, and inherited values are ignored. A
        /// null source leaves both fields unset.
        /// </summary>
        public override void cachePropertiesOfSourceObject(FRenderingContext rc, ObjectWithAttributes source)
        {
            if (source != null)
            {
                if (source.GetHasPropertyNotInherited(Ids.INTERNAL_DESTINATION))
                {
                    bInternalDestinationPropertyExists = true;
                    InternalDestination = source.@get(Ids.INTERNAL_DESTINATION).getString(source);
                }
            }
        }


        public override void makePDFObjects(FRenderingContext rc, ExtendedList<object> objs)
        {
            setFieldsInBaseClass(rc);

            bool bIsFileAttachmentAnnotation = false;


            // Is the internal destination an embedded file?
            if (bInternalDestinationPropertyExists && InternalDestination != null && rc.getIdIsEmbeddedFile(InternalDestination))
            {
                bIsFileAttachmentAnnotation = true;
            }

            if (bIsFileAttachmentAnnotation)
            {
                addEntry(Names.SUBTYPE, Names.FILEATTACHMENT);
                addEntry(Names.NAME, Names.GRAPH);

                //We need to grab the dictionary that contains the stream for the attachment
                PDFDictionary Embedded = rc.getEmbeddedFileNumber(InternalDestination);

                //Put a reference to the embedded file, not its contents
                addEntry(Names.FS, new IndirectReference(Embedded));
            }
            else
            {
                addEntry(Names.SUBTYPE, Names.LINK);
            }

            // let the WordBase generate the placement records for us
            if (bCreatedByPDFA == false)
            {
                // Cleared first so records from an earlier call are not kept when the word
                // regenerates them.
                TransformedPlacementRecords.Clear();
                if (CreatedFromWord != null)
                {
                    CreatedFromWord.GeneratePlacementRecords(this);
                }

                // Corners are derived from the transformed records, and they must be set before
                // Rect is written below. PDFA-created annotations keep their existing Corners.
                UpdatePlacementRecordsFromTransforms();

                UpdateCornersFromPlacementRecords();

                UpdatePlacementRecordsFromTransforms();
            }

            PrimitiveArrayOfFloats pint = new PrimitiveArrayOfFloats(Corners);
            addEntry(Names.RECT, pint);

            if (InternalDestination == null)
            {
                if (bInternalDestinationPropertyExists == true)
                {
                    Logger.getLogger().warning("element has empty internal-destination attribute");
                }
                else
                {
                    Logger.getLogger().warning("element has no internal-destination attribute");
                }
                // A missing destination still yields a link after the warning, using this
                // fallback.
                InternalDestination = "X";
            }

            // With LinkShowBorders off, the border array is all zeros.
            int[] BorderArray = rc.Settings.LinkShowBorders ? new int[] { 255, 1, 1 } : new int[] { 0, 0, 0 };

            // Only a non-empty destination adds Border and Dest and pushes the object; otherwise
            // objs is left unchanged.
            if (InternalDestination != null && InternalDestination.Length > 0)
            {
                var pint3 = new PrimitiveArrayOfInts(BorderArray);
                addEntry(Names.BORDER, pint3);

                // Dest as a pdf string containing the internal destination
                addEntry(Names.DEST, PrimitiveFactory.makeString(InternalDestination, rc.getDocument(), this));

                objs.push_back(new RenderedObject(rc, this));
            }
        }
    }
}
