/*
 * A concrete property built directly from a type and its specified text, which always reports its
 * name as generic-property.
 */
using ibex4.constants;
namespace ibex4.properties.bases
{
    class GenericProperty : Property
    {
        public GenericProperty(EPropertyType type, string specified) : base(type, specified)
        {
        }
        public override string getName()
        {
            return "generic-property";
        }
    }
}
