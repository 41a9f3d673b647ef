/*
 * Resolves the vertical space between consecutive blocks during layout. For each block, update
 * first resolves its space-before against the pending space-after of the previous sibling,
 * deciding by the forced flag, then precedence, then the larger optimum. It then records the
 * block's own space-after as the new pending value. Entering a block's children goes through
 * spawnChild, which hands down the parent's resolved space (a first child subtracts it) and the
 * suppression state for discardable space at the top of a reference area. Leaving the children
 * goes through absorbSpaceAfterFromLastChild, which applies the last child's pending space-after
 * inside a bottom-fenced block or merges it into this object's pending value.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;
using ibex4.utils;
using System;


namespace ibex4.layout
{
    class Spacing : ICloneable
    {
        /// <summary>
        /// Fixed at construction. Together with the first-child flag, it lets a negative
        /// first-child space-before stand instead of being clamped to zero.
        /// </summary>
        private bool parentOfCurrentBlockIsAReferenceArea = false;
        /// <summary>
        /// Set by each update call and read by spawnChild, so suppression carries into a child only
        /// when this block is itself a first child.
        /// </summary>
        private bool currentBlockIsFirstChildOfItsParent  = false;
        /// <summary>
        /// Result of the latest space-before resolution; spawnChild hands it to a new child as
        /// spaceBeforeParent.
        /// </summary>
        private int resolvedSpace = 0;
            
        /// <summary>
        /// Pending space-after of the last block, or the value merged from its last child. It waits
        /// to be resolved against the next sibling's space-before or to be absorbed by the parent.
        /// </summary>
        public int requestedSpaceAfter = 0;
        public int requestedSpaceAfterPrecedence = 0;
        public bool requestedSpaceAfterForced = false;
        public bool requestedSpaceAfterRetain = false;
        public bool requestedSpacePropertiesWereSpecified = false;
            
        /// <summary>
        /// Space already resolved before the parent. A first child's space-before optimum has this
        /// subtracted so the same gap is not counted twice.
        /// </summary>
        public int spaceBeforeParent = 0;
        /// <summary>
        /// A suppressed chain is a run of first children at the top of a reference area whose
        /// discardable space-before is dropped. This flag says the next spawned child continues the
        /// chain; inSuppressedChain says this level is in it.
        /// </summary>
        public bool nextChildWillBeInSuppressedChain = false;
        public bool inSuppressedChain = false;
            
        /// <summary>
        /// A fresh object treats its first block as a first child. spawnChild passes whether the
        /// block being entered is a reference area.
        /// </summary>
        public Spacing(bool parent_is_ref_area)
        {
            this.parentOfCurrentBlockIsAReferenceArea = parent_is_ref_area;
            this.currentBlockIsFirstChildOfItsParent  = true;
        }
        /// <summary>
        /// MemberwiseClone gives an independent copy here because every field is a value type.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// Call once per block in document order. Space-before must be resolved first because it
        /// reads the previous block's pending space-after, which updateSpaceAfterCurrentBlock then
        /// overwrites.
        /// </summary>
        public void update(BlockOrInlineLevelNode prev, BlockOrInlineLevelNode current_block, bool current_is_first_child)
        {
            this.currentBlockIsFirstChildOfItsParent = current_is_first_child;
            this.updateSpaceBeforeCurrentBlock(prev, current_block);
            this.updateSpaceAfterCurrentBlock (               current_block);
        }
        public void updateSpaceBeforeCurrentBlock(BlockOrInlineLevelNode prev, BlockOrInlineLevelNode current)
        {
            SpaceSpecifier spaceBefore = new SpaceSpecifier();
            spaceBefore.populateFromSpaceBefore(current);
            // With a previous sibling, the space-before collapses against that sibling's pending
            // space-after instead of being measured against the parent's space.
            if (prev != null)
            {
                this.resolve(spaceBefore);
                return;
            }
            if (currentBlockIsFirstChildOfItsParent)
            {
                if (parentOfCurrentBlockIsAReferenceArea || inSuppressedChain)
                {
                    if (current != null)
                    {
                        ObjectWithAttributes parent = current.getParent();
                        if (parent != null)
                        {
                            // A flow sits between the block and its reference area, so step over
                            // it to test the real container.
                            if (parent is FOFlow) parent = parent.getParent();
                            if (parent is AReferenceArea)
                            {
                                // Discardable space at the top of a reference area is dropped, and
                                // the suppression carries on to the next spawned child.
                                // Non-discardable space ends the chain and falls through to normal
                                // resolution.
                                if (spaceBefore.getDiscardAtTopOfReferenceArea())
                                {
                                    resolvedSpace = 0;
                                    this.nextChildWillBeInSuppressedChain = true;
                                    return;
                                }
                                this.nextChildWillBeInSuppressedChain = false;
                                this.inSuppressedChain = false;
                            }
                            else if (inSuppressedChain)
                            {
                                // Deeper in a suppressed chain the space is dropped again while it
                                // stays discardable; the next-child flag is left as inherited from
                                // spawnChild.
                                if (spaceBefore.getDiscardAtTopOfReferenceArea())
                                {
                                    resolvedSpace = 0;
                                    return;
                                }
                                this.nextChildWillBeInSuppressedChain = false;
                                this.inSuppressedChain = false;
                            }
                        }
                    }
                }
            }
            // Example: a space-before optimum of 12 with spaceBeforeParent 8 gives 4, while an
            // optimum of 6 gives -2.
            this.resolvedSpace = spaceBefore.getRange().getOptimum() - this.spaceBeforeParent;
            // Negative results become zero except for the first child of a reference area, where
            // the -2 from the example above is kept.
            if (resolvedSpace < 0)
            {
                // bug 356: space-after on first child within a region
                // ignore the spaces before and after if it is first or last child
                if(!(currentBlockIsFirstChildOfItsParent && parentOfCurrentBlockIsAReferenceArea))
                    resolvedSpace = 0; 
            }
        }
        /// <summary>
        /// Records this block's space-after as the pending value for the next sibling, or for the
        /// parent to absorb. Retain is true when the specifier is not discardable at the top of a
        /// reference area.
        /// </summary>
        public void updateSpaceAfterCurrentBlock(BlockOrInlineLevelNode current_block)
        {
            SpaceSpecifier spaceAfter = new SpaceSpecifier();
            spaceAfter.populateFromSpaceAfter(current_block);
            this.requestedSpaceAfterRetain = !spaceAfter.getDiscardAtTopOfReferenceArea();
            this.requestedSpaceAfter = spaceAfter.getRange().getOptimum();
            this.requestedSpaceAfterPrecedence = spaceAfter.getPrecedenceValue();
            this.requestedSpaceAfterForced = spaceAfter.getIsForced();
            this.requestedSpacePropertiesWereSpecified = spaceAfter.space_attributes_exist;
        }
        /// <summary>
        /// Collapses the pending space-after with the next block's space-before. A forced value
        /// beats an unforced one, and two forced values add up; otherwise the higher precedence
        /// wins.
        /// </summary>
        private void resolve(SpaceSpecifier spaceBefore)
        {
            if (this.requestedSpaceAfterForced && spaceBefore.getIsForced())
            {
                // Example: a forced space-after of 6 and a forced space-before of 10 give 16.
                this.resolvedSpace = this.requestedSpaceAfter + spaceBefore.getRange().getOptimum();
                return;
            }
            if (this.requestedSpaceAfterForced)
            {
                this.resolvedSpace = this.requestedSpaceAfter;
                return;
            }
            if (spaceBefore.getIsForced())
            {
                this.resolvedSpace = spaceBefore.getRange().getOptimum();
                return;
            }
            // Neither value is forced, so precedence decides. For example, space-after precedence
            // 2 against space-before precedence 1 keeps the space-after.
            if (this.requestedSpaceAfterPrecedence > spaceBefore.getPrecedenceValue())
            {
                this.resolvedSpace = this.requestedSpaceAfter;
                return;
            }
            if (this.requestedSpaceAfterPrecedence < spaceBefore.getPrecedenceValue())
            {
                this.resolvedSpace = spaceBefore.getRange().getOptimum();
                return;
            }
            int other_opt = spaceBefore.getRange().getOptimum();
            if(requestedSpacePropertiesWereSpecified && spaceBefore.space_attributes_exist)
                resolvedSpace = Math.Max(requestedSpaceAfter, other_opt);
            else if(requestedSpacePropertiesWereSpecified) this.resolvedSpace = this.requestedSpaceAfter;
            else resolvedSpace = other_opt;
            // With equal precedence the larger optimum is used; for example, space-after 6 and
            // space-before 10 give 10.
            this.resolvedSpace = Math.Max(this.requestedSpaceAfter, other_opt);
            // Same clamp as in updateSpaceBeforeCurrentBlock: negatives become zero unless this is
            // the first child of a reference area.
            if (resolvedSpace < 0)
            {
                // bug 356: space-after on first child within a region
                // ignore the spaces before and after if it is first or last child
                if(!(currentBlockIsFirstChildOfItsParent && parentOfCurrentBlockIsAReferenceArea))
                    resolvedSpace = 0; 
            }
        }
        /// <summary>
        /// Creates the state for laying out the children of block. Call it after update for that
        /// block so resolvedSpace holds its space-before.
        /// </summary>
        public Spacing spawnChild(BlockOrInlineLevelNode block)
        {
            Spacing newChild = new Spacing(block is AReferenceArea);
            newChild.currentBlockIsFirstChildOfItsParent = true;
            if (this.currentBlockIsFirstChildOfItsParent)
            {
                // Suppression continues down only through first children; a child spawned from a
                // later sibling starts outside the chain.
                newChild.inSuppressedChain = this.nextChildWillBeInSuppressedChain;
                newChild.nextChildWillBeInSuppressedChain = this.nextChildWillBeInSuppressedChain;
            }
            // Cleared once handed down, so the flag is consumed by a single spawn.
            this.nextChildWillBeInSuppressedChain = false;
            // A block fenced at the top keeps its child's space-before from collapsing with its
            // own, so nothing is subtracted. Otherwise a parent space of 10 against a child
            // space-before of 12 leaves 2.
            if (block != null && block.getIsFencedAtTop())
                newChild.spaceBeforeParent = 0;
            else
                newChild.spaceBeforeParent = this.resolvedSpace;
            return newChild;
        }
        /// <summary>
        /// Combines the last child's pending space-after into this one. If both are forced, the
        /// values add. If only the child is forced, its value replaces this one and becomes forced.
        /// If neither is forced, a higher child precedence replaces value and precedence, an equal
        /// one keeps the larger value, and a lower one changes nothing. If only this is forced, it
        /// is kept.
        /// </summary>
        public void mergeSpaceAfterFromLastChild(Spacing spacing_child)
        {
            if (this.requestedSpaceAfterForced && spacing_child.requestedSpaceAfterForced)
            {
                this.requestedSpaceAfter += spacing_child.requestedSpaceAfter;
                return;
            }
            if (!this.requestedSpaceAfterForced)
            {
                if (spacing_child.requestedSpaceAfterForced)
                {
                    this.requestedSpaceAfter = spacing_child.requestedSpaceAfter;
                    this.requestedSpaceAfterForced = true;
                    return;
                }
                if (this.requestedSpaceAfterPrecedence <= spacing_child.requestedSpaceAfterPrecedence)
                {
                    if (this.requestedSpaceAfterPrecedence < spacing_child.requestedSpaceAfterPrecedence)
                    {
                        this.requestedSpaceAfter = spacing_child.requestedSpaceAfter;
                        this.requestedSpaceAfterPrecedence = spacing_child.requestedSpaceAfterPrecedence;
                        return;
                    }
                    this.requestedSpaceAfter = Math.Max(this.requestedSpaceAfter, spacing_child.requestedSpaceAfter);
                }
            }
        }
        /// <summary>
        /// Called after the last child of block. A child pending space-after of zero or less is
        /// ignored.
        /// </summary>
        public void absorbSpaceAfterFromLastChild(FRenderingContext rc,Spacing spacing_child, BlockLevelNode block)
        {
            block.space_after = 0;
            if (spacing_child.requestedSpaceAfter > 0)
            {
                // A bottom-fenced block applies the child's space inside itself rather than
                // passing it outward. The child's pending value is then zeroed so it is not
                // applied again.
                if (block != null && block.getIsFencedAtBottom())
                {
                    bool go = true; // don't apply the same space after if the space before 
                        // from the previous element is the same and that was supressed
                    if((block is AReferenceArea) && spacing_child.requestedSpaceAfterRetain == false)
                        go = false;
                    // go is false only for a reference area whose child space-after is
                    // discardable; that space is dropped rather than applied.
                    if(go)
                          block.setSpaceAfterOnLastChild(rc, spacing_child.requestedSpaceAfter);
                    spacing_child.requestedSpaceAfter = 0;
                    return;
                }
                // Otherwise the space flows outward and collapses with this level's pending
                // space-after.
                this.mergeSpaceAfterFromLastChild(spacing_child);
            }
        }
        /// <summary>
        /// Variant for two last children. The one with the larger pending space-after is used, with
        /// ties going to the second; for example, 5 and 8 pick the second. That space is then
        /// applied inside a bottom-fenced block or merged upward.
        /// </summary>
        public void absorbSpaceAfterFromLastChild(FRenderingContext rc, Spacing childSpacing1, Spacing childSpacing2, BlockLevelNode block1, BlockLevelNode block2)
        {
            if (childSpacing1.requestedSpaceAfter <= 0 && childSpacing2.requestedSpaceAfter <= 0)
                return;
            Spacing childSpacing = null;
            BlockLevelNode block = null;
            if (childSpacing1.requestedSpaceAfter > childSpacing2.requestedSpaceAfter)
            {
                childSpacing = childSpacing1;
                block = block1;
            }
            else
            {
                childSpacing = childSpacing2;
                block = block2;
            }
            if (block != null && block.getIsFencedAtBottom())
            {
                block.setSpaceAfterOnLastChild(rc, childSpacing.requestedSpaceAfter);
                childSpacing.requestedSpaceAfter = 0;
                return;
            }
            mergeSpaceAfterFromLastChild(childSpacing);
        }
         
        private bool spanValuesAreDifferent(ibex4.formattingobjects.BlockOrInlineLevelNode prevBlock, ibex4.formattingobjects.BlockOrInlineLevelNode block)
        {
            bool ret = false;
            if ((prevBlock != null) && (block != null))
            {
                string s1 = prevBlock.get(Ids.SPAN).getString(prevBlock );
                string s2 =      block.get(Ids.SPAN).getString(     block);
                if (s1.Equals(s2) == false)
                    ret = true;
            }
            return ret;
        }
        private bool spanValuesAreDifferent(ibex4.regions.FSpanReferenceArea prevBlock, ibex4.regions.FSpanReferenceArea block)
        {
            bool ret = false;
            if ((prevBlock != null) && (block != null))
            {
                ret = prevBlock.getIsAllColumns() != block.getIsAllColumns();
            }
            return ret;
        }
        /// <summary>
        /// Space-before resolved by the most recent update call.
        /// </summary>
        public int getResolvedSpace()
        {
            return this.resolvedSpace;
        }
    }
}
