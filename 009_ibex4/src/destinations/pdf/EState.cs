/*
 * Graphics objects a PDF content stream can be inside: page level, or a path, text, clip, shading,
 * inline image or external object.
 */
namespace ibex4.destinations.pdf
{
    enum EState { PathObject, TextObject, ClippingPathObject,
    PageDescriptionLevel, ShadingObject, InlineImageObject,
    ExternalObject };
}
