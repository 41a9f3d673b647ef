/*
 * Typed wrappers over the non-generic Stack: StringStack holds strings and IntStack holds ints.
 * Pop and Peek cast the stored object back to its type, so calling them on an empty stack throws
 * from the underlying Stack; size reports the count.
 */
using System.Collections;

namespace ibex4.intermediateformat
{
    class StringStack
    {
        public void Push(string value)
        {
            _impl.Push(value);
        }
        public string Pop()
        {
            return (string)_impl.Pop();
        }
        public string Peek()
        {
            return (string)_impl.Peek();
        }
        public int size()
        {
            return this._impl.Count;
        }
        Stack _impl = new Stack();
    }

    class IntStack
    {
        public void Push(int value)
        {
            _impl.Push(value);
        }
        public int Pop()
        {
            return ((int)_impl.Pop());
        }
        public int Peek()
        {
            return ((int)_impl.Peek());
        }
        public int size()
        {
            return this._impl.Count;
        }
        Stack _impl = new Stack();
    }
}
