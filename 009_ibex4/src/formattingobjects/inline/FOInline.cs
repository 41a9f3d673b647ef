/*
 * Holds three small types. FOBidiOverride adds nothing to FOInline beyond passing the rendering
 * context to its base. Edge pairs an inline with its start marker and an activation flag.
 * FWordFontList is a font choice made of one main handle and an ordered list of secondary handles.
 * It compares and hashes by those handles and turns them into font objects through the rendering
 * context it keeps.
 */
using ibex4.constants;
using ibex4.interfaces;
using ibex4.renderer;
using ibex4.utils.columnwidthcalcs;
using System.Collections.Generic;
using ibex4.logical;

namespace ibex4.formattingobjects.inline
{
    internal class FOBidiOverride : FOInline
    {
        public FOBidiOverride(FRenderingContext rc):base(rc)
        {

        }

    }

    internal class Edge
    {
        public InlineMarker start_marker;
        /// <summary>
        /// Defaults to false; nothing in Edge sets it.
        /// </summary>
        public bool activated;
        public FOInline inline;

        public Edge(FOInline ainline, InlineMarker ism)
        {
            this.inline = ainline;
            this.start_marker = ism;
        }
    }

    internal class FWordFontList
    {
        /// <summary>
        /// This flag takes no part in equality or hashing, so two lists that differ only here
        /// compare equal.
        /// </summary>
        public bool bInitialised = false;
        public int MainFontHandle;
        public List<int> SecondaryFontHandles = new List<int>();

        public FRenderingContext rc;

        public FWordFontList(FRenderingContext InRC)
        {
            rc = InRC;
        }

        /// <summary>
        /// The copy gets its own secondary list, so adding a handle to one copy leaves the other
        /// unchanged; the rendering context is shared.
        /// </summary>
        public FWordFontList(FWordFontList Other)
        {
            rc = Other.rc;
            MainFontHandle = Other.MainFontHandle;
            SecondaryFontHandles = new List<int>();
            SecondaryFontHandles.AddRange(Other.SecondaryFontHandles);
            bInitialised = Other.bInitialised;
        }

        /// <summary>
        /// Value equality: two nulls are equal and a single null is not. Otherwise the main handles
        /// and each secondary handle must match position by position, so secondaries [1,2] and
        /// [2,1] differ.
        /// </summary>
        public static bool operator == (FWordFontList A, FWordFontList B)
        {
            if (A is null && B is null)
            {
                return true;
            }

            if (A is null)
            {
                return false;
            }

            if (B is null)
            {
                return false;
            }

            if (A.MainFontHandle != B.MainFontHandle)
            {
                return false;
            }

            if (A.SecondaryFontHandles.Count != B.SecondaryFontHandles.Count)
            {
                return false;
            }

            for(int i = 0; i < A.SecondaryFontHandles.Count; ++i)
            {
                if (A.SecondaryFontHandles[i] != B.SecondaryFontHandles[i])
                {
                    return false;
                }
            }

            return true;
        }
        public static bool operator != (FWordFontList A, FWordFontList B)
        {
            return !(A == B);
        }

        public override bool Equals(object obj)
        {
            return obj is FWordFontList other && this == other;
        }
        public override int GetHashCode()
        {
            // Hashes the main handle and each secondary handle in order, matching equality.
            var hash = new System.HashCode();
            hash.Add(MainFontHandle);
            foreach (var handle in SecondaryFontHandles)
            {
                hash.Add(handle);
            }
            return hash.ToHashCode();
        }
        /// <summary>
        /// The main handle always comes first, followed by the secondaries in stored order.
        /// </summary>
        public List<int> GetAllHandles()
        {
            List<int> returnVal = new List<int>();
            returnVal.Add(MainFontHandle);
            foreach(var element in SecondaryFontHandles)
            {
                returnVal.Add(element);
            }
            return returnVal;
        }
        public List<ILogicalFont> GetAll()
        {
            List<ILogicalFont> returnVal = new List<ILogicalFont>();

            // Resolves each handle through the stored rendering context, in the same order as
            // GetAllHandles.
            returnVal.Add(rc.getFont(MainFontHandle));
            foreach (var element in SecondaryFontHandles)
            {
                returnVal.Add(rc.getFont(element));
            }
            return returnVal;
        }
    }
}
