/*
 * Sorts annotations highest maximum Y first; identical or null arguments compare as equal.
 */
using ibex4.destinations.pdf;
using ibex4.interfaces;

namespace ibex4.utils;

class AnnotationComparer : IComparer<FAnnotation>
{
    public int Compare(FAnnotation o1, FAnnotation o2)
    {
        if (o1 == o2)
        {
            return 0;
        }
        int result = 0;
        FAnnotation h1 = o1;
        FAnnotation h2 = o2;

        if (h1 == null || h2 == null)
        {
            return result;
        }
        // Example: 500 versus 300 yields 300 - 500 = -200, so 500 sorts first.
        return h2.getMaxY() - h1.getMaxY() ;

    }
}
