/*
 * Two shared flags mark inherited and non-inherited property kinds.
 */
namespace ibex4.svg.properties
{
    abstract class Inheritance
    {
        protected Inheritance()
        {
        }

        public static bool INHERITED = true;
        public static bool NON_INHERITED = false;
    }
}
