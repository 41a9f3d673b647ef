/*
 * Holds one formatted line as an ordered list of inline-level children (words, spaces, leaders,
 * graphics, markers) and lays them out along the inline axis. Children enter through push_back,
 * which reparents them. The trimming methods remove whitespace and subtract its width from
 * allocation_ipd so the line total stays in step with its children. To align, the horizontal
 * alignment is resolved, the Justifier sets m_alignment_offset, and PositionWords then places each
 * child left to right starting from that offset. RecalcContentIPD derives content_ipd, the width
 * the alignment step works against, so it must run before alignment.
 */
using System;

using ibex4;
using ibex4.logical;
using ibex4.destinations.pdf.writers;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.constants;
using ibex4.utils;
using System.Collections;
using ibex4.stackers;
using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;


namespace ibex4.formattingobjects
{
    class FFOLine : FONodeWithDynamicContent, ICloneable, IPDFWritable, IVisitable, IFormattedLineOrBlock, IEnumerable
    {
        /// <summary>
        /// Children in inline order; positionWord, the trimming methods and promoteEdges all rely
        /// on index order being visual left-to-right order.
        /// </summary>
        public ExtendedList<FInlineLevelNode> m_children = new ExtendedList<FInlineLevelNode>();

        public bool bIsDeferred = false;
        public int baseline_dominant_relative_to_line = 0;
        public int baseline_before_edge = 0;
        public int baseline_text_before_edge = 0;
        public int baseline_after_edge = 0;
        public int baseline_text_after_edge = 0;
        public int baseline_middle = 0;
        public int cached_top_offset = 0;
        public bool IsLastLineInPara = false;
        public bool IsFirstLineInPara = false;

        /// <summary>
        /// Cleared by push_back whenever a non-null child is appended.
        /// </summary>
        public ExtendedList<object>     place_if_empty_list = new ExtendedList<object>();

        public FFOLine(FRenderingContext rc) : base(rc) { }


        /// <summary>
        /// Clones the child list through ExtendedList.Clone, then makes the clone the parent of
        /// every element in the cloned list, so parent lookups from those children lead to the
        /// copy.
        /// </summary>
        public override object Clone()
        {
            FFOLine e = (FFOLine)base.Clone();
            if (m_children != null)
            {
                e.m_children = (ExtendedList<FInlineLevelNode>)m_children.Clone();
                FormattingHelper.setParentOfAllChildrenInCollection(e, e.m_children);
            }
            return e;
        }


        /// <summary>
        /// Inline offset at which PositionWords places the first child. It is reset to 0 by
        /// ExpandLeaderAndSetAlignmentOffset, set by the Justifier through setAlignmentOffset, and
        /// lowered by alignOnSingleCharacterFromRight.
        /// </summary>
        private int m_alignment_offset;
        public bool AlignedAndExpanded=false;
        public bool TerminatedByBlockLevelNode = false;
        public bool bFollowingSiblingIsBlockAreaWhichIsNotLineArea = false; //a block-area follows this line area in the parent sequence (normal for para->line, but we have other use-cases now)
        public ESituation Situation = ESituation.Last;

        public EHorizontal FinalHorizontalAlignment = EHorizontal.Left;

        /// <summary>
        /// Returns true at the first FOExternalGraphic child; a null list gives false.
        /// </summary>
        public bool containsAnyImages()
        {
            if (m_children != null)
            {
                foreach (object o in m_children)
                {
                    if (o is FOExternalGraphic)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Appends a child and makes this line its parent. Null is ignored. The first child also
        /// supplies the line's XML location. The dynamic-content flag only ever turns on here: once
        /// a child has set it, later children cannot clear it. calcTraits runs only for a word that
        /// already had a parent, and it runs before setParent replaces that parent.
        /// </summary>
        public void push_back(FInlineLevelNode word)
        {
            if (word == null) return;

            place_if_empty_list.clear();

            if (m_children.empty())
                setXMLLocation(word.getXMLLocationLine(), word.getXMLLocationPos());

            m_children.push_back(word);

            if (!getHasDynamicContent())
            {
                setHasDynamicContent(word.getHasDynamicContent());
            }
            if (word.getParent() != null)
            {
                word.calcTraits();
            }
            word.setParent(this);
        }

        public int getWidthForWords() { return content_ipd; }

        /// <summary>
        /// Marks the line as aligned and resets the offset before choosing an alignment, so a Left
        /// result, or a value matching none of the four branches, leaves the first child at offset
        /// 0. For the last line the block's last-line end indent is taken off the width. For
        /// example, content_ipd 100000 with end indent 10000 gives line_width 90000. Right, Center
        /// and Justified are handed to the Justifier, which receives this line and that width.
        /// </summary>
        private void ExpandLeaderAndSetAlignmentOffset(FRenderingContext rc, int mps, ESituation Situation)
        {
            AlignedAndExpanded = true;

            m_alignment_offset = 0;

            int line_width = content_ipd;
            //https://www.w3.org/TR/2014/CR-CSS21-20140910/visudet.html#n203
            if (Situation == ESituation.Last)
            {
                line_width -= m_block_last_line_end_indent;
            }


            Justifier e = rc.getJustifier();

            string s = GetTextAlignConsideringWritingMode(Situation);
            FinalHorizontalAlignment = HorizontalAlignment.Translate(rc, this, s);
            if (FinalHorizontalAlignment == EHorizontal.Left)
            {
                setAlignmentOffset(0);
            }
            else if (FinalHorizontalAlignment == EHorizontal.Right)
            {
                e.expandLeaderAndSetAlignmentOffset_Right(rc, line_width, this);
            }
            else if (FinalHorizontalAlignment == EHorizontal.Center)
            {
                e.ExpandLeaderAndSetAlignmentOffset_Center(rc, line_width, this);
            }
            else if (FinalHorizontalAlignment == EHorizontal.Justified)
            {
                e.ExpandLeaderAndSetAlignmentOffset_Justify(rc, line_width, this);
            }
        }

       
        public void setAlignmentOffset(int amount)
        {
            m_alignment_offset = amount;
        }

        public bool getHasNoWords() { return m_children == null || m_children.size() == 0; }

        /// <summary>
        /// Removes at most one leading whitespace word-break and subtracts its allocation_ipd from
        /// the line's width. Returns this so calls can be chained.
        /// </summary>
        public FFOLine deleteLeadingSpace()
        {
            if (!empty())
            {
                FInlineLevelNode first = m_children.first();
                if ((first is PCDATA_WordBreakBase && first.getIsWhitespace()))
                {
                    allocation_ipd -= first.allocation_ipd;
                    m_children.remove_at(0);
                }

            }
            return this;
        }

        /// <summary>
        /// Scans from the last child backwards and returns the font size of the first FPCDATA
        /// found. On an empty list the loop starts at -1 and never runs, so the line's own
        /// FONT_SIZE in points is returned.
        /// </summary>
        public float getFontSizeOfLastWord()
        {   
            for (int i = m_children.size() - 1; i < m_children.size() && i >= 0; i--)
            {
                object p = m_children.getAt(i);
                if (p != null)
                {
                    if (p is FPCDATA)
                    {
                        return ((FPCDATA)p).FontSize;
                    }
                }
            }
            return get(Ids.FONT_SIZE).getPts(this);
        }

        /// <summary>
        /// Rebuilds allocation_ipd as the sum of each child's recalculated width. space_before is
        /// not included here, unlike in GetSumOfWords.
        /// </summary>
        public int recalculateWidth()
        {
            allocation_ipd = 0; // start again
            foreach (FInlineLevelNode it in m_children)
            {
                allocation_ipd += it.recalculateWidth();              
            }
            return allocation_ipd;
        }

        /// <summary>
        /// Counts every child, not only text.
        /// </summary>
        public int CountWords()
        {
            if (m_children == null)
                return 0;
            return m_children.Count;
        }

        /// <summary>
        /// The cast throws if the last child is not an FPCDATA, so callers must know the line ends
        /// in text.
        /// </summary>
        public FPCDATA getLastWord()
        {
            if (m_children == null)
                return null;

            if (m_children.Count == 0)
                return null;

            return (FPCDATA)m_children.last();
        }

        public bool getContainsDeferringWords()
        {
            if (m_children.empty())
                return false;

            for (int i = 0; i < m_children.Count; i++)
            {
                if (m_children[i] is IsWordWhichShouldBeDeferred)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as containsAnyImages, except that the list is checked with empty() first.
        /// </summary>
        public bool getContainsAnImage()
        {
            if (m_children.empty())
                return false;

            for (int i = 0; i < m_children.Count; i++)
            {
                if (m_children[i] is FOExternalGraphic)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts both ordinary and non-breaking whitespace FPCDATA children.
        /// </summary>
        public int getCountOfWhiteSpaceOrNonBreakingWhitespaceWords()
        {
            int c = 0;
            {
                for (int i = 0; i < m_children.size(); i++)
                {
                    object it = m_children.getAt(i);
                    if (it is FPCDATA)
                    {
                        FPCDATA pcdata = it as FPCDATA;
                        if (pcdata.getIsWhitespace() || pcdata.getIsNonBreakingWhitespace())
                        {
                            c++;
                        }
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Only ordinary whitespace is reduced; non-breaking whitespace keeps its width. Each space
        /// is reduced by the full amount.
        /// </summary>
        public void reduceWidthOfEachSpaceWordBy(int amount)
        {
            foreach (FInlineLevelNode it in m_children)
            {
                if (it is FPCDATA)
                {
                    FPCDATA pcdata = it as FPCDATA;
                    if (pcdata.getIsWhitespace())
                    {
                        pcdata.reduceWidthBy(amount);
                    }
                }
            }
        }

        /*   Standard Methods   */
        public bool getCanBeSplit(GetAreaContext context)
        {
            // A line is never split, whatever the context.
            return false;
        }
        /// <summary>
        /// Gives every leader on the line the reference area's cumulative horizontal offset; other
        /// children are left alone.
        /// </summary>
        public void setContainingReferenceAreaOffsetForLeaders(ObjectWithAttributes refArea)
        {
            if (ExtendedList<FInlineLevelNode>.empty(m_children))
                return;

foreach (FInlineLevelNode o in m_children)
            {
                if (o is FOLeader)
                {
                    ((FOLeader)o).setContainingRefAreaStartEdge(refArea.getCumulativeOffsetFromReferenceAreaH(null));
                }
            }
        }
        /// <summary>
        /// Passes the adjustment to leaders only.
        /// </summary>
        public void setDeferrmentAdjustment(int adjustment)
        {
            if (ExtendedList<FInlineLevelNode>.empty(m_children))
                return;

foreach (FInlineLevelNode o in m_children)
            {
                if (o is FOLeader)
                {
                    ((FOLeader)o).setDeferrmentAdjustment(adjustment);
                }
            }
        }
        public void performPostLayoutExpansionAndAlignmentOfChildren(FRenderingContext rc)
        {
        }
        /// <summary>
        /// Estimates the unwrapped width of the line for table auto layout by summing letters ×
        /// font size × 1000 over the text children. For example, 5 letters at 12 give 60000. The
        /// result can only widen mc.contentWidth. With wrap-option no-wrap the line cannot break,
        /// so it also raises mc.minWidth.
        /// </summary>
        public void getLengthOfLongestLineForTableAutoFormat(MinContent mc)
        {
            bool bNoWrap = false;

            if ("no-wrap".Equals(get(Ids.WRAP_OPTION).getString(this)))
                bNoWrap = true;

            if (m_children != null)
            {
                if(m_children.size() > 0)
                {
                    int iLongestLine = 0;


                    // Only text children are measured here; other child types are skipped.
                    foreach (FInlineLevelNode child in m_children)
                    {
                        FPCDATA pcdata = child as FPCDATA;
                        if (pcdata == null)
                            continue;
                        float fFontSize = pcdata.FontSize;
                        int iNumOfLetters = pcdata.getLetterCount();
                        int estimatedWidth = (int)(iNumOfLetters * fFontSize * 1000);
                        iLongestLine += estimatedWidth;
                    }

                    mc.contentWidth = System.Math.Max(mc.contentWidth, iLongestLine);

                    if (bNoWrap)
                        mc.minWidth = System.Math.Max(mc.minWidth, iLongestLine);
                }
            }
        }

        /// <summary>
        /// Each call returns a new LineWriter.
        /// </summary>
        public IPDFWriter getWriter() { return new LineWriter(); }
        /// <summary>
        /// push and pop always pair up, even when the visitor finishes inside visit. Children are
        /// visited only if the visitor is not finished and asks for inline content.
        /// </summary>
        public override void accept(IVisitor visitor)
        {
            visitor.push(this);
            visitor.visit(this);
            if (!visitor.getFinished() && visitor.getVisitInlineContent())
            {
                if (m_children != null)
                {
                    m_children.accept(visitor);
                }
            }
            visitor.pop();
        }

        /// <summary>
        /// Shrinks content_ipd and shifts content_offset_left_edge in RecalcContentIPD.
        /// </summary>
        private int m_text_indent = 0;
        /// <summary>
        /// Taken off the alignment width only when the situation is Last.
        /// </summary>
        private int m_block_last_line_end_indent = 0;

        public FFOLine setTextIndent(int indent)
        {
            m_text_indent = indent;
            return this;
        }

        public int getTextIndent() { return m_text_indent; }

        public int getBlockLastLineEndIndent() { return m_block_last_line_end_indent; }
        public void setBlockLastLineEndIndent(int value) { m_block_last_line_end_indent = value; }



        

        /// <summary>
        /// The parent must be an FOBlock, or the cast throws. A stacker is made for this line,
        /// which is stacked first and then has its leaders expanded, its alignment set and its
        /// words positioned.
        /// </summary>
        public void SpaceoutAndCheckOverflow(FRenderingContext rc, ESituation Situation)
        {
            FOBlock containing_block = (FOBlock)this.getParent();
            AbstractLineStacker ls = LineStackerFactory.make(rc, this);
            ls.stack(rc, containing_block, this);
            ls.ExpandLeadersThenAlignThenPositionWords(rc, containing_block, this, Situation);
        }
        /// <summary>
        /// An empty line makes no marks. Otherwise the result is false as soon as any child makes
        /// marks.
        /// </summary>
        public bool getMakesNoMarks()
        {
            if (ExtendedList<FInlineLevelNode>.empty(m_children))
                return true;
            {
                foreach (Object o in m_children)
                {
                    FInlineLevelNode e = (FInlineLevelNode)o;
                    if (e.getMakesMarks())
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds space_before and allocation_ipd for each child. space_after and edge widths are not
        /// counted. GetSpaceOnLine subtracts this total from content_ipd.
        /// </summary>
        public int GetSumOfWords()
        {
            int r = 0;
            foreach (FInlineLevelNode w in m_children)
            {
                r += w.space_before;
                r += w.allocation_ipd;
            }
            return r;
        }
        public int getSumOfActiveEdges()
        {
            int iTally = 0;
            foreach (FInlineLevelNode w in m_children)
            {
                iTally += w.getSumOfActiveEdges();
            }
            return iTally;
        }

        /// <summary>
        /// Like GetSumOfWords, but starts from the start and end encroachments.
        /// </summary>
        public int getSumOfWordsAndIntrusion()
        {
            int r = start_encroachment + end_encroachment;
            foreach (FInlineLevelNode w in m_children)
            {
                r += w.space_before;
                r += w.allocation_ipd;
            }
            return r;
        }
        /// <summary>
        /// True only when the last child is a PCDATA_LineBreak.
        /// </summary>
        public bool GetTerminatedByLineFeed()
        {
            if (empty())
                return false;
            if (last() is PCDATA_LineBreak)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Measures how much the line could shrink by narrowing single-space word breaks to 7/9 of
        /// a normal space in the given word's main font. For example, a space width of 900 gives a
        /// target of 700, and a space currently 1000 wide adds 300. The result is 0 for a null word
        /// or a missing font.
        /// </summary>
        public int getSpaceWeCouldReduceLineBy(FRenderingContext rc, FInlineLevelNode word)
        {
            int iWeCouldReduceLineBy = 0;
            if (word == null)
            {
                return iWeCouldReduceLineBy;
            }
            ILogicalFont font = rc.getFont(word.Fonts.MainFontHandle);
            if (font == null)
            {
                return iWeCouldReduceLineBy;
            }
            int width_of_a_space = (int)(font.getWidthOf(32, 0, word.FontSize) * 7.0f / 9.0f);
            foreach (FInlineLevelNode o in m_children)
            {
                if (o is PCDATA_WordBreak)
                {
                    PCDATA_WordBreak p = (PCDATA_WordBreak)o;
                     // Each word break's width is recalculated before its letter width is read, so
                     // this query also updates those children.
                     p.recalculateWidth();
                    if (p.getLetterCount() == 1)
                    {
                        FLetter l = p.first();
                        if (l.CodePoint == 32)
                        {
                            int w = l.getWidth();
                            if (w > width_of_a_space)
                            {
                                iWeCouldReduceLineBy += (w - width_of_a_space);
                            }
                        }
                    }
                }
            }
            return iWeCouldReduceLineBy;
        }

        /// <summary>
        /// Spreads a reduction evenly over the word breaks that hold one space, taking the same
        /// chunk from each break's allocation, content width and first letter's compression. The
        /// chunk uses integer division, while the line's allocation_ipd drops by the full
        /// reduction. For example, 10 over 3 spaces takes 3 from each space and 10 from the line.
        /// </summary>
        public void reduce(int reduction)
        {
            if (empty())
            {
                return;
            }
            ExtendedList<FInlineLevelNode> l = m_children.subset(new SelectorWordBreaksContainingOneSpace());
            if (ExtendedList<FInlineLevelNode>.empty(l))
            {
                return;
            }
            int chunk = reduction / l.size();
            foreach (PCDATA_WordBreak p in l)
            {
                p.allocation_ipd -= chunk;
                p.content_ipd -= chunk;
                if (!p.empty())
                {
                    p.first().compression -= chunk;
                }
            }
            this.allocation_ipd -= reduction;
        }


        public override string getDescriptionForErrorMessages()
        {
            return "line";
        }

        public override bool getCanContainInlineLevelChildren()
        {
            return true;
        }
        public bool GetRequiresBidiOrShaping()
        {
            if (empty())
                return false;
            {
                foreach (FInlineLevelNode n in m_children)
                {
                    if (n.getRequiresBidiOrShaping())
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// An empty line counts as true. Iteration goes through this line's own enumerator.
        /// </summary>
        public bool getContainsOnlyLineFeedsOrEmpty()
        {
            if (empty())
                return true;
            {
                foreach (Object o in this)
                {
                    if (!(o is PCDATA_LineBreak))
                        return false;
                }
            }
            return true;
        }

        public override bool GetFollowingSiblingIsBlockAreaWhichIsNotLineArea()
        {
            return bFollowingSiblingIsBlockAreaWhichIsNotLineArea;
        }



        /// <summary>
        /// Passes content_ipd as the width argument. The order matters: the alignment offset must
        /// be set before PositionWords reads it.
        /// </summary>
        public void ExpandLeadersThenAlignThenPositionWords(FRenderingContext rc, FOBlock containing_block, ESituation Situation)
        {
            ExpandLeaderAndSetAlignmentOffset(rc, content_ipd, Situation);            
            PositionWords();
        }

        /// <summary>
        /// Places the children one after another starting at the alignment offset. Each child's old
        /// left and top offsets are captured before it moves and passed to OnRepositioned.
        /// </summary>
        public void PositionWords()
        {
            int cumulative_inline_dimension = m_alignment_offset;

            foreach (FInlineLevelNode o in this)
            {
                int old_offset_left = o.allocation_offset_left_edge;
                int old_offset_top = o.allocation_offset_top_edge;

                
                cumulative_inline_dimension = positionWord(o, cumulative_inline_dimension);    

                o.OnRepositioned( old_offset_left, old_offset_top);
            }
        }

        /// <summary>
        /// Returns the running inline position after this word. For example, with cumulative 0,
        /// space_before 200, leading edges 50, allocation_ipd 1000, space_after 0 and trailing
        /// edges 50, the left edge becomes 250 and the next word starts at 1300.
        /// </summary>
        protected int positionWord(FInlineLevelNode word, int cumulative_inline_dimension)
        {
            int sumOfLeadingEdges = word.getSumOfLeadingEdges();
            int sumOfTrailingEdges = word.getSumOfTrailingEdges();

            word.allocation_offset_left_edge = cumulative_inline_dimension + word.space_before + sumOfLeadingEdges;      //left bound
            cumulative_inline_dimension += word.space_before + word.allocation_ipd + word.space_after + sumOfLeadingEdges + sumOfTrailingEdges;        //for the next iteration
            // A FontSize height source makes the word take the full line height, so words without
            // their own height fill the line box.
            if (word.getHeightSource() == HeightSource.FontSize)
            {
                word.allocation_block_progression_dimension = word.content_block_progression_dimension = this.allocation_block_progression_dimension;
            }

            return cumulative_inline_dimension;
        }











        /// <summary>
        /// True only when the specified direction is exactly "lr-tb".
        /// </summary>
        public bool getLeftToRight()
        {
            string s = get(Ids.DIRECTION).getSpecifiedWithUnits();
            if ("lr-tb".Equals(s))
                return true;
            return false;
        }

        /// <summary>
        /// Acts only when the last child is an InlineEndMarker. It walks backwards from the child
        /// before that marker, removing whitespace word-breaks and their widths until something
        /// else is met. The loop stops at i &gt; 0, so index 0 is never removed.
        /// </summary>
        public FFOLine deleteTrailingSpacesInsideLastEndOfInlineMarker_works()
        {
            if (ExtendedList<FInlineLevelNode>.size(m_children) < 2)
            {
                return this;
            }
            if (m_children.last() is InlineEndMarker)
            {
                for (int i = m_children.size() - 2; i > 0; i--)
                {
                    FInlineLevelNode x = m_children.getAt(i);
                    if ((x is PCDATA_WordBreakBase) && x.getIsWhitespace())
                    {
                        allocation_ipd -= x.allocation_ipd;
                        m_children.remove_at(i);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return this;
        }
        /// <summary>
        /// Walks back from the last child. It steps over InlineEndMarkers that have no borders and
        /// stops at one that has borders or at any non-whitespace child. Whitespace children of any
        /// type in between are removed and their widths subtracted. Index 0 is never examined, and
        /// lines with fewer than two children are left as they are.
        /// </summary>
        public FFOLine deleteTrailingSpacesInsideLastEndOfInlineMarker()
        {
            if (ExtendedList<FInlineLevelNode>.size(m_children) < 2)
            {
                return this;
            }
            for (int i = m_children.size() - 1; i > 0 && i < m_children.size(); )
            {
                FInlineLevelNode x = m_children.getAt(i);
                if (x is InlineEndMarker)
                {
                    if (x.getHasAnyBorders())
                    {
                        break;
                    }
                    i--;
                }
                else if (!x.getIsWhitespace()) { break; }
                else
                {
                    allocation_ipd -= x.allocation_ipd;
                    m_children.remove_at(i);
                    i--;
                }
            }
            return this;
        }
        /// <summary>
        /// Pops whitespace word-breaks off the end until a non-whitespace child or an empty list
        /// remains. The activated trailing edges of each removed space are moved onto the new last
        /// child so they stay on the line.
        /// </summary>
        public FFOLine deleteTrailingSpaces()
        {
            while (!ExtendedList<FInlineLevelNode>.empty(m_children))
            {
                FInlineLevelNode word = m_children.last();
                if (!((word is PCDATA_WordBreakBase) && word.getIsWhitespace()))
                {
                    break;
                }
                allocation_ipd -= word.allocation_ipd;
                m_children.remove_last();
                if (!m_children.empty())
                {
                    FInlineLevelNode w = m_children.last();
                    foreach (Edge e in word.trailing_edges)
                    {
                        if (e.activated)
                        {
                            w.addTrailingEdge(e);
                        }
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Walks from the end of the line, adding letter widths in text children and allocation_ipd
        /// for other children, and returns the width of everything after the last occurrence of
        /// code_point. For example, in "1.25" with 500 per digit, '.' gives 1000. The result is 0
        /// both when the character is the final letter and when it is absent.
        /// </summary>
        public int getXOffsetOfLastCharFromRight(int code_point)
        {
            if (ExtendedList<FInlineLevelNode>.empty(m_children))
            {
                return 0;
            }
            int iOffset = 0;
            foreach (FInlineLevelNode picked in m_children.Reversed())
            {
                if (picked is FPCDATA)
                {
                    foreach (FLetter l in ((FPCDATA)picked).reversed())
                    {
                        if (l.CodePoint == code_point) { return iOffset; }
                        iOffset += l.getWidth();
                    }
                }
                else
                {
                    iOffset += picked.allocation_ipd;
                }
            }
            return 0;
        }

        /// <summary>
        /// Moves the line left so that align_char ends up max_offset_from_right from the right end.
        /// If it is already there, or already further left than that, nothing moves. The shift is
        /// applied only if the alignment offset stays at or above 0; for example, max 1000 with
        /// found 600 shifts by 400, taking an offset of 5000 to 4600.
        /// </summary>
        public void alignOnSingleCharacterFromRight(FRenderingContext rc, FOBlock containing_block, char align_char, int max_offset_from_right)
        {
            int align_char_line_offset_from_right = getXOffsetOfLastCharFromRight(align_char);
            if (align_char_line_offset_from_right == max_offset_from_right)
            {
                return;
            }
            if (align_char_line_offset_from_right == 0)
            {
                // assume we're right aligning a single decimal place
                int placement_correction = 0;
                if (!empty())
                {
                    FInlineLevelNode fPCDATA_DecimalDigit = last();
                    if (fPCDATA_DecimalDigit != null)
                    {
                        ILogicalFont logicalFont = rc.getFont(fPCDATA_DecimalDigit.Fonts.MainFontHandle);
                        if (logicalFont != null)
                        {
                            placement_correction += logicalFont.getWidthOf(align_char, 0, fPCDATA_DecimalDigit.FontSize);
                        }
                    }
                }
                // A negative offset equal to align_char's width in the last child's font, so the
                // shift also leaves room for that character.
                align_char_line_offset_from_right = -placement_correction;
                int adjust_left_by_amount = max_offset_from_right - align_char_line_offset_from_right;
                if (m_alignment_offset - adjust_left_by_amount >= 0)
                {
                    m_alignment_offset -= adjust_left_by_amount;
                    PositionWords();
                }
            }
            else
            if (align_char_line_offset_from_right < max_offset_from_right)
            {
                int adjust_left_by_amount = max_offset_from_right - align_char_line_offset_from_right;
                if (m_alignment_offset - adjust_left_by_amount >= 0)
                {
                    m_alignment_offset -= adjust_left_by_amount;
                    PositionWords();
                }
            }
        }
        /// <summary>
        /// An index at or past the end appends. Unlike push_back, this does not reparent the node
        /// or touch the dynamic-content flag.
        /// </summary>
        public void insertAt(int index, FInlineLevelNode word)
        {
            if (index < m_children.size())
            {
                m_children.Insert(index, word);
            }
            else
            {
                m_children.push_back(word);
            }
        }
        public int size()
        {
            if (m_children == null)
            {
                return 0;
            }
            return m_children.Count;
        }
        public FInlineLevelNode first()
        {
            if (ExtendedList<FInlineLevelNode>.empty(m_children))
            {
                return null;
            }
            return m_children.first();
        }
        public FInlineLevelNode last()
        {
            if (ExtendedList<FInlineLevelNode>.empty(m_children))
            {
                return null;
            }
            return m_children.last();
        }

        public override bool empty() { return ExtendedList<FInlineLevelNode>.empty(m_children); }
        /// <summary>
        /// A null child list yields an empty enumerator, so a foreach over the line simply does
        /// nothing.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            
            if (m_children == null)
            {
                ExtendedList<object> e = new ExtendedList<object>();
                return e.GetEnumerator();
            }
            return m_children.GetEnumerator();
         }
        /// <summary>
        /// Throws IndexOutOfRangeException when the list is null or the index is at or past the
        /// end.
        /// </summary>
        public FInlineLevelNode getAt(int index)
        {
            if (m_children == null || index >= m_children.size())
            {
                throw new IndexOutOfRangeException();
            }
            return m_children.getAt(index);
        }
        public void truncate(int size)
        {
            if (m_children != null)
            {
                m_children.truncate(size);
            }
        }
        /// <summary>
        /// Returns a new list on each call holding only the FOLeader children.
        /// </summary>
        public ExtendedList<object> getLeaders()
        {
            ExtendedList<object> l = new ExtendedList<object>();
            if (m_children != null)
            {
                foreach (Object w in m_children)
                {
                    if (w is FOLeader)
                    {
                        l.push_back(w);
                    }
                }
            }
            return l;
        }

        /// <summary>
        /// Resolves the alignment with the overload that takes no situation. Only the Left branch
        /// resets the offset, to 0 for either direction, before the Justifier trims; the other
        /// alignments go to the Justifier without it.
        /// </summary>
        public void trimBasedOnAlignment(FRenderingContext rc)
        {
            Justifier e = rc.getJustifier();

            string ta = getTextAlignConsideringWritingMode();
            EHorizontal h = HorizontalAlignment.Translate(rc, this, ta);
            if (h == EHorizontal.Left)
            {
                if (getLeftToRight())
                {
                    setAlignmentOffset(0);
                }
                else
                {
                    setAlignmentOffset(0);
                }
                e.trimBasedOnAlignment_Left(rc, this);
            }
            else if (h == EHorizontal.Right)
            {
                e.trimBasedOnAlignment_Right(rc, this);
            }
            else if (h == EHorizontal.Center)
            {
                e.trimBasedOnAlignment_Center(rc, this);
            }
            else if (h == EHorizontal.Justified)
            {
                e.trimBasedOnAlignment_Justify(rc, this);
            }
        }

        /// <summary>
        /// Gap between the right edge of the last child and the end of the line, using the offsets
        /// PositionWords assigned. For example, 10000 − 7000 − 2000 = 1000.
        /// </summary>
        public int getOffsetFromLastElementToEndOfLine()
        {
            if (empty())
            {
                return 0;
            }
            FInlineLevelNode lastNode = last();
            if (lastNode == null)
            {
                return 0;
            }
            return allocation_ipd - lastNode.allocation_offset_left_edge - lastNode.allocation_ipd;
        }
        public bool contains(FInlineLevelNode node)
        {
            if (empty())
            {
                return false;
            }
            return m_children.contains(node);
        }

        /// <summary>
        /// Swaps the found child in place only when find returns an index inside the list. The
        /// replacement is not reparented.
        /// </summary>
        public void replace(FInlineLevelNode existing, FInlineLevelNode replacement)
        {
            if (empty())
            {
                return;
            }
            int found = m_children.find(existing);
            if (found >= 0 && found < m_children.size())
            {
                m_children.setAt(found, replacement);
            }
        }

        /// <summary>
        /// Unlike recalculateWidth, this leaves the line's allocation_ipd unchanged.
        /// </summary>
        public void recalcWidthOfEachChild()
        {
            if (!empty())
            {
                foreach (Object o in this)
                {
                    ((FInlineLevelNode)o).recalculateWidth();
                }
            }
        }
        /// <summary>
        /// Turns each child's activated edges into their start markers as real children. Leading
        /// edges are walked in reverse and each is inserted at i, which pushes the child right, and
        /// i++ keeps i on the child. Successive markers are therefore placed further left, by the
        /// width of those already inserted. Trailing markers go after the child and are placed
        /// further right in the same way. After the inner loops, the outer i++ moves past any
        /// inserted markers to the next original child.
        /// </summary>
        public void promoteEdges()
        {
            if (empty())
            {
                return;
            }
            int offset;
            for (int i = 0; i < m_children.size(); i++)
            {
                FInlineLevelNode childToTakeEdgesFrom = m_children.getAt(i);
                offset = 0;
                foreach (Edge e in childToTakeEdgesFrom.leading_edges.Reversed())
                {
                    if (e.activated)
                    {
                        e.start_marker.allocation_block_progression_dimension = childToTakeEdgesFrom.allocation_block_progression_dimension;
                        e.start_marker.allocation_offset_left_edge = childToTakeEdgesFrom.allocation_offset_left_edge - e.start_marker.allocation_ipd - offset;
                        insertAt(i, e.start_marker);
                        offset += e.start_marker.allocation_ipd;
                        i++;
                    }
                }
                offset = 0;
                foreach (Edge e in childToTakeEdgesFrom.trailing_edges.Reversed())
                {
                    if (e.activated)
                    {
                        e.start_marker.allocation_offset_left_edge = childToTakeEdgesFrom.allocation_offset_left_edge + childToTakeEdgesFrom.allocation_ipd + offset;
                        insertAt(i + 1, e.start_marker);
                        offset += e.start_marker.allocation_ipd;
                        i++;
                    }
                }
            }
        }

        public bool getContainsActivatedLeadingInline(FOInline inline)
        {
            if (ExtendedList<FInlineLevelNode>.empty(m_children))
            {
                return false;
            }
            foreach (FInlineLevelNode child in m_children)
            {
                if (child.getContainsActivatedLeadingInline(inline))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Before appending, the trailing edges that the new word also carries are deactivated on
        /// the word it follows. If this line is still empty, that word is the last child of the
        /// block's previous line, and true is passed instead of false.
        /// </summary>
        public void push_back_suppressing(FOBlock block, FInlineLevelNode word)
        {
            if (word == null)
            {
                return;
            }
            if (!m_children.empty())
            {
                m_children.last().deactivateTheseTrailingEdges(word.trailing_edges, false);
            }
            else
            {
                FFOLine last_line = block.getLineBefore(this);
                if (last_line != null && !last_line.empty())
                {
                    last_line.last().deactivateTheseTrailingEdges(word.trailing_edges, true);
                }
            }
            push_back(word);
        }

        public void removeInactiveEdges()
        {
            if (empty())
            {
                return;
            }
            foreach (FInlineLevelNode child in m_children)
            {
                child.removeInactiveEdges();
            }
        }

        /// <summary>
        /// The index advances only when nothing was removed, so runs of adjacent markers are all
        /// removed. Widths are not adjusted.
        /// </summary>
        public void removeMarkers()
        {
            if (empty())
            {
                return;
            }
            for (int i = 0; i < m_children.size(); )
            {
                if (m_children.getAt(i) is InlineMarker)
                {
                    m_children.remove_at(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// A negative result means the children's total exceeds the content width.
        /// </summary>
        public int GetSpaceOnLine()
        {
            return this.content_ipd - this.GetSumOfWords();
        }
        /// <summary>
        /// For example, allocation 100000, indent 2000, padding 1000 at each side, start
        /// encroachment 5000 and end encroachment 0 give content_ipd 91000 and a content offset of
        /// 8000. End padding and end encroachment affect only the width.
        /// </summary>
        public void RecalcContentIPD()
        {
            content_ipd = allocation_ipd - m_text_indent - getPaddingStart() - getPaddingEnd() - start_encroachment - end_encroachment;

            content_offset_left_edge = m_text_indent + getPaddingStart() + start_encroachment;
        }
    }
}
