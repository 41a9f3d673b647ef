/*
 * Sizes and places an inline image. calculateWidth takes the image's natural size from the
 * LogicalImage given to setImage. It fits a viewport to the nearest ancestor with a positive
 * content_ipd and to the block height left in the containing region. It then applies the block-
 * and inline-progression-dimension, content-height and content-width properties, keeping the
 * natural aspect ratio when scaling is "uniform". The chosen image size goes into the scaled
 * fields, and the viewport becomes the content and allocation dimensions; OnRepositioned later
 * uses these to shift the image within any spare space by text-align and vertical-align.
 * reduceWidthTo and recalculateBlockProgressionDimension adjust the results after layout, and
 * setImage must come before calculateWidth, which dereferences the image without a null check.
 */
using ibex4.destinations.pdf;
using ibex4.renderer;
using ibex4.interfaces;
using ibex4.utils.helpers;
using ibex4.utils.columnwidthcalcs;
using ibex4.constants;
using ibex4.destinations.pdf.writers;
using ibex4.logging;
using ibex4.properties.generated;
using ibex4.properties;
using ibex4.logical;

namespace ibex4.formattingobjects.inline
{
    /// <summary>
    /// Image sizes (scaled and unscaled) are kept apart from the viewport. The viewport ends up in
    /// content_ipd and content_block_progression_dimension, and the allocation adds border and
    /// padding around it.
    /// </summary>
    internal class FOExternalGraphic : WordBase, ibex4.interfaces.IShrinkableWidth, System.ICloneable, ibex4.interfaces.IPDFWritable
    {
        /// <summary>
        /// Property and component ids passed to get; each name says which property or
        /// min/optimum/max component it selects.
        /// </summary>
        private const int PROP_VERTICAL_ALIGN = 95;
        private const int PROP_BLOCK_PROGRESSION_DIMENSION = 98;
        private const int PROP_CONTENT_HEIGHT = 99;
        private const int PROP_CONTENT_WIDTH = 100;
        private const int PROP_INLINE_PROGRESSION_DIMENSION = 101;
        private const int PROP_SCALING = 102;
        private const int PROP_ALT = 347;
        private const int COMPONENT_MINIMUM = 288;
        private const int COMPONENT_MAXIMUM = 289;
        private const int COMPONENT_OPTIMUM = 290;

        /// <summary>
        /// The destination element set this. So that when rendering, the link annotation can tell the PDF destination writer
        /// where to put it's transform for the network link.
        /// </summary>
        private FTransform _link_placement_transform = null;
        /// <summary>
        /// Source of the natural width and height in calculateWidth and of the fallback ratio in
        /// reduceWidthTo. It is null until setImage is called; setColorMask tolerates that,
        /// calculateWidth does not.
        /// </summary>
        private LogicalImage _image;

        /// <summary>
        /// Image Scaled to fit in box defined by column width and element height
        /// </summary>
        private int _image_width_scaled = 0;
        /// <summary>
        /// Height chosen by calculateWidth. reduceWidthTo rescales it, and
        /// recalculateBlockProgressionDimension uses it when no minimum bpd is given.
        /// </summary>
        private int _image_height_scaled = 0;
        /// <summary>
        /// Natural image size as the image reported it, kept so reduceWidthTo can still derive a
        /// ratio when the scaled height is zero.
        /// </summary>
        private int _image_height_unscaled = 0;
        private int _image_width_unscaled = 0;
        /// <summary>
        /// Offsets of the image inside its content area. OnRepositioned resets them to zero on each
        /// call and then shares out any spare width and height.
        /// </summary>
        public int image_offset_start_edge = 0;
        public int image_offset_before_edge = 0;

        public FOExternalGraphic(FRenderingContext rc):base(rc)
        {

        }

        public void setImage(LogicalImage im)
        {
            _image = im;
        }

        public override bool getIsWhitespace()
        {
            return false;
        }

        public FTransform getLinkPlacementTransform()
        {
            return _link_placement_transform;
        }

        public void setLinkPlacementTransform(FTransform t)
        {
            _link_placement_transform = t;
        }

        public override HeightSource getHeightSource()
        {
            /// So that the AP element can add 2 to its height if the image is the height source
            /// as that lets text descenders be below its bottom edge and yet still within its border if there is one.
            return HeightSource.Image;
        }

        /// <summary>
        /// Ideally the image would send the name rather than the all of the bytes, and then we wouldn't need to get the
        /// image every time we wanted to render it.
        /// </summary>
        /// <returns></returns>
        public LogicalImage getImage()
        {
            return _image;
        }


        /// <summary>
        /// Updates passed-in SizingMPS.
        /// </summary>
        /// <param name="viewport_height"></param>
        private void applyViewportHeightConstraints(SizingMPS_Height viewport_height)
        {
            var o = get(PROP_BLOCK_PROGRESSION_DIMENSION);
            var m_content_height_bpid = o.get(COMPONENT_OPTIMUM);
            var m_content_height_bpid_is_minimum = o.get(COMPONENT_MINIMUM);
            var m_content_height_bpid_is_maximum = o.get(COMPONENT_MAXIMUM);

            // A definite optimum pins min, optimum and max to one value and returns, so the
            // minimum and maximum components are read only when the optimum is auto.
            if (!m_content_height_bpid.getIsAuto(this))
            {
                int mps = m_content_height_bpid.getMps(this);
                viewport_height.optimum = mps;
                viewport_height.min = mps;
                viewport_height.max = mps;
                return;
            }
            if (!m_content_height_bpid_is_minimum.getIsAuto(this))
            {
                var min = m_content_height_bpid_is_minimum.getMps(this);
                viewport_height.min = min;
                // Raising the minimum also lifts the optimum if it fell below it: optimum 300 with
                // a minimum of 400 gives 400.
                viewport_height.optimum = System.Math.Max(viewport_height.min, viewport_height.optimum);
            }
            if (!m_content_height_bpid_is_maximum.getIsAuto(this))
            {
                int max = m_content_height_bpid_is_maximum.getMps(this);
                viewport_height.max = max;
                // The maximum is applied after the minimum, so when the minimum exceeds the
                // maximum the optimum ends at the maximum: min 400 and max 250 give optimum 250.
                viewport_height.optimum = System.Math.Min(viewport_height.max, viewport_height.optimum);
            }
        }
        /// <summary>
        /// Updates passed-in SizingMPS.
        /// </summary>
        /// 
        private void applyViewportWidthConstraints(SizingMPS viewport_width)
        {
            var o = get(PROP_INLINE_PROGRESSION_DIMENSION);
            var m_content_width_ipd = o.get(COMPONENT_OPTIMUM);
            var m_content_width_ipd_is_minimum = o.get(COMPONENT_MINIMUM);
            var m_content_width_ipd_is_maximum = o.get(COMPONENT_MAXIMUM);

            // Same rules as the height version, applied to the inline-progression-dimension: an
            // explicit optimum pins all three values and skips the min and max components.
            if (!m_content_width_ipd.getIsAuto(this))
            {
                int mps = m_content_width_ipd.getMps(this);
                viewport_width.optimum = mps;
                viewport_width.min = mps;
                viewport_width.max = mps;
                return;
            }

            if (!m_content_width_ipd_is_minimum.getIsAuto(this))
            {
                var min = m_content_width_ipd_is_minimum.getMps(this);
                viewport_width.min = min;
                viewport_width.optimum = System.Math.Max(viewport_width.min, viewport_width.optimum);
            }
            if (!m_content_width_ipd_is_maximum.getIsAuto(this))
            {
                int max = m_content_width_ipd_is_maximum.getMps(this);
                viewport_width.max = max;
                viewport_width.optimum = System.Math.Min(viewport_width.max, viewport_width.optimum);
            }
        }



        /// <summary>
        /// This is only to be called where content_height constraints have not been applied so that the image scaled proportion
        /// can be calculated
        /// </summary>

        private void applyImageHeightConstraints(SizingMPS_Height viewport_height, SizingMPS_Height image_height, SizingMPS image_width, bool uniform)
        {
            // An auto content-height leaves the natural height and width as they are.
            Property image_height_bpid = get(PROP_CONTENT_HEIGHT);
            if (image_height_bpid.getIsAuto(this))
            {
                return;
            }
            // A scaling constant other than the three tested below falls through and changes
            // nothing.
            if (image_height_bpid.getIsAScalingConstant())
            {
                string s = image_height_bpid.getSpecifiedWithUnits();

                // scale-to-fit makes the image height equal to the viewport optimum whatever the
                // natural size, then the width follows when uniform.
                if (ScalingConstants.SCALE_TO_FIT.Equals(s))
                {
                    image_height.optimum = viewport_height.optimum;
                    var mps = viewport_height.optimum;
                    changeImageHeightRetainingAspect(image_height, image_width, mps, uniform);
                    return;
                }
                else if (ScalingConstants.SCALE_DOWN_TO_FIT.Equals(s))
                {
                    // scale-down-to-fit caps the image maximum at the viewport optimum. The new
                    // height is the smaller of the current height and the viewport maximum, so a
                    // smaller image keeps its size: 800 against a maximum of 500 becomes 500,
                    // while 300 stays 300.
                    image_height.max = System.Math.Min(image_height.max, viewport_height.optimum);
                    var mps = System.Math.Min(image_height.optimum, viewport_height.max);
                    changeImageHeightRetainingAspect(image_height, image_width, mps, uniform);
                    return;
                }
                else if (ScalingConstants.SCALE_UP_TO_FIT.Equals(s))
                {
                    // scale-up-to-fit raises the image minimum to the viewport optimum and takes
                    // the larger of the current height and the viewport minimum: 200 against a
                    // minimum of 300 becomes 300, while 400 stays 400.
                    image_height.min = System.Math.Max(image_height.min, viewport_height.optimum);
                    var mps = System.Math.Max(image_height.optimum, viewport_height.min);
                    changeImageHeightRetainingAspect(image_height, image_width, mps, uniform);
                    return;
                }
            }
            else
            {
                // A length or percentage is resolved with the natural height passed as the second
                // argument, and the result is applied with the usual aspect handling.
                var mps = image_height_bpid.getMps(this, image_height.raw_value);
                changeImageHeightRetainingAspect(image_height, image_width, mps, uniform);
                return;
            }
        }

        /// <summary>
        /// Sets the width optimum. When uniform, it derives all three heights from the width values
        /// using the natural ratio: natural 200x100 (ratio 2) and a new width of 300 give a height
        /// of 150. Without uniform, only the width optimum changes.
        /// </summary>
        private void changeImageWidthRetainingAspect(SizingMPS image_width, SizingMPS_Height image_height, int new_width, bool uniform)
        {
            image_width.optimum = new_width;
            if (uniform)
            {
                float aspect_ratio = getAspectRatio(image_width, image_height);
                // getAspectRatio returns 0 only when the natural width is 0 and the natural height
                // is not, and then the heights are left alone rather than divided by zero.
                if (aspect_ratio == 0)
                {
                    return;
                }
                image_height.optimum = (int)(image_width.optimum / (float)aspect_ratio);
                image_height.min = (int)(image_width.min / (float)aspect_ratio);
                image_height.max = (int)(image_width.max / (float)aspect_ratio);
            }
        }

        /// <summary>
        /// Mirror of the width version: heights set, widths multiplied by the ratio, so natural
        /// 200x100 and a new height of 50 give a width of 100.
        /// </summary>
        private void changeImageHeightRetainingAspect(SizingMPS_Height image_height, SizingMPS image_width, int new_height, bool uniform)
        {
            image_height.optimum = new_height;
            if (uniform)
            {
                float aspect_ratio = getAspectRatio(image_width, image_height);
                if (aspect_ratio == 0)
                {
                    return;
                }
                image_width.optimum = (int)(image_height.optimum * (float)aspect_ratio);
                image_width.min = (int)(image_height.min * (float)aspect_ratio);
                image_width.max = (int)(image_height.max * (float)aspect_ratio);
            }
        }

        /// <summary>
        /// Same decision tree as applyImageHeightConstraints but for content-width; auto returns at
        /// once and leaves the natural width.
        /// </summary>
        private void applyImageWidthConstraints(SizingMPS viewport_width, SizingMPS image_width, SizingMPS_Height image_height, bool uniform)
        {
            var image_width_bpid = get(PROP_CONTENT_WIDTH);

            if (image_width_bpid.getIsAuto(this))
            {
                return;
            }

            if (image_width_bpid.getIsAScalingConstant())
            {
                string s = image_width_bpid.getSpecifiedWithUnits();
                if (ScalingConstants.SCALE_TO_FIT.Equals(s))
                {
                    changeImageWidthRetainingAspect(image_width, image_height, viewport_width.optimum, uniform);
                    return;
                }
                else if (ScalingConstants.SCALE_DOWN_TO_FIT.Equals(s))
                {
                    // scale-down-to-fit changes the width only when the smaller of the image
                    // maximum and the viewport optimum is below the current width. The new width
                    // is then the smaller of the current width and the viewport maximum; otherwise
                    // nothing changes.
                    if (System.Math.Min(image_width.max, viewport_width.optimum) < image_width.optimum)
                    {
                        changeImageWidthRetainingAspect(image_width, image_height, System.Math.Min(image_width.optimum, viewport_width.max), uniform);
                        return;
                    }
                }
                else if (ScalingConstants.SCALE_UP_TO_FIT.Equals(s))
                {
                    // scale-up-to-fit raises the image minimum to the viewport optimum, then takes
                    // the larger of the current width and the viewport minimum, so a wide image is
                    // never narrowed here.
                    image_width.min = System.Math.Max(image_width.min, viewport_width.optimum);
                    changeImageWidthRetainingAspect(image_width, image_height, System.Math.Max(image_width.optimum, viewport_width.min), uniform);
                    return;
                }
            }
            else
            {
                int mps = image_width_bpid.getMps(this, image_width.raw_value);
                // An explicit width pins min, optimum and max to the resolved value before the
                // heights are derived from it.
                image_width.setAll(mps);
                changeImageWidthRetainingAspect(image_width, image_height, mps, uniform);
                return;
            }
        }


        /// <summary>
        /// Natural width over natural height. A zero natural height gives 1, so such an image
        /// scales as if square; a zero natural width with a nonzero height gives 0.
        /// </summary>
        private float getAspectRatio(SizingMPS image_width, SizingMPS_Height image_height)
        {
            float aspect_ratio = 1;
            if (image_height.raw_value != 0)
            {
                aspect_ratio = (float)image_width.raw_value / (float)image_height.raw_value;
            }
            return aspect_ratio;
        }

        /// <summary>
        /// No constraints applied to image size at this stage.
        /// </summary>
        /// <param name="image_width"></param>
        /// <param name="image_height"></param>
        private void scaleImageWidthFromHeight(SizingMPS image_width, SizingMPS_Height image_height)
        {
            // Rebuilds all three widths from the heights with the natural ratio, overwriting any
            // width set earlier: heights of 150 with ratio 2 give widths of 300.
            float aspect_ratio = getAspectRatio(image_width, image_height);
            if (aspect_ratio == 0)
            {
                return;
            }
            image_width.optimum = (int)(image_height.optimum * aspect_ratio);
            image_width.min = (int)(image_height.min * aspect_ratio);
            image_width.max = (int)(image_height.max * aspect_ratio);
        }

        private void scaleImageHeightFromWidth(SizingMPS image_width, SizingMPS_Height image_height)
        {
            float aspect_ratio = getAspectRatio(image_width, image_height);
            if (aspect_ratio == 0)
            {
                return;
            }
            // Rebuilds all three heights from the widths by dividing by the natural ratio,
            // overwriting any heights set earlier.
            image_height.optimum = (int)(image_width.optimum / (float)aspect_ratio);
            image_height.min = (int)(image_width.min / (float)aspect_ratio);
            image_height.max = (int)(image_width.max / (float)aspect_ratio);
        }

        private bool getDependsOnViewportSize(Property content_width)
        {
            // A content-width or content-height given in percent counts as depending on the
            // viewport; calculateWidth uses this to decide whether to apply the image constraints
            // a second time.
            if (StringHelper.endsWidth(content_width.getSpecifiedWithUnits(), "%"))
            {
                return true;
            }
            return false;
        }

        public override void calculateWidth(FRenderingContext rc, FInlineLevelNode previousOnLine)
        {
            // Four working sizes: the image's own width and height and the viewport around it,
            // each with min, optimum, max and the natural raw value.
            var image_width = new SizingMPS();
            var viewport_width = new SizingMPS();
            var image_height = new SizingMPS_Height();
            var viewport_height = new SizingMPS_Height();

            {
                // The image measures itself first. Its width and height seed both the image sizes
                // and the viewport, so with no constraints the viewport fits the image exactly.
                _image.computeDimensions(rc, this);

                image_width.optimum = _image.getWidthMps();
                image_width.raw_value = _image.getWidthMps();
                image_height.optimum = _image.getHeightMps();
                image_height.raw_value = _image.getHeightMps();

                viewport_width.optimum = image_width.optimum;
                viewport_height.optimum = image_height.optimum;


                // Walks ancestors from the parent up and clamps the viewport width to the first
                // positive content_ipd found. The walk goes on upward only if the clamped width is
                // not positive, which happens when the image reports a width of 0 or less.
                ObjectWithAttributes parent = this;
                while (parent != null)
                {
                    parent = parent.getParent();
                    if (parent == null)
                    {
                        break;
                    }
                    if (parent.content_ipd > 0)
                    {
                        viewport_width.optimum = System.Math.Min(viewport_width.optimum, parent.content_ipd);
                        if (viewport_width.optimum > 0)
                        {
                            break;
                        }
                    }
                }

                // The available height starts as the region's content bpd, less each ancestor's
                // block border and padding up to the region. An ancestor with a definite positive
                // bpd optimum replaces it with that bpd less the borders gathered so far,
                // including its own: region 1000, parent bpd 400 with 20 of border and padding
                // gives 380.
                regions.FORegion r = getContainingRegion();
                if (r != null)
                {
                    var region_bpd = r.content_block_progression_dimension;
                    int accumulated_borders_bpds = 0;
                    ObjectWithAttributes parent_with_bpd_prop = getParent();
                    while (parent_with_bpd_prop != null)
                    {
                        if (parent_with_bpd_prop is regions.FORegion)
                        {
                            break;
                        }
                        accumulated_borders_bpds += parent_with_bpd_prop.getBorderAndPaddingBlock();
                        region_bpd -= parent_with_bpd_prop.getBorderAndPaddingBlock();
                        if (parent_with_bpd_prop.GetHasPropertyNotInherited(PROP_BLOCK_PROGRESSION_DIMENSION))
                        {

                            var p = ((BlockProgressionDimensionProperty)parent_with_bpd_prop.get(PROP_BLOCK_PROGRESSION_DIMENSION)).get(COMPONENT_OPTIMUM);
                            if (!p.getIsAuto(parent_with_bpd_prop))
                            {
                                int mps = p.getMps(parent_with_bpd_prop);
                                if (mps > 0)
                                {
                                    mps -= accumulated_borders_bpds;
                                    region_bpd = mps;
                                    break;
                                }
                            }
                        }
                        parent_with_bpd_prop = parent_with_bpd_prop.getParent();
                    }
                    // The viewport height never starts taller than the height found above; with no
                    // containing region it keeps the image height.
                    viewport_height.optimum = System.Math.Min(viewport_height.optimum, region_bpd);
                }
                var display_mode = get(PROP_SCALING).getSpecifiedWithUnits();

                // Only the exact string "uniform" keeps the aspect ratio; any other scaling value
                // lets width and height change independently.
                var uniform = "uniform".Equals(display_mode);

                Property image_width_bpid = get(PROP_CONTENT_WIDTH);
                Property image_height_bpid = get(PROP_CONTENT_HEIGHT);

                var content_width = get(PROP_INLINE_PROGRESSION_DIMENSION);
                var m_content_width_ipd = content_width.get(COMPONENT_OPTIMUM);
                var m_content_width_ipd_is_maximum = content_width.get(COMPONENT_MAXIMUM);
                var m_content_width_ipd_is_minimum = content_width.get(COMPONENT_MINIMUM);

                var content_height = get(PROP_BLOCK_PROGRESSION_DIMENSION);
                var m_content_height_bpid = content_height.get(COMPONENT_OPTIMUM);
                var m_content_height_bpid_is_minimum = content_height.get(COMPONENT_MINIMUM);
                var m_content_height_bpid_is_maximum = content_height.get(COMPONENT_MAXIMUM);

                // If the content width has scaling constants apply the viewport constraints first in order to get the width to scale to
                // If the content height is a scaling constant, then apply the image width constraints so that the scale can be based on the width
                if (image_height_bpid.getIsAScalingConstant())
                {
                    applyViewportHeightConstraints(viewport_height);
                    applyImageHeightConstraints(viewport_height, image_height, image_width, uniform);
                }
                else
                {
                    // With a length or auto content-height, the image height is settled before the
                    // viewport constraints, so those constraints do not feed into it.
                    applyImageHeightConstraints(viewport_height, image_height, image_width, uniform);
                    applyViewportHeightConstraints(viewport_height);
                }

                if (image_width_bpid.getIsAScalingConstant())
                {
                    applyViewportWidthConstraints(viewport_width);
                    applyImageWidthConstraints(viewport_width, image_width, image_height, uniform);
                }
                else
                {
                    applyImageWidthConstraints(viewport_width, image_width, image_height, uniform);
                    applyViewportWidthConstraints(viewport_width);
                }

                // A percentage content-width whose result overflows the viewport maximum is
                // applied once more, after the viewport constraints; the height check below does
                // the same for content-height.
                if (viewport_width.max < image_width.optimum && getDependsOnViewportSize(image_width_bpid))
                {
                    applyImageWidthConstraints(viewport_width, image_width, image_height, uniform);
                }

                if (viewport_height.max < image_height.optimum && getDependsOnViewportSize(image_height_bpid))
                {
                    applyImageHeightConstraints(viewport_height, image_height, image_width, uniform);
                }

                // With uniform scaling and only one of content-width or content-height given, the
                // other dimension is recomputed from it with the natural ratio, replacing what the
                // constraint passes produced.
                if (uniform)
                {
                    if (image_width_bpid.getIsAuto(this) && !image_height_bpid.getIsAuto(this))
                    {
                        scaleImageWidthFromHeight(image_width, image_height);
                    }
                    if (!image_width_bpid.getIsAuto(this) && image_height_bpid.getIsAuto(this))
                    {
                        scaleImageHeightFromWidth(image_width, image_height);
                    }
                }
                // An auto optimum lets the viewport shrink-wrap the image, capped by the viewport
                // maximum: an image 300 high with a maximum of 250 gives a viewport 250 high.
                if (m_content_height_bpid.getIsAuto(this))
                {
                    viewport_height.optimum = System.Math.Min(viewport_height.max, image_height.optimum);
                }

                if (m_content_width_ipd.getIsAuto(this))
                {
                    viewport_width.optimum = System.Math.Min(viewport_width.max, image_width.optimum);
                }

                // Min and Max constraints applied here to height
                if (!m_content_height_bpid_is_maximum.getIsAuto(this) && image_height_bpid.getIsAScalingConstant())
                {
                    // A second pass is needed when a definite maximum is smaller than the image
                    // after scale-to-fit or scale-down-to-fit, so the image is scaled again
                    // against the viewport.
                    if (ScalingConstants.SCALE_DOWN_TO_FIT.Equals(image_height_bpid.getSpecifiedWithUnits())
                        || ScalingConstants.SCALE_TO_FIT.Equals(image_height_bpid.getSpecifiedWithUnits()))
                    {
                        if (m_content_height_bpid_is_maximum.getMps(this) < image_height.optimum)
                        {
                            applyImageHeightConstraints(viewport_height, image_height, image_width, uniform);
                        }
                    }
                }

                // Min and Max constraints applied here to width
                if (!m_content_width_ipd_is_maximum.getIsAuto(this) && image_width_bpid.getIsAScalingConstant())
                {
                    if (ScalingConstants.SCALE_DOWN_TO_FIT.Equals(image_width_bpid.getSpecifiedWithUnits())
                        || ScalingConstants.SCALE_TO_FIT.Equals(image_width_bpid.getSpecifiedWithUnits()))
                    {
                        if (m_content_width_ipd_is_maximum.getMps(this) < image_width.optimum)
                        {
                            applyImageWidthConstraints(viewport_width, image_width, image_height, uniform);
                        }
                    }
                }

                // The image sizes are stored for rendering and reduceWidthTo. The viewport becomes
                // the content box, and the allocation adds border and padding: a viewport 300 wide
                // with 10 on each side gives an allocation_ipd of 320.
                _image_height_scaled = image_height.optimum;
                _image_width_scaled = image_width.optimum;

                _image_height_unscaled = image_height.raw_value;
                _image_width_unscaled = image_width.raw_value;

                content_block_progression_dimension = viewport_height.optimum;
                content_ipd = viewport_width.optimum;
                allocation_ipd = content_ipd + getBorderAndPaddingInline();
                allocation_block_progression_dimension = content_block_progression_dimension + getBorderAndPaddingBlock();
            }
        }

        public override void OnRepositioned(int old_allocation_offset_start_edge, int old_allocation_offset_before_edge)
        {
            // Spare space is the allocation less the scaled image and the border and padding. Zero
            // or negative spare space leaves the image at the content origin.
            int excess_width = allocation_ipd - _image_width_scaled - getBorderAndPaddingInline();
            int excess_height = allocation_block_progression_dimension - _image_height_scaled - getBorderAndPaddingBlock();
            content_offset_left_edge = getBorderAndPaddingStart();
            content_offset_top_edge = getBorderAndPaddingBefore();
            image_offset_before_edge = 0;
            image_offset_start_edge = 0;

            if (excess_width > 0)
            {
                /// center, justify, left, right or inside, outside.
                string s = getTextAlignConsideringWritingMode();
                // Only center and end/right move the image; any other alignment keeps it at the
                // start edge. For example, allocation 500, image 300 and border plus padding 40
                // leave 160, so center offsets the image by 80.
                if ("center".Equals(s))
                {
                    image_offset_start_edge += excess_width / 2;
                }
                else if ("end".Equals(s) || "right".Equals(s))
                {
                    image_offset_start_edge += excess_width;
                }
            }
            if (excess_height > 0)
            {
                // center splits the spare height equally and after or bottom puts all of it above
                // the image; integer division drops an odd unit.
                string s = get(PROP_VERTICAL_ALIGN).getString(this);
                if ("center".Equals(s))
                {
                    image_offset_before_edge += excess_height / 2;
                }
                else if ("after".Equals(s) || "bottom".Equals(s))
                {
                    image_offset_before_edge += excess_height;
                }
            }
        }

        private void adjustImageScaleWidthForBorders()
        {
            // Turns an allocation width into an image width by removing inline border and padding,
            // since reduceWidthTo first sets the scaled width to the full allocation.
            _image_width_scaled -= getBorderAndPaddingInline();
        }

        /// <summary>
        /// Causes image stipples to be created.
        /// </summary>
        public void setColorMask(ImageMask mask)
        {
            if (_image != null)
            {
                _image.setColorMask(mask);
            }
            else
            {
                Logger.getLogger().warning("failed to set mask, image is null");
            }
        }

        /// <summary>
        /// Returns the allocation from the last calculateWidth or reduceWidthTo without recomputing
        /// anything.
        /// </summary>
        public override int recalculateWidth()
        {
            return allocation_ipd;
        }

        public int getScaledHeight()
        {
            return _image_height_scaled;
        }

        public override int recalculateBlockProgressionDimension()
        {
            // *** We could go to the VP and check for more layout constraints but for now, let's crudely
            // just use this.
            var p = get(PROP_BLOCK_PROGRESSION_DIMENSION).get(COMPONENT_MINIMUM);
            // A definite minimum bpd replaces the scaled image height as the base height.
            if (!p.getIsAuto(this))
            {
                allocation_block_progression_dimension = p.getMps(this);
            }
            else
            {
                allocation_block_progression_dimension = _image_height_scaled;
            }
            var with_borders = getBorderAndPaddingBlock();
            // Block border and padding are added on top of either base.
            allocation_block_progression_dimension += with_borders;
            var region = getParentRegion();
            {
                // We need to cap the bpd to the containing region's height so that the artificial active-area that we pretend exists
                // for fonts in order to allow for writing-mode shifts gets done correctly.
                // The problem occurs when the text overflows the containing block and first one then two blank lines get added.
                // Then a full line of text moves back in from one spot only. This won't happen without the cap as the bpd will otherwise
                // be huge.
                var cap = region.content_block_progression_dimension - with_borders;
                // A zero cap leaves the height uncapped. For example, image 600 with 20 of borders
                // and a region of 500 gives 620, capped to 480.
                if (cap != 0)
                {
                    allocation_block_progression_dimension = System.Math.Min(allocation_block_progression_dimension, cap);
                }
            }
            return allocation_block_progression_dimension;
        }

        public int recalculateBlockProgressionDimension2()
        {
            // Returns the stored allocation bpd without the minimum lookup or the region cap.
            return allocation_block_progression_dimension;
        }

        /// <summary>
        /// 0 or undefined if problem (which may be cased by height or width being 0 value Mps)
        /// </summary>
        /// <returns></returns>
        private float getScaledAspectRatio()
        {
            // Returns 0 when the scaled height is zero or negative, which tells reduceWidthTo to
            // fall back to other ratios.
            float ar = 0f;
            if (_image_height_scaled > 0)
            {
                ar = (float)_image_width_scaled / (float)_image_height_scaled;
            }
            return ar;
        }

        public void reduceWidthTo(int mps, bool force)
        {
            // The scaled ratio is taken before the width changes.
            double image_aspect_ratio = getScaledAspectRatio();
            // mps is the full allocation width; the image receives it less the inline border and
            // padding.
            allocation_ipd = mps;
            _image_width_scaled = mps;
            adjustImageScaleWidthForBorders();

            // Recalculate scaled height  if necessary
            if (image_aspect_ratio == 0)
            {
                // Fallbacks when the scaled ratio is 0: first the image's own ratio, then the
                // stored natural size; if all are 0 the height is left as it was. For example,
                // scaled 400x200 (ratio 2), border and padding 20 and a reduction to 220 give an
                // image of 200x100.
                image_aspect_ratio = _image.getAspectRatio();
            }
            if (image_aspect_ratio == 0)
            {
                if (_image_height_unscaled != 0)
                {
                    image_aspect_ratio = (double)_image_width_unscaled / _image_height_unscaled;
                }
            }

            if (image_aspect_ratio != 0)
            {
                _image_height_scaled = (int)(_image_width_scaled / image_aspect_ratio);
            }
        }

        public override void GeneratePlacementRecords(FAnnotation anno)
        {
            // Nothing is recorded without an annotation.
            if (anno == null)
            {
                return;
            }
            // This isn't creating placement records. The inline link calls this to create one 
            // placement record. The annotation can be added multiple times to the bounding box. The external graphic is being combined
            // with other elements. The PDFWriter doesn't take the line into account but wants a placement record of it's own too
            var placement = new FPlacementRecord();
            placement.LocalSpaceBeforeOffset = 0;
            placement.LocalSpaceBeforeOffset = 0;
            placement.CachedFontSize = 12;
            // The record spans the whole allocation width and is positioned by the transform given
            // to setLinkPlacementTransform.
            placement.WidthMPS = allocation_ipd;
            placement.Transform = getLinkPlacementTransform();
            // Think it's fine not to take includible content height etc into account here or block-progression offsets, might
            // also want the height to include padding and borders.  - remember this function only called when inline within a link.
            placement.HeightMPS = content_block_progression_dimension;
            anno.addPlacementRecord(placement);
        }

        public override ibex4.interfaces.IPDFWriter getWriter()
        {
            // A new writer object is returned on every call.
            return new ExternalGraphicWriter();
        }

        public override AutoData getCalculateAutoDataImpl(FRenderingContext rc, int depth)
        {
            AutoData col = new AutoData();
            // When specified widths settle the auto data, the image is not measured. Otherwise a
            // full calculateWidth runs and its allocation width, border and padding included, is
            // reported.
            if (checkForSpecifiedWidths(col))
            {
                return col;
            }
            calculateWidth(rc, null);
            col.all_words_mps = allocation_ipd;
            return col;
        }
        public override bool getHeightPropertyAppliesToThisElement()
        {
            return true;
        }

        public int getImageWidthScaled()
        {
            return _image_width_scaled;
        }

        public int getImageHeightScaled()
        {
            return _image_height_scaled;
        }

        public int getImageWidthUnscaled()
        {
            return _image_width_unscaled;
        }

        public int getImageHeightUnscaled()
        {
            return _image_height_unscaled;
        }

        /// <summary>
        /// True if should not be allowed to break due to image scaling
        /// </summary>
        public override bool getNaturalLanguageBreaksKeepWithNext()
        {
            // Always false here and in the previous-side check below, so image scaling never adds
            // a keep on either side.
            return false;
        }

        /// <summary>
        /// True if should not be allowed to break due to image scaling
        /// </summary>
        public override bool getNaturalLanguageBreaksKeepWithPrev()
        {
            return false;
        }   
        
        public string GetAlt()
        {
            // A missing alt property gives an empty string rather than null.
            var prop = get(PROP_ALT);
            if (prop == null)
            {
                return string.Empty;
            }
            return prop.getString(this);
        }
    }
}
