/*
 * Stores a square grid of decisions indexed by pairs of operator classifications, and
 * DecisionTable prepares a blank grid whose filled cells are marked undefined.
 */
using ibex4.interfaces;
using ibex4.exceptions;
using ibex4.versioning;
using ibex4.config;
using ibex4.parser;

namespace ibex4.parser2
{
    abstract class DecisionTableBase
    {
        protected void resize(int dim1, int dim2)
        {
            // Replaces the array outright, so earlier entries are lost and every cell starts at 0.
            _values = new int[dim1, dim2];
        }

        public void set(int dim1, int dim2, eDecision value)
        {
            _values[dim1, dim2] = (int)value;
        }
        public void set(eOperatrClassifictn dim1, eOperatrClassifictn dim2, eDecision value)
        {
            _values[(int)dim1, (int)dim2] = (int)value;
        }
        public eDecision get(eOperatrClassifictn dim1, eOperatrClassifictn dim2)
        {
            return (eDecision)_values[(int)dim1, (int)dim2];
        }
        protected int[,] _values = new int[8, 8];
        protected DecisionTableBase() { }
    }

    class DecisionTable : DecisionTableBase
    {
        public DecisionTable()
        {
            int ecount = 8;
            // With ecount 8 the array is 9 by 9; the loops fill indices 0 to 7, so row 8 and
            // column 8 keep the int default 0 cast to eDecision.
            this.resize(ecount + 1, ecount + 1);
            for (int ii = 0; ii < ecount; ii++)
            {
                for (int jj = 0; jj < ecount; jj++)
                {
                    set(ii, jj, eDecision.undefined);
                }
            }
        }


    }


  
}
