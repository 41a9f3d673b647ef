namespace ibex4.utils.spaceresolvers
{
}
