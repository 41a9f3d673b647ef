/*
 * Two overloads that make one object the parent of each element of a collection.
 */
namespace ibex4.formattingobjects
{
    /// <summary>  
    /// this class contains static helper methods for the
    /// implementation of formatting objects.
    /// </summary>

    internal class FormattingHelper
    {
        /// <summary>
        /// Skips an empty list; every element must be an ObjectWithAttributes or the cast throws.
        /// </summary>
        public static void setParentOfAllChildrenInCollection(logical.ObjectWithAttributes clone, ExtendedList<object> children)
        {
            if (!ExtendedList<object>.empty(children))
            {
                foreach (var c in children)
                {
                    ((logical.ObjectWithAttributes)c).setParent(clone);
                }
            }
        }

        /// <summary>
        /// Skips only null; every element must be a BlockOrInlineLevelNode.
        /// </summary>
        public static void setParentOfAllChildrenInCollection(logical.ObjectWithAttributes clone,System.Collections.IEnumerable children)
        {
            if (children == null) return;

            foreach (var c in children)
            {
                ((BlockOrInlineLevelNode)c).setParent(clone);
            }
        }
    } /*class*/
} /*namespace*/
