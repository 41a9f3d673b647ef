using ibex4.collections;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.logical;

namespace ibex4.visitors
{
    /**
     * This class wraps around AreaStack to provide the functionality to figure out if you are inside a table header.
     *
     * @see AreaStack
     */
    internal class AreaStackWithTableHeaderCounter
    {
        /**
         * The implementation of the stack.
         *
         * @see AreaStack
         */
        private AreaStack _impl = new AreaStack();

        /**
         * This serves as a counter to hold the state of being in a table header or not.
        */
        private int _header_depth_counter = 0;

        /**
         * Returns a copy of the implementation of the stack.
        */
        public ExtendedList<ObjectWithAttributes> getImplStackCopy() {
            return _impl.getImplStackCopy();
        }

        /**
         * Pushes the target on to the stack, if its instance of FOTableHeader also increment counter.
        */
        public void push(ObjectWithAttributes target) {
            // Every nested header adds one, so the counter is the number of FOTableHeader entries
            // on the stack, not just a flag.
            if(target != null && target is FOTableHeader) {
                this._header_depth_counter++;
            }

            // A null target is still pushed; only the counter skips it.
            this._impl.push(target);
        }

        /**
         * Check if there are tableheader's in the stack.
         */
        public bool getInsideATableHeader() {
            // This stays true while any pushed header has not yet been popped.
            return this._header_depth_counter > 0;
        }
        /**
         * @see AreaStack#peek
         */
        public ObjectWithAttributes peek() {
            return _impl.peek();
        }

        /**
         * @see AreaStack#size
         */
        public int size() {
            return this._impl.size();
        }

        /**
         * Pops the element on the stack and decrements counter if its instance of FOTableHeader.
         */
        public ObjectWithAttributes pop() {
            // Popping an empty stack returns null and resets the counter to zero.
            if(this._impl.size() == 0) {
                _header_depth_counter = 0;
                return null;
            }
            ObjectWithAttributes popped_value = _impl.pop();
            // Each header pop must decrement the counter, or getInsideATableHeader would stay true
            // after the header is left.
            if(popped_value is FOTableHeader) {
                _header_depth_counter--;
            }
            return popped_value;
        }
    }
}
