/*
 * Holds a minimum, optimum and maximum length as one mutable triple: set overwrites it, add sums
 * another triple into it and returns it for chaining, subtract lowers only the optimum, and
 * normalise restores minimum <= optimum <= maximum.
 */
namespace ibex4.utils
{
    internal class RangeSpecifier
    {
        private int _minimum;
        private int _maximum;
        private int _optimum;

        public int getMinimum()
        {
            return _minimum;
        }

        public int getMaximum()
        {
            return _maximum;
        }

        public int getOptimum()
        {
            return _optimum;
        }

        public void set(int min, int opt, int max)
        {
            _minimum = min;
            _optimum = opt;
            _maximum = max;
        }

        // to set them all to one thing only
        public void set(int all)
        {
            _minimum = all;
            _optimum = all;
            _maximum = all;
        }

        public void subtract(int value)
        {
            // Only the optimum moves, and it is clamped at zero; minimum and maximum keep their
            // values.
            _optimum -= value;
            _optimum = System.Math.Max(0, _optimum);
        }

        public RangeSpecifier add(RangeSpecifier rhs)
        {
            _optimum += rhs._optimum;
            _maximum += rhs._maximum;
            _minimum += rhs._minimum;

            return this;
        }

        /// <summary>
        /// Raises values and never lowers them: with min 10, opt 5, max 3 the optimum becomes 10,
        /// then the maximum becomes 10.
        /// </summary>
        public void normalise()
        {
            if (_minimum > _optimum)
            {
                _optimum = _minimum;
            }

            if (_minimum > _maximum)
            {
                _maximum = _minimum;
            }

            if (_optimum > _maximum)
            {
                _maximum = _optimum;
            }
        }
    }
}
