/*
 * An empty class whose Execute method does nothing and holds no state.
 */
namespace NorraRel.Work
{
    public class _Imports
    {
        protected void Execute()
        {
        }
    }
}
