/*
 * Caches one stroking-colour step per colour key. Repeated requests for the same key return the
 * same shared instance instead of building a new one.
 */
using ibex4.collections;
using ibex4.color;
using ibex4.renderer;
namespace ibex4.pathcomponents;


class PathComponentFactory {

    private ExtendedMap<object, object> _set_stroking_color= new ExtendedMap<object, object>();


    public SetStrokingColorComponent getSetStrokingColor(FOColour color) {
        if (_set_stroking_color.ContainsKey(color)) {
            return (SetStrokingColorComponent)_set_stroking_color.getObject(color);
        }
        var spc = new SetStrokingColorComponent(color);
        _set_stroking_color.setObject(color, spc);
        return spc;
    }
}
