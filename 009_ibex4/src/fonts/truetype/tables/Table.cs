/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
namespace ibex4.fonts.truetype.tables
{
    class Table
    {
        public Table()
        {
        }
    }
}
