/*
 * Builds transforms for the transformation stack by copying a base transform and composing an
 * offset or rotation onto it, and tests whether an element lies inside a region. Layout offsets
 * grow downward while the matrices are y-up, so every y offset is negated before composing. The
 * content and allocation builders pick their base with find; the other two builders take the top
 * of the stack.
 */
using ibex4.collections;
using ibex4.logical;
using ibex4.regions;
using ibex4.constants;

namespace ibex4.destinations.pdf;

abstract class TransformationHelper
{
    public static FTransform makeContentTransform(TransformationStack transform_stack, ObjectWithAttributes transformee)
    {
        var base_transform = transform_stack.find(ETransformationBasis.ParentObject);
        var res = new ContentTransform(base_transform.m11
                     , base_transform.m12
                     , base_transform.m21
                     , base_transform.m22
                     , base_transform.dx
                     , base_transform.dy
                     , transformee);

        // An angle of exactly zero means a plain shift by the content offsets; for example, left
        // 300 and top 400 over an identity base give dx 300 and dy -400. Any other angle rotates
        // about the content origin offset instead.
        if (transformee.content_rotation_ccw_degrees == 0.0f)
        {
            res.MultiplyInPlace(1, 0, 0, 1, transformee.content_offset_left_edge, -transformee.content_offset_top_edge);
        }
        else
        {
            res.MultiplyInPlace(transformee.content_origin_offset_x, -transformee.content_origin_offset_y,
                                    transformee.content_rotation_ccw_degrees);
        }

        return res;
    }

    public static FTransform makeAllocationTransform(TransformationStack tstack, ObjectWithAttributes transformee)
    {
        // The basis comes from the element's own transform_basis, not necessarily from the parent.
        var base_transform = tstack.find(transformee.transform_basis);
        var res = new AllocationTransform(base_transform.m11
                     , base_transform.m12
                     , base_transform.m21
                     , base_transform.m22
                     , base_transform.dx
                     , base_transform.dy
                     , transformee);

        res.MultiplyInPlace(1, 0, 0, 1, transformee.allocation_offset_left_edge, -transformee.allocation_offset_top_edge);

        return res;
    }

    public static FTransform makeTransform(TransformationStack transform_stack, ObjectWithAttributes transformee, int delta_x, int delta_y)
    {
        // Uses the top of the stack, whatever its kind.
        var base_transform = transform_stack.peek();
        var res = new FTransform(
                base_transform.m11
                 , base_transform.m12
                 , base_transform.m21
                 , base_transform.m22
                 , base_transform.dx
                 , base_transform.dy
                 , transformee);

        res.MultiplyInPlace(1, 0, 0, 1, delta_x, -delta_y);

        return res;
    }

    public static FTransform makeBorderTransform(TransformationStack transform_stack,
        ObjectWithAttributes transformee, int delta_x, int delta_y)
    {
        var base_transform = transform_stack.peek();
        var res = new BorderTransform(base_transform.m11
             , base_transform.m12
             , base_transform.m21
             , base_transform.m22
             , base_transform.dx
             , base_transform.dy
             , transformee);

        res.MultiplyInPlace(1, 0, 0, 1, delta_x, -delta_y);

        return res;
    }


    public static bool getElementIsInsideRegion(FORegion region, ObjectWithAttributes element)
    {
        // A null region or a null element counts as outside.
        if (region == null || element == null)
            return false;

        // Maps the element's origin into region space, flips y back to downward, and adds the
        // allocation height, so the tested point is the element's lower-left corner. For example,
        // a transform with dy -2000 and a height of 500 tests y 2500 at x equal to dx.
        var basis = element.getTransformToContainingRegion();

        var current_location = new XY(0, 0);

        basis.transformPoint(current_location);
        current_location.ay = -current_location.ay;
        current_location.ay += element.allocation_block_progression_dimension;

        if (region.containsPoint(current_location))
            return true;

        return false;
    }

    public static bool getElementIsInsideMainReferenceArea(MainReferenceArea mra, ObjectWithAttributes element)
    {
        if (mra == null || element == null)
            return false;


        // Same test as getElementIsInsideRegion, measured against the main reference area.
        var basis = element.getTransformToContainingMainReferenceArea();

        var current_location = new XY(0, 0);

        basis.transformPoint(current_location);
        current_location.ay = -current_location.ay;
        current_location.ay += element.allocation_block_progression_dimension;

        if (mra.containsPoint(current_location))
            return true;

        return false;
    }
}
