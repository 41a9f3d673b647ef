/*
 * Node types for a page flow and for static content, which share an abstract empty test. The flow
 * records only whether children were found, through setChildrenFound. Static content keeps its own
 * list of block-level children, reports that it can contain blocks, and enumerates them.
 */
using System;
using System.Collections;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    abstract class AbstractFlowOrStaticContent : ObjectWithAttributes
    {
        public AbstractFlowOrStaticContent(FRenderingContext rc) : base(rc) { }
        public abstract bool empty();
    }

    class FOFlow : AbstractFlowOrStaticContent, AnObjectWhichDoesNotCreateAreas, IVisitable
    {
        private bool _anyChildren;

        public FOFlow(FRenderingContext rc) : base(rc) { }

        public void setChildrenFound(bool b)
        {
            _anyChildren = b;
        }

        public bool hasAnyChildren()
        {
            return _anyChildren;
        }

        //**** this is only called or used in error messages
        public override String getDescriptionForErrorMessages()
        {
            return "flow";
        }

        public void accept(IVisitor visitor)
        {
            // Pushing before visit and popping after keeps the visitor's push and pop balanced
            // around this node.
            visitor.push(this);
            visitor.visit(this);
            visitor.pop();
        }

        public override bool empty()
        {
            // The flag starts false, so the flow counts as empty until setChildrenFound(true) is
            // called.
            return !this.hasAnyChildren();
        }
    }

    class FOStaticContent : AbstractFlowOrStaticContent, IContainBlocks, AnObjectWhichDoesNotCreateAreas, IEnumerable
    {
        private ExtendedList<object> _children = new ExtendedList<object>();

        public FOStaticContent(FRenderingContext rc) : base(rc) { }

        public override bool empty()
        {
            return (_children == null || _children.empty());
        }

        public void add(BlockLevelNode child)
        {
            // Children are kept in the order they are added, which is the order the enumerator
            // returns them.
            _children.push_back(child);
        }

        public override bool getCanContainBlockLevelChildren()
        {
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            // A null list enumerates as a fresh empty list instead of throwing.
            if (_children == null)
            {
                return new ExtendedList<object>().GetEnumerator();
            }
            else
            {
                return _children.GetEnumerator();
            }
        }
    }
}
