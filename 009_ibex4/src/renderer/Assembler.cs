/*
 * Builds each logical page of a page sequence and keeps the running logical and physical page
 * numbers across pages. InitialiseNewPage resolves the starting number for a sequence. It then
 * picks a simple page master from the outer page master, using the current number and the forcing
 * flags from setForcingBlankPage, creates the page and its regions on the rendering context, and
 * advances both counters. LayoutStaticContent lays out the static regions of that page.
 * SaveCurrentPage either writes the page or holds it in UnwrittenPDFUAPages, and records its
 * number, which getDoWeNeedToInsertBlankPage then uses to decide whether a blank page must follow.
 */
using ibex4.collections;
using ibex4.config;
using ibex4.constants;
using ibex4.creation;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.intermediateformat;
using ibex4.layout;
using ibex4.logical;
using ibex4.logging;
using ibex4.regions;
using ibex4.utils.helpers;
using ibex4.versioning;
using System;
using System.Collections.Generic;

namespace ibex4.renderer {
    /// <summary>
    /// Assembler is responsible for creating the logical pages of the story.
    /// Each logical page is created from the simple page master selected by the current page sequence,
    /// and in turn creates the logical regions defined by that page master.
    /// </summary>

    internal class Assembler {
        /// <summary>
        /// Set only through setForcingBlankPage; both flags go into the page master choice in
        /// InitialiseNewPage, so they must be set before that call.
        /// </summary>
        private bool _forcingBlankPage;
        private bool _forcingLastPage;
        /// <summary>
        /// Running counters for the page about to be created. Both start at 1 and are incremented
        /// at the end of InitialiseNewPage; the logical one may also be reset or bumped when a
        /// sequence's starting number is resolved.
        /// </summary>
        private FLogicalPageNum _logical_page_number = new FLogicalPageNum(1);
        private FPhysicalPageNum _physicalPageNumber = new FPhysicalPageNum(1);
        /// <summary>
        /// Logical number of the page most recently passed to SaveCurrentPage; its parity drives
        /// the end-on and starting-number checks in getDoWeNeedToInsertBlankPage.
        /// </summary>
        private FLogicalPageNum _numberOfLastCompletedPage;
        private string _currentRegionName;

        /// <summary>
        /// Pages that SaveCurrentPage was told not to render are appended here instead of being
        /// written.
        /// </summary>
        public List<FLogicalPage> UnwrittenPDFUAPages = new List<FLogicalPage>();

        private FRenderingContext rc;

        public void initialise(FRenderingContext InRc) {
            rc = InRc;
        }

        /// <summary>
        /// Sets up the state of assembler for a new page of the current page sequence.
        /// </summary>
        public void InitialiseNewPage(bool bIsFirstPageInPageSequence) {

            // Cleared for every new page; only setCurrentRegionName sets it again.
            _currentRegionName = null;

            _ = (FODocument_Implementation)rc.getDocument();
            var current_outer_page_master = rc.getCurrentPageSequence().OuterPageMaster;
            var current_page_sequence = rc.getCurrentPageSequence();

            // The starting number is resolved once per sequence; setting the assigned flag stops
            // later pages of the same sequence from resetting the counter.
            if(!current_page_sequence.hasInitialPageNumberBeenAssigned()) {
                // For sequences after the first in the document, any value beginning with auto
                // keeps the running count and anything else is parsed as the new number; the
                // auto-odd and auto-even parity bumps below apply only to the first sequence.
                var pageNum = current_page_sequence.@get(182).getString(current_page_sequence);
                if(current_page_sequence.getPageSequenceCountWithinDocument() > 0) {
                    if(!pageNum.StartsWith("auto")) {
                        _logical_page_number.Value = Convert.ToInt32(pageNum, ByteHelper.NZFormat);
                    }
                    current_page_sequence.setInitialPageNumberAssigned(true);
                } else {
                    if(!current_page_sequence.hasInitialPageNumberBeenAssigned()) {
                        if(pageNum != null && !pageNum.Equals("auto")) {
                            // auto-odd moves an even counter up by one and auto-even moves an odd
                            // one up: a counter of 4 with auto-odd becomes 5, while a counter of 5
                            // stays 5.
                            if(pageNum.Equals("auto-odd")) {
                                if(_logical_page_number % 2 == 0) {
                                    _logical_page_number++;
                                }
                            } else if(pageNum.Equals("auto-even")) {
                                if(_logical_page_number % 2 != 0) {
                                    _logical_page_number++;
                                }
                            } else { // if it's not explicitly a number here and it's not auto then an exception will be thrown
                                     // so this default behaviour is correct even with a broken FO.
                                _logical_page_number.Value = Convert.ToInt32(pageNum, ByteHelper.NZFormat);
                            }
                        }
                        current_page_sequence.setInitialPageNumberAssigned(true); // we now only do this once
                    }
                }
            }

            // The number passed is that of the page being created, along with the forcing flags,
            // so setForcingBlankPage must run first when a blank or last page is wanted.
            var currentPageMasterName = current_outer_page_master.getCurrentSimplePageMasterName(_logical_page_number, _forcingBlankPage, _forcingLastPage);
            var doc = (FODocument_Implementation)rc.getDocument();
            StringToPageMasterMap page_masters = rc.getLayoutMasterSet().getPageMasters();
            // A null name, a name missing from the layout master set and a name that resolves to
            // something other than a simple page master are all rejected, each with the sequence's
            // XML location.
            if(currentPageMasterName == null) {
                throw new IbexException(current_outer_page_master.getXMLLocation() + " a page-sequence uses " + Ids.names[184] + " '" + currentPageMasterName + "' which was not found");
            }
            object page_master = page_masters[currentPageMasterName];
            if(page_master == null) {
                throw new IbexException(current_outer_page_master.getXMLLocation() + " a page-sequence uses " + Ids.names[184] + " '" + currentPageMasterName + "' which was not found");
            } else if(!(page_master is FFOSimplePageMaster)) {
                throw new IbexException(current_outer_page_master.getXMLLocation() + " the master-reference '" + currentPageMasterName + "' should refer to a simple page master but refers to a complex one");
            }

            FFOSimplePageMaster current_simple_page_master = (FFOSimplePageMaster)page_master;
            FLogicalPage logical_page = new FLogicalPage(rc, _logical_page_number, _physicalPageNumber);

            logical_page.bIsFirstPageInPageSequence = bIsFirstPageInPageSequence;

            // The page is registered on the rendering context before its regions are built, and
            // the region steps below are given that same context.
            rc.setCurrentPage(logical_page);

            if(UA2.SecurityEnableDigitalSigning) {
                logical_page.enableDigitalSignature();
            }

            if(current_page_sequence != null) {
                // Counts this page toward the sequence total that the even and odd checks in
                // getDoWeNeedToInsertBlankPage test. The string of property 171 is then recorded
                // against the sequence's ObjectNumberInternal, and the sequence is reparented onto
                // the new page.
                current_page_sequence.incPageCountInSequence();
                var inital_page_number = current_page_sequence.@get(171).getString(current_page_sequence);
                rc.recordNumberFormatForPageSequence(current_page_sequence.ObjectNumberInternal, inital_page_number);
                current_page_sequence.CurrentSimplePageMaster = current_simple_page_master;
                current_page_sequence.OuterPageMaster = current_outer_page_master;
                current_page_sequence.setParent(logical_page);
            }
            // The page takes the simple page master's attributes and is parented to the document
            // before any region setup runs.
            logical_page.appendAttributesFrom(current_simple_page_master)
                .setParent(doc);

            // Viewport and reference areas are set up first, then static and body regions are
            // created, and content rectangles and traits are computed only after both kinds of
            // region exist.
            logical_page
                .setupViewportReferenceAreas(current_page_sequence, current_simple_page_master)
    			.createStaticRegions( rc, current_simple_page_master )
                .createBodyRegions( rc, current_simple_page_master )
                .calculateRegionContentRectangles()
                .calculateRegionTraits();

            doc.incrementCreatedPageCount();

            // Counters advance only once the page is fully set up, so the next call builds the
            // following page; creating logical page 5 leaves the counter at 6.
            _logical_page_number++;
            _physicalPageNumber++;
        }

        /// <summary>
        /// Adds a rotated, blue, centred text block to the first normal flow reference area of the
        /// first body region, placed against the page viewport area. It returns without any change
        /// if the page, the context, its catalog or document, or any area in that chain is missing.
        /// </summary>
        private void NagPage(FRenderingContext rc, FLogicalPage logical_page) {
            if(logical_page == null || this.rc == null || this.rc.getCatalog() == null || this.rc.getDocument() == null) {
                return;
            }
            var top_region = logical_page.getBodyRegionFirst();
            if(top_region == null) {
                return;
            }

            var area_stack = new AreaStack(
                logical_page.getPageViewportArea(),
                logical_page.getPageReferenceArea(),
                top_region
                );
            var mra = top_region.getMainReferenceArea();
            if(mra == null) {
                return;
            }
            var sra = mra.getSRA_first();
            if(sra == null) {
                return;
            }
            var nfra = sra.getNFRA_first();
            if(nfra == null) {
                return;
            }

            // The container gets its properties by id and is pushed into the flow area; its
            // geometry is assigned directly further down rather than by layout.
            var container = new FOBlockContainer(rc);
            container.setProperty(66, "10pt");
            container.setProperty(128, "blue");
            container.setProperty(111, "center");
            container.setProperty(106, "14pt");
            container.setProperty(83, "1cm");
            container.setProperty(84, "1cm");
            container.setProperty(143, "90");
            nfra.push_back(container);

            var nag = new FOBlock(this.rc);
            container.push_back(nag);
            nag.setParent(container);
            var nagmsg = "created with an evaluation copy of Ibex PDF Creator from http://www.pdfvendor.example/ibex.html";

            // The fixed text is split on spaces, and each word is followed by a word-break item
            // holding a space, so lines can wrap between words inside the rotated container.
            char[] delimiter = { ' ' };
            var tokens = StringHelper.Split(nagmsg, delimiter);

            var inline = new FOInline(rc);
            nag.push_back(inline);
            inline.setParent(nag);
            nag.setProperty(66, "30pt");
            nag.setProperty(128, "blue");
            nag.setProperty(111, "center");
            nag.setProperty(106, "1.0em");
            nag.setProperty(83, "1cm");
            nag.setProperty(84, "1cm");
            nag.setProperty(64, "times");
            // The block's traits are calculated before its text children are added; each child
            // calculates its own traits after it is pushed.
            nag.calcTraits();

            for(var lp = 0; lp < tokens.Length; lp++) {
                var cd = new FPCDATA(rc);
                cd.append(tokens[lp], rc.getBidiTypeResolver());
                nag.push_back(cd);
                cd.calcTraits();
                cd = new PCDATA_WordBreak(rc);
                cd.appendCharacter(' ', rc.getBidiTypeResolver());
                nag.push_back(cd);
                cd.calcTraits();
            }

            // Geometry for the 90-degree counter-clockwise rotation: content width and height are
            // the allocation's swapped, so the content ipd becomes 720000 and its
            // block-progression size 14400, and the y origin is moved by the full allocated
            // block-progression size.
            container.allocation_block_progression_dimension = 720000;
            container.allocation_ipd = 14400;
            container.transform_basis = ETransformationBasis.PageViewportArea;
            container.allocation_offset_left_edge = 0;
            container.allocation_offset_top_edge = 0;
            container.content_rotation_ccw_degrees = 90f;
            container.content_block_progression_dimension = container.allocation_ipd;
            container.content_ipd = container.allocation_block_progression_dimension;
            container.content_origin_offset_x = 0;
            container.content_origin_offset_y = container.allocation_block_progression_dimension;
            // Given the largest possible z-index.
            nag.z_index = int.MaxValue;

            nag.allocation_ipd = container.content_ipd;
            nag.content_ipd = container.content_ipd;
            nag.allocation_offset_top_edge = 0;
            nag.allocation_offset_left_edge = 0;
            nag.content_offset_top_edge = 0;
            nag.content_offset_left_edge = 0;

            // The stack follows the nesting from the page viewport down to the container, and
            // child blocks are positioned against that chain.
            area_stack.push(mra)
                .push(sra)
                .push(nfra)
                .push(container);

            nag.positionChildBlocks(rc, area_stack, int.MaxValue, false, new Spacing(false), 1);
        }

        public void setRenderingContext(FRenderingContext rc) {
            this.rc = rc;
        }

        /// <summary>
        /// Lays out the static regions of the context's current page and, when the version reports
        /// an evaluation build, adds the block from NagPage. A missing context or page makes it a
        /// no-op that still returns this for chaining.
        /// </summary>
        public Assembler LayoutStaticContent() {

            if(rc == null)
                return this;

            var logical_page = rc.GetLogicalPage();
            if(logical_page == null)
                return this;

            PageLayoutManager plm = new();
            plm.LayoutStaticRegions(logical_page);

            if(XVersion.GetEvaluation()) {
                var brc = getRC();
                NagPage(brc, logical_page);
            }
            return this;
        }

        /// <summary>
        /// Finishes the current page: with bRenderPage true it is written at once, otherwise it is
        /// queued in UnwrittenPDFUAPages. In both cases its logical number becomes the last
        /// completed number, and the physical-to-logical mapping is stored on the context.
        /// </summary>
        public Assembler SaveCurrentPage(bool bRenderPage) {

            FLogicalPage logical_page = rc.GetLogicalPage();

            // if the document blocks the writing of the page - save it off until LSR does its job.
            if(bRenderPage) {
                rc.writePage(logical_page);
            } else {
                UnwrittenPDFUAPages.Add(logical_page);
            }
            _numberOfLastCompletedPage = logical_page.getPageNumberLogical();

            // record the rendering page number
            rc.PhysicalPageNumToLogicalPageNumber[logical_page.getPageNumberPhysical()] = logical_page.getPageNumberLogical();
            return this;
        }

        public FRenderingContext getRC() {
            return rc;
        }

        /// <summary>
        /// _forcingLastPage is true only when both arguments are true: (true, false) forces a blank
        /// page that is not the last, and (false, true) clears both flags.
        /// </summary>
        public Assembler setForcingBlankPage(bool forcing, bool is_last_page) {
            _forcingBlankPage = forcing;
            _forcingLastPage = forcing & is_last_page;
            return this;
        }

        /// <summary>
        /// Force-page-count and initial-page-number need to be correctly implemented for infinite page sequences
        /// because there is no obvious terminating page sequence event. In this case the force-page-count
        /// *acts* as the thing that terminates the flow.
        ///
        /// This method determines if a blank page should be inserted for force-page-count.
        /// It also handles initial page numbering issues that imply a blank page should be
        /// inserted.
        /// </summary>
        public bool getDoWeNeedToInsertBlankPage(IntermediateFormatHeader psheader) {

            // The next sequence's starting number comes from the intermediate format header, while
            // the parity of the page just completed comes from SaveCurrentPage.
            var initialPageNum = rc.getIntermediateFormat().getNextPageSequenceInitialPageNumber(psheader);
            var lastPageNum = _numberOfLastCompletedPage;
            var lastPageIsOdd = lastPageNum % 2 == 1;
            var isBlankPageNeeded = false;

            // check force page count against pagecounters
            lastPageNum = this._numberOfLastCompletedPage;
            lastPageIsOdd = odd(lastPageNum);
            isBlankPageNeeded = false;

            var currentSequence = rc.getCurrentPageSequence();
            var forcePageCount = currentSequence.@get(181).getString(currentSequence);

            // Worked cases: even with 3 pages in the sequence, odd with 4, end-on-even after
            // logical page 7 and end-on-odd after page 8 each ask for a blank page. Values not
            // listed leave the flag false.
            switch(forcePageCount) {
                case "even":
                if(currentSequence != null && odd(currentSequence.getPageCountInSequence()))
                    isBlankPageNeeded = true;
                break;
                case "odd":
                if(currentSequence != null && !odd(currentSequence.getPageCountInSequence()))
                    isBlankPageNeeded = true;
                break;
                case "end-on-even":
                if(lastPageIsOdd)
                    isBlankPageNeeded = true;
                break;
                case "end-on-odd":
                if(!lastPageIsOdd) {
                    isBlankPageNeeded = true;
                }
                break;
            }

            // check initial page count against document - if forced even and we were odd - blank page - otherwise vice versa
            if(!"no-force".Equals(forcePageCount) && initialPageNum != null && !"auto".Equals(initialPageNum)) {
                switch(initialPageNum) {
                    case "auto-odd":
                    if(lastPageIsOdd && !isBlankPageNeeded) {
                        isBlankPageNeeded = true;
                    }
                    break;
                    case "auto-even":
                    if(!lastPageIsOdd && !isBlankPageNeeded) {
                        isBlankPageNeeded = true;
                    }
                    break;
                    default:
                    if(initialPageNum.StartsWith("auto")) {
                        break;
                    }
                    try {
                        if(IntHelper.isInt(initialPageNum)) {
                            var pageNum = IntHelper.intFromString(initialPageNum);
                            if(odd(pageNum)) {
                                if(lastPageIsOdd && !isBlankPageNeeded) {
                                    isBlankPageNeeded = true;
                                }
                            } else {
                                if(!lastPageIsOdd && !isBlankPageNeeded) {
                                    isBlankPageNeeded = true;
                                }
                            }
                        }
                    } catch(Exception) {
                    }
                    break;
                }
            }
            return isBlankPageNeeded;
        }

        /// <summary>
        /// Parity tests with % 2 == 1, one for logical page numbers and one for plain counts such
        /// as pages in a sequence.
        /// </summary>
        private bool odd(FLogicalPageNum value) {
            return value % 2 == 1;
        }

        private bool odd(int value) {
            return value % 2 == 1;
        }

        public Assembler setCurrentRegionName(string regionName) {
            _currentRegionName = regionName;
            return this;
        }

        public Assembler setCurrentFlowRouting(FlowRouting fr) {
            rc.setCurrentFlowRouting(fr);
            return this;
        }

        public FOPageSequence getCurrentPageSequence() {
            return rc.getCurrentPageSequence();
        }

        /// <summary>
        /// Moves on the outer page master of the current sequence, the same master that
        /// InitialiseNewPage asks for the next simple page master name.
        /// </summary>
        public void advancePageSequence() {
            rc.getCurrentPageSequence().OuterPageMaster.advancePageSequence();
        }

        public FlowRouting getCurrentFlowRouting() {
            return rc.getCurrentFlowRouting();
        }

        public bool getForcingBlankPage() {
            return _forcingBlankPage;
        }

    }
}
