using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;

namespace ibex4.reading.masterset;

/**
 * Used to read masters. <code>
 * <fo:simple-page-master master-name="simple" page-height="29.7cm" page-width="21cm"
 * margin-top="1cm" margin-bottom="1cm" margin-left="1cm" margin-right="2.5cm">
 * <fo:region-body margin-top="3cm"/>
 * <fo:region-before extent="3cm"/>
 * <fo:region-after extent="1.5cm"/>
 * </code>
 *
 * <code>
 * <fo:simple-page-master master-name="simple-appendix" page-height="29.7cm"
 * page-width="21cm" margin-top="2cm" margin-bottom="2cm" margin-left="2.5cm" margin-right="2.5cm">
 * <fo:region-body margin-top="3cm" margin-bottom="2cm"/>
 * <fo:region-after extent="1cm"/>
 * </fo:simple-page-master>
 * </code>
 *
 * <code>
 * <fo:simple-page-master master-name="full" page-height="29.7cm" page-width="21cm"
 * margin-top="2cm" margin-bottom="2cm" margin-left="2cm" margin-right="2cm">
 *
 * <fo:repeatable-page-master-reference master-reference="title" maximum-repeats="1"/>
 * <fo:repeatable-page-master-reference master-reference="justify"/>
 * </code>
 *
 * <code>
 * <fo:simple-page-master
 * master-name="myframe"
 * page-height="29.7cm" page-width="21cm"
 * margin-top="2cm" margin-bottom="2cm" margin-left="2cm" margin-right="2cm">
 *
 * <fo:region-body region-name="xsl-region-body"
 * margin-top="0.0cm" margin-bottom="1cm" margin-left="0.0cm" margin-right="0.0cm"/>
 * <fo:region-before region-name="head.region" extent="3cm"/>
 * <fo:region-after region-name="foot.region" extent="3cm"/>
 * <fo:region-start region-name="myleft" extent="3cm"/>
 * <fo:region-end region-name="myright" extent="3cm"/>
 * </fo:simple-page-master>
 * </code>
 *
 * <code>
 * <fo:page-sequence-master master-name="t031">
 * <fo:single-page-master-reference master-reference="t031_vtitle"/>
 * <fo:repeatable-page-master-reference master-reference="t031_front">
 * <fo:repeatable-page-master-reference master-reference="t031_default"/>
 * </fo:repeatable-page-master-alternatives>
 * <fo:single-page-master-reference master-reference="t031_preface"/>
 * <fo:single-page-master-reference master-reference="t031_generic>
 * <fo:single-page-master-reference master-reference="t031_content>
 * <fo:single-page-master-reference master-reference="t031_notes>
 * <fo:single-page-master-reference master-reference="t031_ctitle>
 * <fo:single-page-master-reference master-reference="t031_backmatter>
 * </fo:repeatable-page-master-alternatives>
 * <fo:single-page-master-reference master-reference="t031_stitle>
 * </fo:page-sequence-master>
 * </code>
 *
 * <code>
 * <fo:page-sequence-master master-name="t001_full">
 * <fo:single-page-master-reference master-reference="t001_vtitle"/>
 * <fo:repeatable-page-master-reference master-reference="t001"/>
 * <fo:single-page-master-reference master-reference="t001_stitle"/>
 * </fo:page-sequence-master>
 * </code>
*/
internal class MasterSetReader : XMLEventReader
{
    /// <summary>
    /// Every master-set element gets a handler. Region kinds share one base class that uses an
    /// index to tell them apart.
    /// </summary>
    public MasterSetReader()
    {
        // Page masters are registered on the layout master set as they are read, and the regions
        // inside are attached to the master on top of the stack.
        _eventMap.Add("simple-page-master", new SimplePageMasterEventHandler());
        _eventMap.Add("region-body", new BodyRegionEventHandler());
        _eventMap.Add("region-start", new StartRegionEventHandler());
        _eventMap.Add("region-end", new EndRegionEventHandler());
        // Extension regions attach to the first body region, so region-body must come earlier in
        // the same master.
        _eventMap.Add("extension-region-start", new ExtensionRegionStartEventHandler());
        _eventMap.Add("extension-region-end", new ExtensionRegionEndEventHandler());
        _eventMap.Add("region-before", new BeforeRegionEventHandler());
        _eventMap.Add("region-after", new AfterRegionEventHandler());
        // Single and repeatable references must sit directly inside a page-sequence-master.
        // Conditional references must sit inside repeatable alternatives.
        _eventMap.Add("single-page-master-reference",
                      new SimplePageMasterReferenceEventHandler());
        _eventMap.Add("page-sequence-master", new PageSequenceMasterEventHandler());
        _eventMap.Add("repeatable-page-master-reference",
                      new RepeatablePageMasterReferenceEventHandler());
        _eventMap.Add("repeatable-page-master-alternatives",
                      new RepeatablePageMasterAlternativesEventHandler());
        _eventMap.Add("conditional-page-master-reference",
                      new ConditionalPageMasterReferenceEventHandler());
        // Flow-map children are mapped here, and each must come in its expected nesting.
        _eventMap.Add("flow-map", new FlowMapEventHandler());
        _eventMap.Add("flow-assignment", new FlowAssignmentEventHandler());
        _eventMap.Add("flow-source-list", new FlowSourceListEventHandler());
        _eventMap.Add("flow-target-list", new FlowTargetListEventHandler());
        _eventMap.Add("flow-name-specifier", new FlowNameSpecifierEventHandler());
        _eventMap.Add("region-name-specifier", new RegionNameSpecifierEventHandler());
        // Its node on top of the stack ends reading, as the finished test below shows.
        _eventMap.Add("layout-master-set", new LayoutMasterSetEventHandler());
    }
    /**
     * Return the iterator to be used by the superclass.
     * @param iform Intermediate format to be used to read its file.
     * @return Returns the PropertiesIterator for this object
     */
    protected override IFIterator? getIterator(FIntermediateFormat iform)
    {
        return iform.getLayoutMasterSetIterator();
    }

    /// <summary>
    /// Stops when the layout-master-set node is on top, after every master and its children have
    /// been popped.
    /// </summary>
    protected override bool finished(ObjectWithAttributes? node)
    {
        return node is FOLayoutMasterSet;
    }
}
