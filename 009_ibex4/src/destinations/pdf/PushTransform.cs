/*
 * Scope guards for the transformation stack: each constructor pushes a transform that
 * TransformationHelper builds from the current stack, and Dispose pops it. A using block therefore
 * keeps each push paired with its pop, even when an exception leaves the block. Disposing twice
 * pops twice, removing an entry the guard did not push.
 */
using System;
using ibex4.logical;
using ibex4.collections;
using ibex4.renderer;
using ibex4.constants;

namespace ibex4.destinations.pdf;

class PushAllocationTransform : IDisposable
{
    TransformationStack TStack;

    public PushAllocationTransform(TransformationStack InTStack, ObjectWithAttributes Transformee)
    {
        TStack = InTStack;
        TStack.push(TransformationHelper.makeAllocationTransform(TStack, Transformee));
    }

    public void Dispose()
    {
        TStack.pop();
    }
}

class PushContentTransform : IDisposable
{
    TransformationStack TStack;

    public PushContentTransform(TransformationStack InTStack, ObjectWithAttributes Transformee)
    {
        TStack = InTStack;
        TStack.push(TransformationHelper.makeContentTransform(TStack, Transformee));
    }

    public void Dispose()
    {
        TStack.pop();
    }
}

class PushTransform : IDisposable
{
    TransformationStack TStack;

    public PushTransform(TransformationStack InTStack, ObjectWithAttributes Transformee, int delta_x, int delta_y)
    {
        TStack = InTStack;
        TStack.push(TransformationHelper.makeTransform(TStack, Transformee, delta_x, delta_y));
    }

    public void Dispose()
    {
        TStack.pop();
    }
}
