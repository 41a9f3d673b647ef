/*
 * Abstract base for inline words. It keeps the text runs made for each word so that
 * GeneratePlacementRecords can turn them into placement records on an annotation. It also supplies
 * the default word writer, an auto-width calculation that only checks specified widths, and
 * visitor support.
 */
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;

namespace ibex4.formattingobjects.inline {
    abstract class WordBase : FInlineLevelNode {

        /// <summary>
        /// Runs created for this word; each run with a positive BPD becomes one placement record.
        /// </summary>
        public ExtendedList<FRun> TextRunObjectsCreatedByThisWord = new ExtendedList<FRun>();

        public WordBase(FRenderingContext rc)
            : base(rc) {
        }

        public WordBase(FRenderingContext rc, float InFontSize, logical.FLogicalPage page)
            : base(rc) {
            FontSize = InFontSize;
        }

        public override void calculateWidth(FRenderingContext rc, 
            FInlineLevelNode previousOnLine) {
            // Only an empty word is recomputed here; a non-empty word keeps its current width.
            if (empty()) {
                recalculateWidth();
                return;
            }
        }

        public virtual bool getShouldCreateTextObject(FRenderingContext rc) {
            return true;
        }

        public virtual IPDFWriter getWriter() {
            return WriterFactory.wordWriter;
        }


        public virtual void GeneratePlacementRecords(FAnnotation InAnnotation) {

            if (InAnnotation == null || TextRunObjectsCreatedByThisWord == null) {
                return;
            }

            foreach (FRun TextRun in TextRunObjectsCreatedByThisWord) {

                int BPD = TextRun.RunAllocationBPD;
                int IPD = TextRun.RunAllocationIPD;

                // Runs with zero or negative BPD produce no record.
                if (BPD > 0) {
                    int AscenderOffsetFactor    = TextRun.getLocalSpaceBeforeOffset();

                    FPlacementRecord newRecord = new FPlacementRecord();
                    newRecord.LocalSpaceStartOffset   = TextRun.getLocalSpaceStartOffset();
                    newRecord.LocalSpaceBeforeOffset  = AscenderOffsetFactor;
                    newRecord.LocalSpaceBeforeOffset = 0;
                    newRecord.CachedFontSize = TextRun.CachedFontSize;
                    newRecord.WidthMPS = IPD;
                    newRecord.HeightMPS = BPD;
                    // Each record carries the run's transform and font size, with its IPD as width
                    // and its BPD as height.
                    newRecord.Transform = TextRun.TransformToStartOfRun;

                    InAnnotation.addPlacementRecord(newRecord);
                }
            }
        }

        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth) {
            AutoData data = new AutoData();
            checkForSpecifiedWidths(data);
            return data;
        }

        public override void accept(IVisitor visitor) {
            // Push, visit and pop bracket the visit of this node on the visitor's stack.
            visitor.push(this);
            visitor.visit(this);
            visitor.pop();
        }
    }
}
