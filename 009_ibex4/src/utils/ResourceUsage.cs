using ibex4.formattingobjects;
using ibex4.renderer;
using System.Collections.Generic;
using ibex4.destinations.pdf;

using ibex4.collections;
using ibex4.destinations.pdf.primitives;

namespace ibex4.utils
{
    /// <summary>
    /// Collects the PDF objects used per resource class, without duplicates and in first-use order.
    /// </summary>
    internal class ResourceUsage
    {
        private ExtendedMap<object, object> _resources = new ExtendedMap<object, object>();

        public void add(string resourceClass, interfaces.ANamedPDFObject pdfobject)
        {
            // The null check below expects a missing class to come back as null rather than throw.
            ExtendedList<object> list = (ExtendedList<object>)_resources[resourceClass];
            if (list == null)
            {
                list = new ExtendedList<object>();
                _resources.Add(resourceClass, list);
            }

            // Adding the same object again keeps its first position, so list order is first-use
            // order.
            if (!list.contains(pdfobject))
            {
                list.push_back(pdfobject);
            }
        }
        // In order to allow PDF Versions up to 1.2
        // the Font Resource has to be a dictionary. In Ibex the font resource
        // is necessarily incomplete - it is essentially used to store fonts used in the document
        // in document order, as a sort of global id space to be matched against the order in
        // the document catalogue list of fonts. This information is used in FRenderingContext.stringWidth()
        // to calc the id of the font (i.e. its position in the document) and therefore work out the
        // correct width of a string containing that font. If we actually make the
        // document catalogue entries of the form...
        //        3 0 R -- which is a reference to a font object
        // instead of a set of name objects. we get a much smaller file, still accurately accessible
        // from its sub-objects, and these objects are still printed in document order.

        // NOTE: this technique has been used for any resource type we want to work in this way.
        // not required afaik for Graphics State objects, X Objects, Shading or Patterns at this time


        public void updateDictionary(FRenderingContext rc, ResourcesDictionary rd)
        {
            // Does nothing when no dictionary is given; rd is left untouched.
            if (rd == null || _resources == null)
            {
                return;
            }

            foreach (KeyValuePair<object, object> entry in _resources)
            {
                string resourceclass = (string)entry.Key;
                ExtendedList<object> pdfresources = (ExtendedList<object>)entry.Value;
                // Classes with an empty list are left out, so no empty sub-dictionary is written.
                if (pdfresources != null && pdfresources.size() > 0)
                {
                    FPrimitiveDictionary dict = new FPrimitiveDictionary();
                    foreach (interfaces.ANamedPDFObject pdfobject in pdfresources)
                    {
                        // check here if this pdfobject is ready to be indirectly referenced
                        // has it been added to the future dictionary?
                        if (pdfobject is PDFObject)
                        {
                            ((PDFObject)pdfobject).setNumberIfZero(rc);
                        }
                        // Entries must be PDFObject instances, since the cast throws otherwise.
                        // This produces entries such as /F1 3 0 R.
                        dict.addEntry(new Name(pdfobject.getNamedPDFObjectName()), new IndirectReference((PDFObject)pdfobject));
                    }

                    // Each class becomes one sub-dictionary, e.g. /Font << /F1 3 0 R /F2 7 0 R >>.
                    rd.addEntry(new Name(resourceclass), dict);
                }
            }
        }
    }
}
