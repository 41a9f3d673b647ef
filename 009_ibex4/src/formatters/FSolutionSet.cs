/*
 * Wraps an ExtendedList of FSolution objects as an enumerable collection with indexed access,
 * appending, clearing and last-item access. It also carries a public bIsOverConstrained flag,
 * which this class itself never reads or sets. Enumeration yields the items in insertion order,
 * straight from the underlying list.
 */
using ibex4.layout;
using System.Collections;
using System.Collections.Generic;

namespace ibex4.formatters
{
    internal class FSolutionSet : IEnumerable<FSolution>
    {
        /// <summary>
        /// Assigned once at construction and never reassigned in this class.
        /// </summary>
        private formattingobjects.ExtendedList<FSolution> Solutions = new formattingobjects.ExtendedList<FSolution>();
        public bool bIsOverConstrained;

        public FSolutionSet()
        {

        }
        /// <summary>
        /// Starts with the given items, in their enumeration order.
        /// </summary>
        public FSolutionSet(IEnumerable<FSolution> InSolutions)
        {
            AddRange(InSolutions);
        }

        // IEnumerable<FSolution> Members

        public IEnumerator<FSolution> GetEnumerator()
        {
            // As an iterator, this runs nothing until the caller starts enumerating, and it reads
            // the list live rather than a snapshot.
            foreach (FSolution fSolution in Solutions)
            {
                yield return fSolution;
            }
        }

        // IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Non-generic enumeration reuses the generic iterator.
            return GetEnumerator();
        }
        public FSolution GetAt(int i)
        {
            return Solutions[i];
        }
        public void Add(FSolution InSolution)
        {
            Solutions.Add(InSolution);
        }

        public void Clear()
        {
            Solutions.Clear();
        }

        public bool Empty()
        {
            return (Solutions == null) || (Solutions.Count == 0);
        }

        public FSolution Last()
        {
            return Solutions.last();
        }

        public int Count
        {
            get
            {
                if (Solutions != null)
                {
                    return Solutions.Count;
                }
                return 0;
            }
        }
        public void AddRange(IEnumerable<FSolution> InSolutions)
        {
            Solutions.AddRange(InSolutions);
        }
        /// <summary>
        /// Appends the other set's items after this set's items; a null set, or one whose list is
        /// null, adds nothing.
        /// </summary>
        public void AddRange(FSolutionSet Other)
        {
            if (Other != null)
            {
                if (Other.Solutions != null)
                {
                    Solutions.AddRange(Other.Solutions);
                }
            }
        }

    }
}
