/*
 * Both tests depend only on whether an element is an FOFootnoteBody: such an element asks the
 * count to stop and is left out of the total, while any other element is counted and lets the
 * count go on.
 */
using ibex4.formattingobjects;
using ibex4.layout;
using ibex4.logical;
using System;
using ibex4.collections;
using ibex4.interfaces;

namespace ibex4.regions
{
    /// <summary>
    /// Count elements in a list until footnotes are encountered. 
    /// </summary>
    internal class CountLeadingElementsWhichAreNotFootnotes:ListCounter
    {
        public override Boolean break_out(object test)
        {
            
            if (test is FOFootnoteBody)
            {
                return true;
            }
						              
            return false; 
        }
        public override Boolean include_in_total(object test)
        {
            if (test is FOFootnoteBody)
            {
                return false; 
            }
            // A null element is counted, since the type test is false for null.
            return true; 
        }
    }
}
