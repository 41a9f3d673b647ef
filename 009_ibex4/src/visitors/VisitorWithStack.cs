/*
 * Defines a family of tree visitors that share one area-stack base class. The base class's push
 * and pop keep a stack of open areas, plus parallel stacks of enclosing tables and table bodies
 * that stay in step with it. Each subclass inspects nodes in visit and then does one of three
 * things: fills a caller-owned list, records values in a rendering context, or sets a flag or
 * running value that is read back through a getter. The getVisitFormattedElements,
 * getVisitInlineContent and getVisitPageReferenceArea overrides state which parts of the tree a
 * visitor asks for, and getFinished lets a visitor report that it has seen enough. Several
 * visitors also override pop to test the area being closed before the base pop, ending their
 * at-top-of-page state once content with block-progression size has been passed.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.formattingobjects.tables;
using ibex4.logical;
using ibex4.properties;
using System;
using System.Collections.Generic;

namespace ibex4.visitors
{
   using AreaStack = ExtendedList<ObjectWithAttributes>;

   using Stack = System.Collections.Stack;

   /// <summary>Base class for visitors that need an area stack.</summary>
   internal abstract class VisitorWithStack : interfaces.IVisitor
   {
      /// <summary>
      /// Main stack of open areas; besides push and pop it can report whether the current position
      /// is inside a table header, which the column/page break finder relies on.
      /// </summary>
      protected AreaStackWithTableHeaderCounter m_stack = new AreaStackWithTableHeaderCounter();
      /// <summary>
      /// Holds only the FOTable entries of m_stack, innermost on top, so the containing table is
      /// found without scanning the whole area stack.
      /// </summary>
      private Stack _stack_of_tables = new Stack();
      /// <summary>
      /// Holds only the FOTableBody entries of m_stack, innermost on top, kept in step the same way
      /// as the table stack.
      /// </summary>
      private Stack _stack_of_tables_bodies = new Stack();

      public AreaStack getImplStackCopy()
      {
         return this.m_stack.getImplStackCopy();
      }

      /// <summary>
      /// Returns the innermost open area; subclasses call it from pop before the base pop so they
      /// examine the area that is being closed.
      /// </summary>
      protected ObjectWithAttributes peek()
      {
         return this.m_stack.peek();
      }

      /// <summary>
      /// Pushes the given target on the stack of areas.
      /// </summary>
      /// <param name="target">The target to push.</param>
      public override void push(ObjectWithAttributes target)
      {
         // Every area goes on the main stack; tables and table bodies are also pushed on their own
         // stacks so pop can unwind them in the same order.
         m_stack.push(target);
         if (target is FOTable)
         {
            this._stack_of_tables.Push(target);
         }

         if (target is FOTableBody)
         {
            this._stack_of_tables_bodies.Push(target);
         }
      }

      /// <summary>
      /// Pops the current area off the stack.
      /// </summary>
      public override void pop()
      {
         // The type tests use the object actually removed, so a side stack drops an entry exactly
         // when a table or body leaves the main stack; this keeps all three aligned as long as
         // each push is matched by one pop.
         ObjectWithAttributes popped = this.m_stack.pop();

         if (popped is FOTable)
         {
            this._stack_of_tables.Pop();
         }

         if (popped is FOTableBody)
         {
            this._stack_of_tables_bodies.Pop();
         }
      }

      /// <summary>Returns whether the visitor is finished.</summary>
      /// <returns>True if the visitor is finished visiting, false otherwise.</returns>
      public override bool getFinished()
      {
         // The base never reports itself finished; subclasses that can stop early override this.
         return false;
      }

      /// <summary>
      /// Gives the innermost table enclosing the current position, or null outside any table; with
      /// a table nested in another table's cell, the inner table is returned.
      /// </summary>
      protected FOTable getContainingTable()
      {
         if (this._stack_of_tables.Count == 0)
         {
            return null;
         }

         return (FOTable)this._stack_of_tables.Peek();
      }

      /// <summary>
      /// Same as getContainingTable but for table bodies, returning null when no body is open.
      /// </summary>
      protected FOTableBody getContainingTableBody()
      {
         if (this._stack_of_tables_bodies.Count == 0)
         {
            return null;
         }

         return (FOTableBody)this._stack_of_tables_bodies.Peek();
      }

      /// <summary>
      /// Plain visitors answer false; the break-finding subclasses override this with true.
      /// </summary>
      public override bool getIsaBreakFindingVisitor()
      {
         return false;
      }
   }

   /// <summary>
   /// This visitor checks whether a formatting object node tree contains page or column breaks.
   /// </summary>
   internal class ContainsChildrenWithBreaksVisitor : VisitorWithStack
   {
      private bool _detect_page_break;
      private bool _detect_col_break;
      /// <summary>
      /// Set to true by visit once any matching break is seen and never reset, so it also ends the
      /// traversal through getFinished.
      /// </summary>
      private bool _result;
      /// <summary>
      /// While true, break-before values are ignored; pop clears it after an area with positive
      /// block-progression allocation closes.
      /// </summary>
      private bool _at_top_of_page = true;

      /// <summary>
      /// The two detect flags choose which break kinds count, and at_top_of_page gives the starting
      /// state for break-before handling.
      /// </summary>
      public ContainsChildrenWithBreaksVisitor(bool detect_page_break, bool detect_col_break, bool at_top_of_page)
      {
         this._detect_col_break = detect_col_break;
         this._detect_page_break = detect_page_break;
         this._at_top_of_page = at_top_of_page;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target == null)
         {
            return;
         }

         // Fragments of a split object other than the leading one are passed over, so only the
         // leading part contributes its break properties.
         if (target.getHasBeenSplit() && !target.getIsLeadingPart())
         {
            return;
         }

         // Both break properties are read as strings through the node's property lookup and
         // compared against the literal values below.
         String break_before = target.@get(Ids.BREAK_BEFORE).getString(target);

         // A break-before only counts once content has been passed on the page; for example, the
         // first block on a page with break-before page leaves _result false.
         if (!this._at_top_of_page)
         {
            if (this._detect_col_break && "column".Equals(break_before))
            {
               this._result = true;
            }

            // Page, odd-page and even-page values are all treated alike here; page parity is not
            // checked.
            if (this._detect_page_break)
            {
               if ("page".Equals(break_before))
               {
                  this._result = true;
               }

               if ("odd-page".Equals(break_before))
               {
                  this._result = true;
               }

               if ("even-page".Equals(break_before))
               {
                  this._result = true;
               }
            }
         }

         // Break-after is checked regardless of the top-of-page state.
         String break_after = target.@get(Ids.BREAK_AFTER).getString(target);

         if (this._detect_col_break && "column".Equals(break_after))
         {
            this._result = true;
         }

         if (this._detect_page_break)
         {
            if ("page".Equals(break_after))
            {
               this._result = true;
            }

            if ("odd-page".Equals(break_after))
            {
               this._result = true;
            }

            if ("even-page".Equals(break_after))
            {
               this._result = true;
            }
         }
      }

      public override void pop()
      {
         // Peeked before base.pop so the area being closed is the one tested.
         ObjectWithAttributes popped = this.peek();

         if (popped != null)
         {
            // An area that took block-progression space means later content is no longer at the
            // top of the page; zero-size areas leave the state unchanged.
            if (popped.allocation_block_progression_dimension > 0)
            {
               this._at_top_of_page = false;
            }
         }

         base.pop();
      }

      public bool getResult()
      {
         return _result;
      }

      /// <summary>
      /// Stops the traversal as soon as one qualifying break is found, since _result cannot change
      /// back.
      /// </summary>
      public override bool getFinished()
      {
         return this.getResult();
      }

      /// <summary>
      /// Formatted elements and inline content are not requested, so only the remaining nodes are
      /// checked for breaks.
      /// </summary>
      public override bool getVisitFormattedElements()
      {
         return false;
      }

      public override bool getVisitInlineContent()
      {
         return false;
      }

      public override bool getIsaBreakFindingVisitor()
      {
         return true;
      }
   }

   /// <summary>
   /// Calls the beforePositioningChildBlocks hook on each visited node that implements the hook
   /// interface, passing the rendering context given at construction; other nodes are ignored.
   /// </summary>
   internal class BeforePositioningChildBlocksVisitor : VisitorWithStack
   {
      renderer.FRenderingContext _pc;

      public BeforePositioningChildBlocksVisitor(renderer.FRenderingContext pc)
      {
         _pc = pc;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target is interfaces.IBeforePostioningChildBlocks)
         {
            ((interfaces.IBeforePostioningChildBlocks) target).beforePositioningChildBlocks(_pc);
         }
      }

      /// <summary>
      /// Formatted elements and inline content are not requested, so the hook is only reached on
      /// the other node kinds.
      /// </summary>
      public override bool getVisitFormattedElements()
      {
         return false;
      }

      public override bool getVisitInlineContent()
      {
         return false;
      }
   }

   /// <summary>Visitor that searches for footnote anchors and collects their footnote id's</summary>
   internal class GetFootnoteIdsInsideRegion : VisitorWithStack
   {
      private regions.FORegion _region;
      /// <summary>
      /// Caller-owned list appended in place; numbers already in it, whether from this visit or an
      /// earlier one, are not added again.
      /// </summary>
      private ExtendedList<int> _collection;

      public GetFootnoteIdsInsideRegion(regions.FORegion region, ExtendedList<int> collection)
      {
         this._region = region;
         this._collection = collection;
      }

      public override void visit(ObjectWithAttributes target)
      {

         if (target is FootnoteAnchor)
         {
            int footnote_number = ((FootnoteAnchor) target).getFootnoteNumber();
            // The cheap membership test runs before the geometric region test, so a number already
            // present is never tested again.
            if (!this._collection.contains(footnote_number))
            {
               // Only anchors whose placement lies inside the given region contribute; anchors
               // elsewhere are left out.
               if (destinations.pdf.TransformationHelper.getElementIsInsideRegion(this._region, target))
               {
                  this._collection.push_back(footnote_number);
               }
            }
         }
      }

      /// <summary>
      /// Both formatted elements and inline content are requested so anchors in either part of the
      /// tree reach visit.
      /// </summary>
      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }
   }

   /// <summary>Visitor that collects all footnote anchors inside the specified main reference area.</summary>
   internal class GetFootnoteIdsInsideMainReferenceArea : VisitorWithStack
   {
      private regions.MainReferenceArea _mra;
      private renderer.FRenderingContext m_rc;
      private ExtendedList<int> m_collection;

      public GetFootnoteIdsInsideMainReferenceArea(renderer.FRenderingContext rc, regions.MainReferenceArea mra, ExtendedList<int> collection)
      {
         _mra = mra;
         m_rc = rc;
         m_collection = collection;
      }

      public override void visit(ObjectWithAttributes target)
      {

         if (target is FootnoteAnchor)
         {
            int footnote_number = ((FootnoteAnchor) target).getFootnoteNumber();
            // Same rule as the region variant: the first occurrence of a footnote number is
            // recorded, provided its anchor lies inside the main reference area.
            if (!this.m_collection.contains(footnote_number))
            {
               if (destinations.pdf.TransformationHelper.getElementIsInsideMainReferenceArea(this._mra, target))
               {
                  this.m_collection.push_back(footnote_number);
               }
            }
         }
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }
   }

   /// <summary>Visitor that collects all footnote anchors inside the specified main reference area.</summary>
   internal class GetFootnoteIdsInsideMainReferenceAreaWithKeepInfo : VisitorWithStack
   {
      private regions.MainReferenceArea _mra;
      private renderer.FRenderingContext m_rc;
      /// <summary>Contains footnote numbers from all footnote anchors including the ones in the keep collection.</summary>
      private ExtendedList<int> m_collection;
      /// <summary>
      /// Optional list; when it is null only m_collection is filled.
      /// </summary>
      private ExtendedList<int> m_keep_together_collection;

      public GetFootnoteIdsInsideMainReferenceAreaWithKeepInfo(
          renderer.FRenderingContext rc, regions.MainReferenceArea mra, ExtendedList<int> collection, ExtendedList<int> keep_together_collection)
      {
         _mra = mra;
         m_rc = rc;
         m_collection = collection;
         m_keep_together_collection = keep_together_collection;
      }

      public override void visit(ObjectWithAttributes target)
      {

         if (target is FootnoteAnchor)
         {

            FootnoteAnchor anchor = (FootnoteAnchor) target;

            int footnote_number = anchor.getFootnoteNumber();
            // A number is tested and recorded once; the keep-together check below runs only for
            // the anchor that first adds it.
            if (!this.m_collection.contains(footnote_number))
            {
               if (destinations.pdf.TransformationHelper.getElementIsInsideMainReferenceArea(_mra, target))
               {
                  this.m_collection.push_back(footnote_number);

                  // The keep list is a subset of m_collection, since a number reaches it only
                  // after being added to the main list.
                  if (this.m_keep_together_collection != null)
                  {
                     Property keep_together = anchor.@get(Ids.IBEX_KEEP_WITH_BODY);

                     // Only the exact value always puts the footnote in the keep list; a missing
                     // property or any other value leaves it out.
                     if (keep_together != null && ("always" == keep_together.getString(anchor)))
                     {
                        this.m_keep_together_collection.push_back(footnote_number);
                     }
                  }
               }
            }
         }
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }
   }

   /// <summary>Visitor that collects the keep-together footnote anchors inside the specified main reference area.</summary>
   internal class GetFootnoteAnchorsInsideMainReferenceAreaWithKeepInfo : VisitorWithStack
   {
      private regions.MainReferenceArea m_mra;
      private renderer.FRenderingContext m_rc;
      /// <summary>
      /// Private to this visitor and starting empty, so duplicates are filtered per visitor
      /// instance rather than against anything the caller holds.
      /// </summary>
      private ExtendedList<int> m_collection = new ExtendedList<int>();
      /// <summary>
      /// Receives anchor objects rather than numbers for each keep-with-body footnote found; may be
      /// null.
      /// </summary>
      private ExtendedList<FootnoteAnchor> m_keepTogetherCollection;

      public GetFootnoteAnchorsInsideMainReferenceAreaWithKeepInfo(
          renderer.FRenderingContext rc, regions.MainReferenceArea mra, ExtendedList<FootnoteAnchor> keepTogetherCollection)
      {
         m_mra = mra;
         m_rc = rc;
         m_keepTogetherCollection = keepTogetherCollection;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target is FootnoteAnchor)
         {
            FootnoteAnchor anchor = (FootnoteAnchor) target;
            int footnote_number = anchor.getFootnoteNumber();
            // Example: two anchors with footnote number 3 inside the area put the number into
            // m_collection once, and at most the first anchor is added to the keep list.
            if (!this.m_collection.contains(footnote_number))
            {
               if (destinations.pdf.TransformationHelper.getElementIsInsideMainReferenceArea(m_mra, target))
               {
                  this.m_collection.push_back(footnote_number);

                  if (this.m_keepTogetherCollection != null)
                  {
                     Property keep_together = anchor.@get(Ids.IBEX_KEEP_WITH_BODY);

                     if (keep_together != null && ("always" == keep_together.getString(anchor)))
                     {
                        m_keepTogetherCollection.Add(anchor);
                     }
                  }
               }
            }
         }
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }
   }

   /// <summary>Visitor that collects all footnote ID's into a collection</summary>
   internal class GetAllFootnoteIds : VisitorWithStack
   {
      /// <summary>
      /// Caller-owned list; each footnote number is added once, in the order first seen, with no
      /// region test.
      /// </summary>
      private ExtendedList<int> m_collection;

      public GetAllFootnoteIds(ExtendedList<int> collection)
      {
         this.m_collection = collection;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target is FootnoteAnchor)
         {
            int footnote_number = ((FootnoteAnchor) target).getFootnoteNumber();
            if (!this.m_collection.contains(footnote_number))
            {
               this.m_collection.push_back(footnote_number);
            }
         }
      }
   }

   internal class PreRenderCollectIdsByPageVisitor : VisitorWithStack
   {
      private renderer.FRenderingContext rc;

      /// <summary>Tracks the page that is currently being visited.</summary>
      private logical.FLogicalPage CurrentPage;

      /// <summary>Tracks the logical page number that is currently being visited.</summary>
      private renderer.FLogicalPageNum CurrentLogicalPageNumber = new renderer.FLogicalPageNum(-1);

      public PreRenderCollectIdsByPageVisitor(renderer.FRenderingContext InRc)
      {
         rc = InRc;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      /// <summary>
      /// Unlike most visitors here, this one also asks for page reference areas in addition to
      /// formatted and inline content.
      /// </summary>
      public override bool getVisitPageReferenceArea()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes Target)
      {
         if (Target == null) { return; }

         // A logical page node switches the current page and number; each node visited afterwards
         // is attributed to it until the next page node.
         if (Target is logical.FLogicalPage)
         {
            logical.FLogicalPage TargetAsLogicalPage = Target as logical.FLogicalPage;

            this.CurrentLogicalPageNumber = TargetAsLogicalPage.getPageNumberLogical();
            this.CurrentPage = TargetAsLogicalPage;
         }

         // Ids on nodes visited before any page are not recorded.
         if (this.CurrentPage != null)
         {
            // Only an id set on the node itself counts, not one inherited from an ancestor, and an
            // empty id is skipped.
            if (Target.GetHasPropertyNotInherited(Ids.ID))
            {
               string Id = Target.@get(Ids.ID).getString(Target);

               if (Id != null && Id.Length > 0)
               {
                  this.rc.SaveId(Id, this.CurrentLogicalPageNumber, -1);
               }
            }
         }

         // FOCustomPageNumberCitations are special, because they store a custom page number
         // If they are placed on a page, we need to add the custom page number to the custom number values
         if (Target is FOCustomPageNumberCitation_InsertCurrentValue)
         {
            FOCustomPageNumberCitation_InsertCurrentValue TargetAsCustomInsertC = Target as FOCustomPageNumberCitation_InsertCurrentValue;
            // The rendering context resolves which custom counter applies to this citation; null
            // means none, and the citation gets no allocated value.
            renderer.CustomNumber ApplicableCustomNumber = this.rc.getCustomNumber(TargetAsCustomInsertC);

            if (ApplicableCustomNumber != null)
            {
               // Example: with value 4 and both pre_increment and post_increment set,
               // AllocatedValue and max_value_written become 5 and value ends at 6; with neither
               // flag the citation gets 4 and value stays 4.
               if (ApplicableCustomNumber.pre_increment)
               {
                  ApplicableCustomNumber.value++;
               }

               // Mark that the custom number has been written, and set the max value that has been written
               TargetAsCustomInsertC.AllocatedValue = ApplicableCustomNumber.value;
               // The value written here replaces max_value_written outright rather than being
               // compared with it.
               ApplicableCustomNumber.max_value_written = ApplicableCustomNumber.value;

               if (ApplicableCustomNumber.post_increment)
               {
                  ApplicableCustomNumber.value++;
               }
            }
         }
      }
   }

   internal class FPreRenderCollectIndexEntriesVisitor : VisitorWithStack
   {
      private renderer.FRenderingContext rc;

      /// <summary>
      /// Index ranges currently open, in the order their begin nodes were seen; an end node removes
      /// every range with a matching id.
      /// </summary>
      private List<Range> ApplyingRanges = new List<Range>();

      /// <summary>Tracks the page that is currently being visited.</summary>
      private logical.FLogicalPage CurrentPage;

      /// <summary>Tracks the logical page number that is currently being visited.</summary>
      private renderer.FLogicalPageNum CurrentLogicalPageNumber = new renderer.FLogicalPageNum(-1);


      /// <summary>
      /// ID links a begin node to an end node's ref-id; IndexKey and IndexClass are passed to
      /// addIndexEntry for each node inside the range.
      /// </summary>
      private class Range
      {
         public string ID;
         public string IndexKey;
         public string IndexClass;
      }


      public FPreRenderCollectIndexEntriesVisitor(renderer.FRenderingContext InRc)
      {
         rc = InRc;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public override bool getVisitPageReferenceArea()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes Target)
      {
         if (Target == null) { return; }

         // The branches are exclusive: page, range-begin and range-end nodes never add range
         // entries themselves; only other nodes on a page do.
         if (Target is logical.FLogicalPage)
         {
            logical.FLogicalPage TargetAsLogicalPage = Target as logical.FLogicalPage;

            this.CurrentLogicalPageNumber = TargetAsLogicalPage.getPageNumberLogical();
            this.CurrentPage = TargetAsLogicalPage;
         }
         else if (Target is FOIndexRangeBegin_BlockLevel || Target is FOIndexRangeBegin_InlineLevel)
         {
            Range NewRange = new Range();

            // Values come from the begin node itself; a range opened before any page has been seen
            // is still remembered.
            NewRange.ID = Target.@get(Ids.ID).getString(Target);
            NewRange.IndexKey = Target.@get(Ids.INDEX_KEY).getString(Target);
            NewRange.IndexClass = Target.@get(Ids.INDEX_CLASS).getString(Target);

            this.ApplyingRanges.Add(NewRange);
         }
         else if (Target is FOIndexRangeEnd_BlockLevel || Target is FOIndexRangeEnd_InlineLevel)
         {
            string RefId = Target.@get(Ids.REF_ID).getString(Target);

            // Walks backward so RemoveAt does not shift items still to be checked; all ranges with
            // the matching id are removed, and an end without a matching begin changes nothing.
            for (int i = this.ApplyingRanges.Count - 1; i >= 0; i--)
            {
               if (this.ApplyingRanges[i].ID == RefId)
               {
                  this.ApplyingRanges.RemoveAt(i);
               }
            }
         }
         else if (this.CurrentPage != null)
         {
            // Each other node on a page adds one entry per open range, using the physical page
            // number; for example, two open ranges and three blocks on page 7 make six
            // addIndexEntry calls for page 7.
            if (this.ApplyingRanges.Count > 0)
            {
               foreach (Range Current in this.ApplyingRanges)
               {
                  this.rc.addIndexEntry(Current.IndexKey, Current.IndexClass, this.CurrentPage.getPageNumberPhysical());
               }
            }
         }

         // Independently of the chain above, any node on a page carrying its own index-key also
         // gets an entry, including range-begin nodes.
         if (this.CurrentPage != null)
         {
            if (Target.GetHasPropertyNotInherited(Ids.INDEX_KEY))
            {
               // If an element has an index key property, we want this to "index" on
               // this page so an element in the index will link to it.

               string SortKey = Target.@get(Ids.INDEX_KEY).getString(Target);
               string Class = Target.@get(Ids.INDEX_CLASS).getString(Target);

               if (SortKey != null && SortKey.Length > 0)
               {
                  // This entry goes through the node's own rendering context rather than the
                  // visitor's rc, and is dropped when the node has none.
                  renderer.FRenderingContext IndexInRc = Target.getRC();

                  if (IndexInRc != null)
                  {
                     IndexInRc.addIndexEntry(SortKey, Class, this.CurrentPage.getPageNumberPhysical());
                  }
               }
            }
         }
      }
   }

   internal class NodeCountingVisitorWithLetters : VisitorWithStack
   {
      /// <summary>
      /// Limit at which getFinished turns true; the count can overshoot it because a text node adds
      /// all its letters at once.
      /// </summary>
      private int _max_to_count;
      private int _count;

      public NodeCountingVisitorWithLetters(int max_to_count)
      {
         this._max_to_count = max_to_count;
      }

      public override bool getVisitFormattedElements()
      {
         return false;
      }

      public override bool getVisitInlineContent()
      {
         return false;
      }

      public override void visit(ObjectWithAttributes area)
      {
         if (area is FPCDATA)
         {
            // FPCDATA handled specifically so that letters inside ligatures can be counted separately

            FPCDATA casted = (FPCDATA) area;

            // Empty text nodes add nothing; a non-empty one adds its letter count instead of one.
            if (!casted.empty())
            {
               _count += casted.getLetterCount();
            }
         }
         else
         {
            // Every other visited node counts as one.
            ++_count;
         }
      }

      public int getCount()
      {
         return _count;
      }

      /// <summary>
      /// Clears the count but keeps the limit, so the same instance can count again.
      /// </summary>
      public void reset()
      {
         _count = 0;
      }

      public override bool getFinished()
      {
         // Example: with a limit of 10, a text node of 7 letters followed by one of 4 gives 11, so
         // the visitor reports finished.
         return _count >= _max_to_count;
      }
   }

   /// <summary>This visitor class can be used to find either (area) breaks in one or multiple nodes.
   /// To find a break, the visit function should be called for the top-most node, or one level
   /// deeper than the node with the break. For other nodes e.g. an inline node, the visitInline
   /// function should be called instead with the id of the leaf node in its area trait.</summary>
   internal class ColumnOrPageBreakFindingVisitor : VisitorWithStack
   {
      private bool _break_found;
      /// <summary>
      /// Cleared by pop once a non-header area with block-progression size closes; while it is
      /// true, plain page and column breaks-before are not reported.
      /// </summary>
      private bool _at_top_of_page;
      /// <summary>
      /// Set only for column breaks; page breaks leave it false.
      /// </summary>
      private bool _break_is_column_break;

      private regions.FORegion _region;
      /// <summary>
      /// Read once from the region at construction; the span test runs only when it is above one.
      /// </summary>
      private int _region_col_count;
      private int _current_column_number;
      /// <summary>
      /// Area that triggered the break; a page break-after sets _break_found without updating it.
      /// </summary>
      private ObjectWithAttributes _breaking_object;


      public ColumnOrPageBreakFindingVisitor(regions.FORegion region, bool top_of_page, int current_column_number)
      {
         this._region = region;
         this._at_top_of_page = top_of_page;
         this._region_col_count = region.getColumnCount();
         this._current_column_number = current_column_number;

      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return false;
      }

      public bool getBreakIsColumnBreak()
      {
         return _break_is_column_break;
      }

      public ObjectWithAttributes getLastBreakBreakingObject()
      {
         return _breaking_object;
      }

      public override bool getIsaBreakFindingVisitor()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes area)
      {

         // column or page break may only be forced on block level nodes
         if (!(area is BlockLevelNode))
         {
            return;
         }

         BlockLevelNode blf = (BlockLevelNode) area;
         // Spanning check first: a block spanning more columns than remain forces a break. For
         // example, 3 region columns, current column 2 and span 2 give 4 > 3, so the block becomes
         // the breaking object; a span of Int32.MaxValue is excluded from this test.
         if (this._region_col_count > 1)
         {
            int span = blf.getSpan();
            if (span > 1 && span < Int32.MaxValue)
            {
               if ((span + this._current_column_number) > this._region_col_count)
               {
                  this._break_found = true;
                  this._breaking_object = area;
                  return;
               }
            }
         }

         // A break-after counts whatever the top-of-page state and ends this call; only a column
         // break-after records the area and sets the column flag.
         ibex4.constants.EBreakType type_of_break = area.getPageOrColumnBreakAfter();
         if (type_of_break != constants.EBreakType.ignore)
         {
            _break_found = true;
            if (type_of_break == EBreakType.column)
            {
               _breaking_object = area;
               _break_is_column_break = true;
            }
            return;
         }

         type_of_break = area.getPageOrColumnBreakBefore();
         if (type_of_break != constants.EBreakType.ignore)
         {
            // is_odd_page is true when the physical page number divides by two without remainder.
            bool is_odd_page
                = (area.getRC().getPageNumberPhysical() % 2 == 0);

            // At the top of the page only parity breaks can apply: even_page breaks when
            // is_odd_page is false, odd_page breaks when it is true, and page or column
            // breaks-before record nothing here.
            if (this._at_top_of_page)
            {
               if (type_of_break == EBreakType.even_page)
               {
                  if (is_odd_page)
                  {
                     // break will be skipped

                  }
                  else
                  {
                     this._breaking_object = area;
                     this._break_found = true;
                  }
               }
               else if (type_of_break == EBreakType.odd_page)
               {
                  if (is_odd_page)
                  {
                     this._breaking_object = area;
                     this._break_found = true;
                  }
                  else
                  {
                     // break will be skipped

                  }
               }
            }
            // Away from the top of the page, every kind of break-before is a break, and a column
            // break also sets the column flag.
            if (!this._at_top_of_page)
            {
               if (type_of_break == EBreakType.column)
               {
                  this._break_found = true;
                  this._break_is_column_break = true;
                  this._breaking_object = area;
                  return;
               }
               else if (type_of_break == EBreakType.page_before)
               {
                  this._break_found = true;
                  this._breaking_object = area;
                  return;
               }
               else if (type_of_break == EBreakType.even_page)
               {
                  this._breaking_object = area;
                  this._break_found = true;
                  return;
               }
               else if (type_of_break == EBreakType.odd_page)
               {
                  this._breaking_object = area;
                  this._break_found = true;
               }
            }
         }
      }

      public override void pop()
      {
         ObjectWithAttributes
             popped = this.peek();

         if (popped != null)
         {
            // Areas inside a table header, as reported by the area stack, do not end the
            // top-of-page state even when they have size.
            if (popped.allocation_block_progression_dimension > 0
                && !this.m_stack.getInsideATableHeader())
            {
               this._at_top_of_page = false;
            }
         }

         base.pop();
      }

      public bool getFoundPageBreak()
      {
         return _break_found;
      }

      /// <summary>
      /// Lets the traversal stop at the first break found.
      /// </summary>
      public override bool getFinished()
      {
         return getFoundPageBreak();
      }
   }

   /// <summary>
   /// This visitor looks through an area subtree to all leaf nodes to find a page or column break.
   /// The visitor works the same way as ColumnOrPageBreakFindingVisitor, but skips the base object it was created with.
   /// </summary>
   internal class PageOrColumnBreakFindingVisitorExcludeTopLevel : VisitorWithStack
   {
      /// <summary>
      /// Result of the search; getFinished treats any value other than ignore as a found break.
      /// </summary>
      private EBreakType _type_of_break_found;
      private bool _at_top_of_page;
      /// <summary>
      /// Column breaks-before count only once this is false; pop clears it together with
      /// _at_top_of_page.
      /// </summary>
      private bool _at_top_of_column;
      /// <summary>
      /// Compared by reference, so only this exact object is skipped while the nodes beneath it are
      /// still examined.
      /// </summary>
      private ObjectWithAttributes _base_object;

      public PageOrColumnBreakFindingVisitorExcludeTopLevel(ObjectWithAttributes base_object, bool top_of_page, bool at_top_of_column)
      {
         this._at_top_of_page = top_of_page;
         this._base_object = base_object;
         this._at_top_of_column = at_top_of_column;
      }

      public override bool getIsaBreakFindingVisitor()
      {
         return true;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return false;
      }

      public override void visit(ObjectWithAttributes area)
      {
         if (object.ReferenceEquals(_base_object, area)) { return; }

         if (area is BlockLevelNode)
         {
            // A break-after is reported as either column or page_after and ends the call for this
            // node.
            if (area.getPageOrColumnBreakAfter() != constants.EBreakType.ignore)
            {
               if (area.getPageOrColumnBreakAfter() == constants.EBreakType.column)
               {
                  this._type_of_break_found = constants.EBreakType.column;
               }
               else
               {
                  this._type_of_break_found = constants.EBreakType.page_after;
               }
               return;
            }

            constants.EBreakType type_of_break = area.getPageOrColumnBreakBefore();

            // Page parity decides the even and odd page cases at the top of the page;
            // found_is_odd_page is true for page numbers divisible by two.
            renderer.FPhysicalPageNum
                found_page_no = area.getRC().getPageNumberPhysical();

            bool found_is_odd_page = false;
            if (found_page_no % 2 == 0) { found_is_odd_page = true; }

            // At the top of the page only parity breaks can be found, mirroring
            // ColumnOrPageBreakFindingVisitor; a page_before or column break-before is not
            // reported here.
            if (this._at_top_of_page)
            {
               if (type_of_break == EBreakType.even_page)
               {
                  if (!found_is_odd_page)
                  {
                     this._type_of_break_found = constants.EBreakType.page_before;
                     return;
                  }
               }
               else if (type_of_break == EBreakType.odd_page)
               {
                  if (found_is_odd_page)
                  {
                     this._type_of_break_found = EBreakType.page_before;
                     return;
                  }
               }
            }
            else
            {
               // A column break-before is recorded only when away from the top of the column as
               // well; there is no return, but the checks below cannot match a column break.
               if (!this._at_top_of_column)
               {
                  if (type_of_break == EBreakType.column)
                  {
                     this._type_of_break_found = constants.EBreakType.column;
                  }
               }

               if (type_of_break == EBreakType.page_before)
               {
                  this._type_of_break_found = constants.EBreakType.page_before;
                  return;
               }
               else if (type_of_break == EBreakType.even_page)
               {
                  // Even and odd page breaks away from the page top are both reported as
                  // page_before, without a parity test.
                  this._type_of_break_found = constants.EBreakType.page_before;
               }
               else if (type_of_break == EBreakType.odd_page)
               {
                  this._type_of_break_found = constants.EBreakType.page_before;
               }
            }
         }
      }

      public override void pop()
      {
         ObjectWithAttributes
             popped = this.peek();

         if (popped != null)
         {
            // Any closed area with block-progression size ends both the top-of-page and
            // top-of-column states; unlike the other break finder, table headers are not excluded.
            if (popped.allocation_block_progression_dimension > 0)
            {
               this._at_top_of_page = false;
               this._at_top_of_column = false;
            }
         }

         base.pop();
      }

      public constants.EBreakType getBreak()
      {
         return _type_of_break_found;
      }

      public override bool getFinished()
      {
         return _type_of_break_found != constants.EBreakType.ignore;
      }
   }

   internal class FloatAnchorCollectorVisitor : VisitorWithStack
   {
      /// <summary>
      /// Replaced by the caller's list in the constructor, so anchors are appended to that list.
      /// </summary>
      private ExtendedList<object> _collected = new ExtendedList<object>();

      public FloatAnchorCollectorVisitor(ExtendedList<object> collection)
      {
         this._collected = collection;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes target)
      {
         // Inline-level and block-level float anchors are both kept, in visit order and without a
         // duplicate check.
         if (target is FOFloatAnchor_InlineLevel ||
             target is FOFloatAnchor_BlockLevel)
         {
            _collected.push_back(target);
         }
      }
   }

   internal class MarkerCommitVisitor : VisitorWithStack
   {
      renderer.FPhysicalPageNum _physical_page_number;
      renderer.FRenderingContext _rc;

      /// <summary>
      /// One table fragment per table id, created on first need during this visitor's lifetime, so
      /// all marker-bearing nodes of one table on this page share it.
      /// </summary>
      collections.ExtendedMap<int, renderer.TableFragment> _fragments
          = new collections.ExtendedMap<int, renderer.TableFragment>();

      public MarkerCommitVisitor(renderer.FRenderingContext rc, renderer.FPhysicalPageNum pageno)
      {
         this._physical_page_number = pageno;
         this._rc = rc;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target == null) { return; }
         collections.ExtendedMap<object, object>
             marker_map = target.getMarkers();

         // Nodes without markers return before the table lookup, so fragments are created only for
         // tables that contain markers.
         if (collections.ExtendedMap<object, object>.empty(marker_map)) { return; }

         // Uses the table stack kept by the base push and pop, so the innermost enclosing table is
         // the one that receives the fragment.
         FOTable
             fotable = this.getContainingTable();

         renderer.TableFragment
             fragment = null;

         if (fotable != null)
         {
            int table_id = fotable.getTableId();
            fragment = (renderer.TableFragment) this._fragments.getObject(table_id);
            // A new fragment is registered with the rendering context at once and stamped with
            // this page number before any marker is added.
            if (fragment == null)
            {
               fragment = new renderer.TableFragment();
               this._rc.addTableFragment(table_id, fragment);
               fragment.page_no = this._physical_page_number;
               this._fragments.setObject(table_id, fragment);
            }
         }

         // Each map entry maps a key, cast to string when passed to the fragment, to a list of
         // FOMarker objects.
         foreach (System.Collections.Generic.KeyValuePair<object, object> kv in marker_map)
         {
            foreach (FOMarker marker in (ExtendedList<object>) kv.Value)
            {
               // Every marker is recorded as occurring on this page and told the page it is placed
               // on, whether or not the node lies in a table.
               this._rc.addMarkerOccurrence(target, marker, this._physical_page_number);
               marker.updatePlacedPages(this._physical_page_number);

               if (fragment != null)
               {
                  fragment.addMarker((string) kv.Key, marker, target.getIsFirst(), target.getIsLastPart());
               }
            }
         }
      }
   }

   /// <summary>Visitor that searches for footnote anchors and collects their footnote id's</summary>
   internal class GetFootnoteAnchorsNumbersInRegionVisitor : VisitorWithStack
   {
      /// <summary>
      /// Caller-owned list; unlike the other footnote visitors no duplicate or region check is
      /// made, so a number is added once per anchor visited.
      /// </summary>
      private ExtendedList<int> _collection;

      public GetFootnoteAnchorsNumbersInRegionVisitor(ExtendedList<int> collection)
      {
         this._collection = collection;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes target)
      {

         if (target is FootnoteAnchor)
         {
            FootnoteAnchor fann = (FootnoteAnchor) target;
            this._collection.push_back(fann.getFootnoteNumber());
            return;
         }
      }
   }

   /// <summary>Find all float areas positioned "before" in a tree</summary>
   internal class FindPositionedBeforeFloatAnchors : VisitorWithStack
   {
      private renderer.FRenderingContext _rc;
      private ExtendedList<FOFloat_Before> _found_floats;

      public FindPositionedBeforeFloatAnchors(renderer.FRenderingContext rc, ExtendedList<FOFloat_Before> found_floats)
      {
         this._found_floats = found_floats;
         this._rc = rc;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target == null) { return; }
         // Each float anchor is asked for its float, and only floats of the before kind are kept;
         // a null float or any other kind adds nothing.
         if (target is interfaces.IFloatAnchor)
         {
            FOFloatBase
                     float_for_this_area
                     = ((interfaces.IFloatAnchor) target).getFloat();

            if (float_for_this_area is FOFloat_Before)
            {
               this._found_floats.push_back((FOFloat_Before) float_for_this_area);
            }
         }
      }
   }

   /// <summary>Visitor that finds specified widths in a tree.</summary>
   internal class FindSpecifiedWidthVisitor : VisitorWithStack
   {
      private renderer.FRenderingContext _rc;
      /// <summary>
      /// Running maximum of the widths found, starting at zero; visit only ever raises it.
      /// </summary>
      private int _min_width;

      public FindSpecifiedWidthVisitor(renderer.FRenderingContext rc)
      {
         this._rc = rc;
      }

      public override bool getVisitFormattedElements()
      {
         return false;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public int getMinWidth()
      {
         return _min_width;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target == null) { return; }
         // Only block-level nodes are examined; other visited nodes add nothing.
         if (target is BlockLevelNode)
         {
            // Only a width set on the node itself counts; inherited values are ignored.
            if (target.GetHasPropertyNotInherited(Ids.INLINE_PROGRESSION_DIMENSION))
            {
               properties.generated.InlineProgressionDimensionProperty
                   ipd = (properties.generated.InlineProgressionDimensionProperty) target.@get(Ids.INLINE_PROGRESSION_DIMENSION);

               Property min_width = ipd.@get(Ids.MINIMUM);
               Property max_width = ipd.@get(290);

               // An auto component is skipped and any explicit one raises the running maximum; for
               // example, a minimum of 20000 leaves _min_width at the larger of 20000 and its
               // previous value.
               if (!min_width.getIsAuto(target))
               {
                  int mps = min_width.getMps(target);
                  this._min_width = Math.Max(mps, this._min_width);
               }

               // The second explicit component feeds the same maximum, so the result is the
               // largest explicit width component seen.
               if (!max_width.getIsAuto(target))
               {
                  int mps = max_width.getMps(target);
                  this._min_width = Math.Max(mps, this._min_width);
               }
            }

            // A table also offers the sum of its explicitly sized columns; for example, columns of
            // 30000 and 50000 plus one without column-width sum to 80000, which replaces
            // _min_width if larger, while a table without columns adds nothing.
            if (target is FOTable)
            {
               ExtendedList<object>
                   columns = ((FOTable) target).getColumns();
               if (!ExtendedList<object>.empty(columns))
               {
                  int column_width_sum = 0;
                  foreach (FOTableColumn col in columns)
                  {
                     if (col.GetHasPropertyNotInherited(Ids.COLUMN_WIDTH))
                     {
                        // Column widths are evaluated against the table node rather than the
                        // column.
                        column_width_sum += col.@get(Ids.COLUMN_WIDTH).getMps(target);
                     }
                  }
                  this._min_width = Math.Max(this._min_width, column_width_sum);
               }
            }
         }
      }
   }

   /// <summary>Visitor that set all change bar entries for each area that starts/ends a change bar</summary>
   internal class SetBlocksForChangeBarVisitor : VisitorWithStack
   {
      private renderer.FRenderingContext _rc;
      /// <summary>
      /// Caller-owned list handed on to the change-bar generation each time a target is added.
      /// </summary>
      private ExtendedList<object> _change_bars_appearing_on_page;

      public SetBlocksForChangeBarVisitor(renderer.FRenderingContext rc, ExtendedList<object> change_bars_appearing_on_page)
      {
         this._rc = rc;
         this._change_bars_appearing_on_page = change_bars_appearing_on_page;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return true;
      }

      public override void visit(ObjectWithAttributes target)
      {

         int prevailing_gen
             = target.getChangeBarPrevailingGeneration();

         // A value of -1 marks a node with no prevailing change-bar generation, so it is skipped.
         if (prevailing_gen == -1) { return; }

         renderer.ChangeBarGeneration
             gen = this._rc.getChangeBarGeneration(prevailing_gen);

         // An unknown or empty generation has no bars to extend, so nothing is added.
         if (gen == null) { return; }
         if (gen.empty()) { return; }

         gen.addTargetToAllBars(target, this._change_bars_appearing_on_page);
      }
   }

   /// <summary>Finds all non-empty FOBlock in the tree and places them in the list.</summary>
   internal class FindNonEmptyFOBlockVisitor : VisitorWithStack
   {
      renderer.FRenderingContext _rc;
      ExtendedList<formattingobjects.FOBlock>
              AllBlocks;

      public FindNonEmptyFOBlockVisitor(renderer.FRenderingContext rc, ExtendedList<formattingobjects.FOBlock> InAllBlocks)
      {
         this._rc = rc;
         this.AllBlocks = InAllBlocks;
      }

      public override bool getVisitFormattedElements()
      {
         return true;
      }

      public override bool getVisitInlineContent()
      {
         return false;
      }

      public override void visit(ObjectWithAttributes target)
      {
         if (target is formattingobjects.FOBlock)
         {
            formattingobjects.FOBlock fblock
              = (formattingobjects.FOBlock) target;
            // Blocks with no formatted lines or child blocks are left out; the list keeps visit
            // order.
            if (fblock.getFormattedLinesAndBlocksCount() > 0)
            {
               this.AllBlocks.push_back(fblock);
            }
         }
      }
   }
}
