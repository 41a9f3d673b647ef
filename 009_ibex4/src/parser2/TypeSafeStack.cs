/*
 * Wraps the non-generic Stack so each subclass accepts only one element type on push, which keeps
 * the casts on peek and pop from failing; size, empty and clear are shared by both stacks.
 */
using ibex4.exceptions;
using System.Collections;
namespace ibex4.parser2
{
    abstract class TypeSafeStack
    {
        protected Stack _impl = new Stack();
        protected TypeSafeStack()
        {
        }
        public int size()
        {
            return _impl.Count;
        }
        public bool empty()
        {
            return (_impl.Count == 0);
        }
        public void clear()
        {
            _impl.Clear();
        }
    }
    class OperatorStack : TypeSafeStack
    {
        public void push(Operator fn)
        {
            _impl.Push(fn);
        }
        /// <summary>
        /// Peek and pop on an empty stack throw InvalidOperationException from Stack, so check
        /// empty first.
        /// </summary>
        public Operator peek()
        {
            return ((Operator)(_impl.Peek()));
        }
        public Operator pop()
        {
            return (Operator)_impl.Pop();
        }


    }
    class OperandStack : TypeSafeStack
    {
        public void push(Token fn)
        {
            _impl.Push(fn);
        }
        public Token peek()
        {
            return ((Token)(_impl.Peek()));
        }
        public Token pop()
        {
            return (Token)_impl.Pop();
        }
    }
}
