/*
 * Holds a region template that can refer to two other region templates, one for the start
 * extension and one for the end extension. The setters store the reference and the getters return
 * it, which stays null until set.
 */
using ibex4.renderer;
namespace ibex4.masters;

class RegionTemplateInPageMaster : ibex4.logical.ObjectWithAttributes {
    private RegionTemplateInPageMaster _extension_region_start;
    private RegionTemplateInPageMaster _extension_region_end;


    public RegionTemplateInPageMaster(FRenderingContext rc) : base(rc) {

    }

    public void setExtensionRegionStartTemplate(RegionTemplateInPageMaster extension) {
        _extension_region_start = extension;
    }

    public void setExtensionRegionEndTemplate(RegionTemplateInPageMaster extension) {
        _extension_region_end = extension;
    }

    public RegionTemplateInPageMaster getExtensionRegionTemplateStart() {
        return _extension_region_start;
    }

    public RegionTemplateInPageMaster getExtensionRegionTemplateEnd() {
        return _extension_region_end;
    }
}
