using ibex4.exceptions;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.formattingobjects
{
    /// <summary>
    /// FormattingObject is the base class for all logical nodes that can be formatting objects
    /// </summary>
    internal class FormattingObject : ObjectWithAttributes, IVisitable
    {
        public FormattingObject(FRenderingContext rc) : base(rc)
        {
        }
        #region IVisitable

        /// <summary>
        /// all implementations of IVisitable should cast the parameter objects
        /// to what they have to visit on that class.
        /// </summary>
        /// <param name="visitor"></param>
        public virtual void accept(IVisitor visitor)
        {
        }
        #endregion
        /// <summary>
        /// Formatting objects which are inlines or blocks overrides this
        /// to implement their definition of empty
        /// </summary>
        /// <returns></returns>
        public virtual bool empty()
        {
            return true;
        }
    } /*class*/
} /*namespace*/
