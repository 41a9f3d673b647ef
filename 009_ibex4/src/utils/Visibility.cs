/*
 * Pairs a visible flag with a flag recording whether it was set explicitly.
 */
namespace ibex4.utils;

class Visibility
{
    public bool visible;
    public bool setExplicitly;
}
