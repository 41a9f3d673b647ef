/*
 * Groups element namespaces into FO, Ibex, or any other.
 */
namespace ibex4.intermediateformat
{
    enum EHaltingNamespace { FO, Ibex, Other };
}
