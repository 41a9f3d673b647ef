namespace ibex4.regions {
    using System;
    using ibex4.formattingobjects;
    using ibex4.logical;
    using ibex4.renderer;
    using ibex4.layout;

    /// <summary>
    ///     This subregion does not have directly child content,  just FSpanReferenceArea
    /// </summary>
    internal class FootnoteReferenceArea : SubRegion {
        public FootnoteReferenceArea(FRenderingContext rc) : base(rc) {
        }

        /// <summary>
        ///     This one is used to implement this rule:
        ///         "If only part of the fo:footnote fits on the first..." 
        ///         "...area, the entire footnote will be moved to the next..."
        ///         "...area."
        /// </summary>
        public void retainOnlyFootnotesInSolution(FRenderingContext rc, FORegion region, FSolution best, ExtendedList<int> anchors_in_region, ExtendedList<FOFootnoteBody> overflowFootnotes) {
            // Both this overload and the count-based one below follow the same order: move the
            // dropped footnotes to the overflow list, truncate the pending list, then trim the
            // laid-out area and re-measure its height.
            ExtendedList<FOFootnoteBody> pendingFootnotes = region.getUnpositionedFootnoteBlocks();
            if ((pendingFootnotes == null) || pendingFootnotes.empty()) {
                return;
            }


            // With no solution there is no count to keep, so the pending list and the footnote
            // area are left exactly as they were.
            if ((best == null)) {
                return;
            }
            // These footnotes will not be used, leave them to try and fit on the next page.
            ExtendedList<FOFootnoteBody> discardedFootnotes = pendingFootnotes.tail(best.footnote_count);


            if (!discardedFootnotes.empty()) {
                foreach (FOFootnoteBody it in discardedFootnotes) {
                    overflowFootnotes.push_back(it);
                }

                // The anchor of a moved footnote was already drawn in this region. Marking it
                // rendered keeps the body from being dropped later as anchorless when it is laid
                // out on the next page.
                foreach (FOFootnoteBody it in discardedFootnotes) {
                    if (anchors_in_region.contains(it.containingFootnote.getFootnoteNumber())) {
                        it.containingFootnote.setAnchorHasBeenRendered(true); //  so we don't repeat it.
                    }
                }
            }


            // The pending list is truncated only after its tail has been copied to the overflow
            // list; truncating first would lose those footnotes.
            pendingFootnotes.truncate(best.footnote_count);

            FootnoteReferenceArea footnoteArea;

            footnoteArea = region.getFootnoteReferenceArea();


            // A count of zero means no footnote body stays here, so the whole footnote area is
            // emptied rather than trimmed.
            if ((best.footnote_count == 0)) {
                footnoteArea.clear();
                return;
            }

            FSpanReferenceArea subspan = footnoteArea.getSRA_first();
            if (subspan == null) {
                return;
            }

            NormalFlowReferenceArea normalFlow = subspan.getNFRA_first();
            if (normalFlow == null) { return; }
            if (normalFlow.empty()) { return; }

            // The flow may start with elements that are not footnotes, and those must survive the
            // cut. For example, with 1 such leading element and a count of 2, the flow keeps 3
            // children.
            int count_of_leading_non_footnote_elements = normalFlow.getCountOfLeadingElementsWhichAreNotFootnotes();
            normalFlow.truncate(best.footnote_count + count_of_leading_non_footnote_elements);

            // We have to 
            //     a) remove the footnotes which will go elsewhere and then 
            //     b) re-set the height of the css-footnote-area so the regular flow elements don't overlap it.
            int height_of_footnotes = normalFlow.recalculateOwnBlockProgressionDimension(rc);
            // The region's footnote height must match what actually remains, or the body flow
            // would be sized against footnotes that have left the page.
            region.setHeightOfFootnotes(height_of_footnotes);
        }

        /// <summary>
        ///     Keeps only the given number of pending footnotes in the region; the
        ///     rest are moved to the overflow list for the next page.
        /// </summary>
        /// <returns>the region's pending footnote list after truncation</returns>
        public ExtendedList<FOFootnoteBody> retainOnlyFootnotesInSolution(FRenderingContext rc, FORegion region, int number_footnotes_to_retain, ExtendedList<int> anchors_in_region, ExtendedList<FOFootnoteBody> overflowFootnotes) {
            // Unlike the overload above, this one returns the pending list. An empty or null list
            // comes back unchanged, and nothing is moved.
            ExtendedList<FOFootnoteBody> pendingFootnotes = region.getUnpositionedFootnoteBlocks();
            if ((pendingFootnotes == null) || pendingFootnotes.empty()) {
                return pendingFootnotes;
            }

            // These footnotes will not be used, leave them to try and fit on the next page.
            ExtendedList<FOFootnoteBody> discardedFootnotes = pendingFootnotes.tail(number_footnotes_to_retain);

            if (!discardedFootnotes.empty()) {
                foreach (FOFootnoteBody it in discardedFootnotes) {
                    overflowFootnotes.push_back(it);
                }

                foreach (FOFootnoteBody it in discardedFootnotes) {
                    // Here containingFootnote is checked for null before it is used to look up the
                    // anchor number.
                    if ((it.containingFootnote != null) && anchors_in_region.contains(it.containingFootnote.getFootnoteNumber())) {
                        it.containingFootnote.setAnchorHasBeenRendered(true); //  so we don't repeat it.
                    }
                }
            }

            pendingFootnotes.truncate(number_footnotes_to_retain);

            FootnoteReferenceArea footnoteArea = region.getFootnoteReferenceArea();

            if (number_footnotes_to_retain == 0) {
                footnoteArea.clear();
                return pendingFootnotes;
            }

            FSpanReferenceArea subspan = footnoteArea.getSRA_first();
            if (subspan != null) {
                NormalFlowReferenceArea normalFlow = subspan.getNFRA_first();
                if ((normalFlow != null) && !normalFlow.empty()) {
                    int count_of_leading_non_footnote_elements = normalFlow.getCountOfLeadingElementsWhichAreNotFootnotes();
                    normalFlow.truncate(number_footnotes_to_retain + count_of_leading_non_footnote_elements);

                    int height_of_footnotes = normalFlow.recalculateOwnBlockProgressionDimension(rc);
                    region.setHeightOfFootnotes(height_of_footnotes);
                }
            }

            return pendingFootnotes;
        }

        /// <summary>
        ///     Evaluates these footnote bodies in the pending footnote list
        ///     and whether any of their anchors are indeed on the current page.
        ///     Where the answer is no, the footnote body is removed from
        ///     the pending footnote lists - so it won't be laid out
        /// </summary>
        /// <param name="pendingFootnotesGoHere"></param>
        /// <param name="footnoteIdsOnPage"></param>
        public void retainOnlyFootnotesForTheseAnchorIds(ExtendedList<FOFootnoteBody> pendingFootnotesGoHere, ExtendedList<int> footnoteIdsOnPage) {
            // Only the first normal-flow area of the first span is examined; both loops break
            // after the first item.
            NormalFlowReferenceArea n = null;

            foreach (FSpanReferenceArea subspan in this) {
                foreach (NormalFlowReferenceArea normalFlow in subspan) {
                    n = normalFlow;
                    break;
                }

                break;
            }

            if (pendingFootnotesGoHere != null) {
                foreach (FOFootnoteBody it in pendingFootnotesGoHere) {
                    // Pending bodies whose anchors lie on this page are marked first, so the pass
                    // below keeps them.
                    if (!it.containingFootnote.getAnchorHasBeenRendered() && footnoteIdsOnPage.Contains(it.containingFootnote.getFootnoteNumber())) {
                        it.containingFootnote.setAnchorHasBeenRendered(true);
                    }
                }
            }

            if ((n == null)) { return; }
            if (n.empty()) { return; }

            {
                // Only consider flowing footnotes where the footnote is here.
                int i = 0;
                // The index only advances when an element is kept. After remove_at the next
                // element slides into position i, so it is checked on the next pass.
                while (i < n.size()) {
                    ObjectWithAttributes res = (ObjectWithAttributes)n.getAt(i);

                    if ((res is FOFootnoteBody)) {
                        FOFootnoteBody footnote = (FOFootnoteBody)res;
                        if (footnoteIdsOnPage.Contains(footnote.containingFootnote.getFootnoteNumber())) {
                            footnote.containingFootnote.setAnchorHasBeenRendered(true);
                        }

                        // A body stays if its anchor is on this page or was rendered earlier, for
                        // example on a previous page before the body overflowed.
                        if (footnote.containingFootnote.getAnchorHasBeenRendered()) {
                            i++;
                            continue;
                        }

                        // not here
                        n.remove_at(i);
                    } else {
                        i++;
                    }
                }
            }
        }
    }

    //  class FootnoteReferenceArea
}
