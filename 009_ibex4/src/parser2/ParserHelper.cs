/*
 * Reconciles the units of two tokens before arithmetic: a unitless or scalar token takes the
 * other's units, otherwise the second is converted to the first's.
 */
using ibex4.constants;

namespace ibex4.parser2
{
    class ParserHelper
    {
        /// <summary>
        /// The private constructor blocks instances; callers use the static method.
        /// </summary>
        private ParserHelper()
        {
        }
        
        public static void makeUnitsSame( Token a, Token b )
        {
            if( a == null || b  == null )
            {
                return;
            }
            
            if( a.units == b.units )
            {
                return;
            }
            
            if( a.units == eUnits.NONE || a.units == eUnits.SCALAR )
            {
                a.units = b.units;
                return;
            }
            
            if( b.units == eUnits.NONE || b.units == eUnits.SCALAR )
            {
                b.units = a.units;
                return;
            }
            
            b.convertUnitsTo( a.units );
        }
    }
}
