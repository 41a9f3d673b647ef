/*
 * Drives PDF creation from the intermediate format held by the rendering context. CreatePDFObjects
 * runs a fixed sequence of readers over the context, adds the "implied" flow map, sets the colour
 * profile, lays out each page sequence (recursing through page-sequence wrappers) and finally
 * reads the bookmark tree. Each page sequence is turned into flow routings from its flow map, and
 * normal flows are laid out page by page while content, footnotes or before-floats remain pending.
 * Static content is laid out after the body, and blank or footnote-only pages are added as needed.
 * Pages kept for PDF/UA are pre-rendered and written afterwards through PreRenderAllPages and
 * RenderPDFUAObjectsToFile. The rendering context carries the shared state: pending blocks,
 * footnotes and floats for each routing, and the current page and page sequence.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.destinations;
using ibex4.destinations.pdf;
using ibex4.exceptions;
using ibex4.formatters;
using ibex4.formattingobjects;
using ibex4.formattingobjects.flowmaps;
using ibex4.formattingobjects.tables;
using ibex4.intermediateformat;
using ibex4.interfaces;
using ibex4.layout;
using ibex4.logging;
using ibex4.logical;
using ibex4.reading;
using ibex4.reading.attach;
using ibex4.reading.bookmarks;
using ibex4.reading.declarations;
using ibex4.reading.javascript;
using ibex4.reading.masterset;
using ibex4.reading.pdfa;
using ibex4.reading.pdfx;
using ibex4.reading.properties;
using ibex4.reading.ps;
using ibex4.reading.root;
using ibex4.reading.security;
using ibex4.reading.viewerpreferences;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.visitors;
using ibex4.xml;
using System;
using System.Collections.Generic;
using System.Text;

#nullable disable
namespace ibex4.creation;

/// <summary>
/// Holds counters that live for the whole document run rather than per page sequence, so limits and
/// progress reporting apply across every sequence laid out by one instance.
/// </summary>
internal class FPDFCreator
{
  /// <summary>
  /// Counts consecutive pages whose body regions hold nothing, when DetectEmptyPages is on. Any
  /// page with body content resets it to 0, and passing MaxEmptyPagesBeforeException throws. Being
  /// a field, the run can continue across page-sequence boundaries.
  /// </summary>
  private int m_sequential_empty_pages = 0;
  /// <summary>
  /// Incremented for each normal page and each footnote-only page, but not for pages made by
  /// createBlankPage. It is compared with Settings.MaxPages and drives reportProgress.
  /// </summary>
  public int PagesGenerated = 0;
  /// <summary>
  /// Percentage and page count at the last progress report; reportProgress uses both so that a new
  /// report needs more pages and at least one more percentage point.
  /// </summary>
  private float _pages_generated_at_last_progress_report_percentage = 0.0f;
  private int _pages_generated_at_last_progress_report = 0;
  /// <summary>
  /// The name given to the flow map built by CreateDefaultFlowMapIfRequired and looked up when a
  /// page sequence has no flow-map-reference; both places use the literal "implied", so it must
  /// match this value.
  /// </summary>
  public const string DEFAULT_FLOW_MAP_NAME = "implied";

  private void InitializeLogWriter()
  {
  }

  internal void CloseLogFile()
  {
  }

  /// <summary>
  /// The order of reader groups matters: root and master set are read first because
  /// CreateDefaultFlowMapIfRequired adds to the layout master set, and the bookmark tree is read
  /// only after every page sequence has been laid out.
  /// </summary>
  public void CreatePDFObjects(FRenderingContext rc)
  {
    this.InitializeLogWriter();
    foreach (XMLEventReader r in new XMLEventReader[2]
    {
      new RootReader(),
      new MasterSetReader()
    })
      r.create(rc);
    this.CreateDefaultFlowMapIfRequired(rc);
    foreach (XMLEventReader p in new XMLEventReader[6]
    {
      new RolemapReader(),
      new DeclarationsAndColourProfileReader(),
      new PDF_X_Reader(),
      new PDF_A_Reader(),
      new PDF_UA_Reader(),
      new JavascriptReader()
    })
      p.create(rc);
    foreach (XMLEventReader o in new XMLEventReader[4]
    {
      new SecurityReader(),
      new PropertiesReader(),
      new AttachmentsReader(),
      new ViewerPreferencesReader()
    })
      o.create(rc);
    // With PDF/X the default colour profile is switched off and no default ICC colour space is set
    // up; every other case, PDF/A included, sets up the default ICC colour space and marks the
    // default profile as in use.
    FCatalog catalog = rc.getCatalog();
    if (rc.CreatingPDFX())
      rc.setUsingDefaultColorProfile(false);
    else if (rc.CreatingPDFA())
    {
      catalog.setupDefaultICCColorSpace(rc);
      rc.setUsingDefaultColorProfile(true);
    }
    else
    {
      catalog.setupDefaultICCColorSpace(rc);
      rc.setUsingDefaultColorProfile(true);
    }
    // Embedded files are generated after AttachmentsReader has run in the group above.
    catalog.generateEmbeddedFiles();
    // A null iterator means the intermediate format has no page sequences, and the loop body never
    // runs.
    FPageSequenceOrPageSequenceWrapperIterator sequenceIterator = rc.getIntermediateFormat().getPageSequenceIterator();
    while (sequenceIterator != null && sequenceIterator.read())
    {
      IntermediateFormatHeader header = sequenceIterator.getHeader();
      this.OutputPageSequenceOrPageSequenceWrapper(rc, header);
      // MaxPages of 0 or less means no cap. With MaxPages 50, once a sequence brings
      // PagesGenerated to 50 the remaining sequences are skipped, as they are after any layout
      // failure.
      if (rc.LayoutHasFailed || rc.Settings.MaxPages > 0 && this.PagesGenerated >= rc.Settings.MaxPages)
        break;
    }
    foreach (XMLEventReader n in new XMLEventReader[1]
    {
      new BookmarkTreeReader()
    })
      n.create(rc);
  }

  /// <summary>
  /// Makes each pending PDF/UA page the current page of rc before both visitors visit it. The two
  /// visitor instances are reused for every page, so anything they gather builds up across the
  /// whole document.
  /// </summary>
  public void PreRenderAllPages(FRenderingContext rc)
  {
    IVisitor collectIdsVisitor = new PreRenderCollectIdsByPageVisitor(rc);
    IVisitor setXmlLangVisitor = new PreRenderSetXMLLang(rc);
    foreach (FLogicalPage flogicalPage in rc.getAssembler().UnwrittenPDFUAPages)
    {
      rc.setCurrentPage(flogicalPage);
      flogicalPage.accept(collectIdsVisitor);
      flogicalPage.accept(setXmlLangVisitor);
    }
  }

  /// <summary>
  /// Used when pages are rendered as soon as they are filled. A fresh ID-collecting visitor is made
  /// per page, while the index-entry visitor comes from rc and is shared by all pages. A null page
  /// is ignored.
  /// </summary>
  public void PreRenderSinglePage(FRenderingContext rc, FLogicalPage Page)
  {
    if (Page == null)
      return;
    Page.accept(new PreRenderCollectIdsByPageVisitor(rc));
    Page.accept(rc.PreRenderCollectIndexEntriesVisitor);
  }

  public void RenderPDFUAObjectsToFile(FRenderingContext rc)
  {
    DocumentBase document = rc.getDocument();
    if (document != null)
    {
      string specifiedWithUnits = document.get(Ids.XML_LANG).getSpecifiedWithUnits();
      if (specifiedWithUnits != null)
      {
        int length = specifiedWithUnits.Length;
      }
    }
    foreach (FLogicalPage unwrittenPdfuaPage in rc.getAssembler().UnwrittenPDFUAPages)
    {
      bool startsPart = false;
      // A Part is started only when the setting is on and this page opens a page sequence; other
      // pages go inside the Part opened earlier.
      if (rc.Settings.PDFUA_PutPageSequenceAreasInPartElements && unwrittenPdfuaPage.bIsFirstPageInPageSequence)
        startsPart = true;
      // Pops the Part of the previous page sequence before opening the next, so Parts follow one
      // another instead of nesting. With three sequences, the first Part is popped at the second
      // sequence's first page, the second at the third, and the last after the loop.
      if (startsPart && rc.PeekStructureElementStack() is FStructElem fstructElem1 && fstructElem1.ElementType == "Part")
        rc.PopStructureElementStack();
      // Opens a Part scope tagged with the page's XmlLang; the pops above and after the loop close
      // what this opens.
      if (startsPart)
      {
        MarkedContentScope markedContentScope = new MarkedContentScope(rc, "Part", unwrittenPdfuaPage.XmlLang);
      }
      // The page becomes current before writing, matching how PreRenderAllPages visits it.
      rc.setCurrentPage(unwrittenPdfuaPage);
      rc.writePage(unwrittenPdfuaPage);
    }
    // Closes the Part still on top after the last page; nothing is popped when the setting is off
    // or the top element is not a Part.
    if (!rc.Settings.PDFUA_PutPageSequenceAreasInPartElements || !(rc.PeekStructureElementStack() is FStructElem fstructElem2 && fstructElem2.ElementType == "Part"))
      return;
    rc.PopStructureElementStack();
  }

  /// <summary>
  /// Lays out a page_sequence header directly and recurses into a page_sequence_wrapper through its
  /// own iterator, so wrappers may nest to any depth. A null header does nothing.
  /// </summary>
  private void OutputPageSequenceOrPageSequenceWrapper(
    FRenderingContext rc,
    IntermediateFormatHeader header)
  {
    if (header == null)
      return;
    switch (header.type)
    {
      case EHeaderType.page_sequence:
        // Records how many PDF/UA pages existed before this sequence so only the new ones get
        // index entries. With 12 pages before and 5 added, indices 12 to 16 are visited.
        int count = rc.getAssembler().UnwrittenPDFUAPages.Count;
        this.OutputOnePageSequence(rc, header);
        if (!rc.CreatingPDFUA())
          break;
        for (int index = count; index < rc.getAssembler().UnwrittenPDFUAPages.Count; ++index)
        {
          FLogicalPage unwrittenPdfuaPage = rc.getAssembler().UnwrittenPDFUAPages[index];
          if (unwrittenPdfuaPage != null)
            unwrittenPdfuaPage.accept(rc.PreRenderCollectIndexEntriesVisitor);
        }
        break;
      case EHeaderType.page_sequence_wrapper:
        FPageSequenceOrPageSequenceWrapperIterator iterator = header.getPageSequenceIterator();
        while (iterator != null && iterator.read())
        {
          this.OutputPageSequenceOrPageSequenceWrapper(rc, iterator.getHeader());
          // A layout failure stops the remaining sequences inside this wrapper; the caller's loop
          // also checks the flag and stops.
          if (rc.LayoutHasFailed)
            break;
        }
        break;
    }
  }

  /// <summary>
  /// Builds the "implied" flow map and adds it to the layout master set each time it is called; no
  /// condition is checked before it is built. Every name gets an identity assignment: the flow
  /// called X goes to the region called X.
  /// </summary>
  private void CreateDefaultFlowMapIfRequired(FRenderingContext rc)
  {
    FOLayoutMasterSet layoutMasterSet = rc.getLayoutMasterSet();
    layoutMasterSet.getFlowMaps();
    FOFlowMap node = new FOFlowMap(rc);
    node.setProperty(Ids.FLOW_MAP_NAME, (object) "implied");
    ExtendedMap<string, string> extendedMap = new ExtendedMap<string, string>();
    // First covers every name in EFlowMapRegionNames.names.
    for (int index = 0; index < EFlowMapRegionNames.names.Length; ++index)
    {
      FOFlowAssignment oneFlowmapAssignment = this.createOneFlowmapAssignment(rc, EFlowMapRegionNames.names[index], EFlowMapRegionNames.names[index]);
      node.push_back(oneFlowmapAssignment);
      extendedMap.Add(EFlowMapRegionNames.names[index], EFlowMapRegionNames.names[index]);
    }
    // Then adds every flow or static-content name found anywhere in the document. extendedMap
    // records names already assigned, so a flow name used in several page sequences gets a single
    // assignment.
    foreach (IntermediateFormatHeader allFlowAndStaticContentHeader in rc.getIntermediateFormat().getAllFlowAndStaticContentHeaders())
    {
      if (!extendedMap.ContainsKey(allFlowAndStaticContentHeader.flowName))
      {
        FOFlowAssignment oneFlowmapAssignment = this.createOneFlowmapAssignment(rc, allFlowAndStaticContentHeader.flowName, allFlowAndStaticContentHeader.flowName);
        node.push_back(oneFlowmapAssignment);
        extendedMap.Add(allFlowAndStaticContentHeader.flowName, allFlowAndStaticContentHeader.flowName);
      }
    }
    layoutMasterSet.addFlowMap(node);
  }

  /// <summary>
  /// Builds one fo:flow-assignment whose source list holds one flow-name-specifier and whose target
  /// list holds one region-name-specifier. Both callers here pass the same name for flow and
  /// region.
  /// </summary>
  private FOFlowAssignment createOneFlowmapAssignment(
    FRenderingContext rc,
    string flow_name,
    string region_name)
  {
    FOFlowAssignment flowAssignment = new FOFlowAssignment(rc);
    FOFlowSourceList sourceList = new FOFlowSourceList(rc);
    FOFlowTargetList targetList = new FOFlowTargetList(rc);
    flowAssignment.setSource(sourceList);
    flowAssignment.setTarget(targetList);
    FOFlowNameSpecifier flowNameSpecifier = new FOFlowNameSpecifier(rc);
    flowNameSpecifier.setProperty(Ids.FLOW_NAME_REFERENCE, (object) flow_name);
    sourceList.push_back(flowNameSpecifier);
    FORegionNameSpecifier regionNameSpecifier = new FORegionNameSpecifier(rc);
    regionNameSpecifier.setProperty(Ids.REGION_NAME_REFERENCE, (object) region_name);
    targetList.push_back(regionNameSpecifier);
    return flowAssignment;
  }

  private bool getFlowMapReferenceWasUsed(IntermediateFormatHeader psheader)
  {
    return psheader.flowMapReference != null;
  }

  /// <summary>
  /// A page sequence without flow-map-reference uses the "implied" map. Having no flow maps at all
  /// throws. What the indexer returns for an unknown name depends on ExtendedMap, and
  /// calculateFlowRoutings treats a null result as an error.
  /// </summary>
  private FOFlowMap getFlowMapForPageSequenceHeader(
    FRenderingContext rc,
    IntermediateFormatHeader psheader)
  {
    string flowMapReference = psheader.flowMapReference;
    if (flowMapReference == null)
      flowMapReference = "implied";
    ExtendedMap<object, object> flowMaps = rc.getLayoutMasterSet().getFlowMaps();
    if (flowMaps == null)
      throw new Exception("Cannot find flow map for flow-map-reference=\"" + flowMapReference + "\" (no flow maps)");
    return (FOFlowMap) flowMaps[flowMapReference];
  }

  /// <summary>
  /// Turns the page sequence's flow map into FlowRouting objects. An assignment yields at most one
  /// routing, holding the target region names and the headers of every source flow present in this
  /// sequence. The routings are then checked to mix no flow with static content and given their
  /// type. An empty result makes OutputOnePageSequence produce nothing.
  /// </summary>
  private ExtendedList<object> calculateFlowRoutings(
    FRenderingContext rc,
    IntermediateFormatHeader psheader)
  {
    ExtendedList<object> flowRoutings = new ExtendedList<object>();
    PageSequenceContentIterator pageSequenceContentIterator = rc.getIntermediateFormat().getPageSequenceContentIterator(psheader);
    if (pageSequenceContentIterator == null)
    {
      Logger.getLogger().info("no page-sequence or page-sequence-wrapper elements found");
      return flowRoutings;
    }
    // Moves the iterator onto the page-sequence element; its return value is not checked.
    pageSequenceContentIterator.read();
    bool usedReference = this.getFlowMapReferenceWasUsed(psheader);
    FOFlowMap pageSequenceHeader = this.getFlowMapForPageSequenceHeader(rc, psheader);
    if (pageSequenceHeader == null)
      throw new IbexException("Cannot find flow map for page sequence at line " + psheader.lineNumber.ToString());
    // Flow and static-content names of this sequence only; later they filter out flow map sources
    // that belong to other sequences.
    ExtendedList<object> flowHeaders = FIntermediateFormat.getFlowHeaders(psheader);
    ExtendedList<object> flow_names = new ExtendedList<object>();
    foreach (IntermediateFormatHeader intermediateFormatHeader in flowHeaders)
      flow_names.push_back(intermediateFormatHeader.flowName);
    ExtendedList<object> staticContentHeaders = FIntermediateFormat.getStaticContentHeaders(psheader);
    ExtendedList<object> static_content_names = new ExtendedList<object>();
    foreach (IntermediateFormatHeader intermediateFormatHeader in staticContentHeaders)
      static_content_names.push_back(intermediateFormatHeader.flowName);
    // nodeList starts with the flow map's assignments and may get extra identity assignments
    // appended below.
    ExtendedList<object> nodeList = new ExtendedList<object>(pageSequenceHeader.getAssignments());
    // Without a flow-map-reference, each flow or static-content name outside the standard region
    // names gets an identity assignment, so a static-content "header-left" is routed to region
    // "header-left".
    if (!usedReference && flow_names != null)
    {
      ExtendedList<object> other = new ExtendedList<object>(flow_names);
      other.add_range(static_content_names);
      foreach (string str in other)
      {
        if (!ArrayHelper.contains(EFlowMapRegionNames.names, str))
        {
          FOFlowAssignment flowAssignment = new FOFlowAssignment(rc);
          FOFlowSourceList sourceList = new FOFlowSourceList(rc);
          FOFlowTargetList targetList = new FOFlowTargetList(rc);
          FOFlowNameSpecifier flowNameSpecifier = new FOFlowNameSpecifier(rc, str);
          FORegionNameSpecifier regionNameSpecifier = new FORegionNameSpecifier(rc, str);
          sourceList.push_back(flowNameSpecifier);
          targetList.push_back(regionNameSpecifier);
          flowAssignment.setTarget(targetList).setSource(sourceList);
          nodeList.push_back(flowAssignment);
        }
      }
    }
    // No assignments means nothing can be routed, so the sequence produces no content.
    if (nodeList == null || nodeList.size() == (long) 0)
    {
      Logger.getLogger().info("no assignments in flow map, so no content for this page sequence");
      return flowRoutings;
    }
    // The routing for an assignment is created lazily at its first source naming a flow in this
    // sequence, and its region names are read from the target list only then.
    foreach (FOFlowAssignment flowAssignment in nodeList)
    {
      FlowRouting flowRouting = null;
      FOFlowSourceList sourceList = flowAssignment.getSourceList();
      FOFlowTargetList targetList = flowAssignment.getTargetList();
      if (sourceList != null && targetList != null)
      {
        ExtendedList<object> flowNameSpecifiers = sourceList.getFlowNameSpecifiers();
        if (flowNameSpecifiers != null && !flowNameSpecifiers.empty())
        {
          foreach (FOFlowNameSpecifier fo in flowNameSpecifiers)
          {
            if (!fo.GetHasPropertyNotInherited(Ids.FLOW_NAME_REFERENCE))
            {
              Logger.getLogger().info("found a fo:flow-name-specifier with no flow-name-reference");
            }
            else
            {
              string str = fo.get(Ids.FLOW_NAME_REFERENCE).getString(fo);
              if (flow_names.Contains(str) || static_content_names.Contains(str))
              {
                // Each flow may be routed once. The new routing is pushed into flowRoutings before
                // its headers are added, so a name repeated within one assignment is caught here
                // as well as one repeated across assignments.
                foreach (object obj in flowRoutings)
                {
                  foreach (IntermediateFormatHeader flowHeader in ((FlowRouting) obj).flowHeaders)
                  {
                    if (flowHeader.flowName != null && flowHeader.flowName.Equals(str))
                      throw new Exception(pageSequenceHeader.getXMLLocation() + "flow map contains two flow-name-specifiers for the flow \"" + str + "\"");
                  }
                }
                if (flowRouting == null)
                {
                  flowRouting = new FlowRouting();
                  flowRoutings.push_back(flowRouting);
                  ExtendedList<object> regionNameSpecifiers = targetList.getRegionNameSpecifiers();
                  if (regionNameSpecifiers != null)
                  {
                    foreach (FORegionNameSpecifier regionNameSpecifier in regionNameSpecifiers)
                    {
                      if (!regionNameSpecifier.GetHasPropertyNotInherited(Ids.REGION_NAME_REFERENCE))
                      {
                        Logger.getLogger().info(pageSequenceHeader.getXMLLocation() + "found a fo:region-name-specifier with no region-name-reference");
                      }
                      else
                      {
                        string regionName = regionNameSpecifier.get(Ids.REGION_NAME_REFERENCE).getString(fo);
                        flowRouting.addRegionName(regionName);
                      }
                    }
                  }
                }
                // Attaches the header of this flow inside the page sequence to the routing.
                IntermediateFormatHeader childFlowHeader = FIntermediateFormat.getChildFlowHeader(psheader, str);
                flowRouting.flowHeaders.push_back(childFlowHeader);
              }
            }
          }
        }
      }
    }
    if (flowRoutings.empty())
    {
      Logger.getLogger().info("no flows mapped to regions for this page sequence");
      return flowRoutings;
    }
    // Checking that each routing's children are all one type runs before the type is set from
    // them.
    this.checkFlowsNotStaticAndNormal(flowRoutings, flow_names, static_content_names);
    this.setFlowRoutingTypes(flowRoutings, flow_names, static_content_names);
    return flowRoutings;
  }

  private void setFlowRoutingTypes(
    ExtendedList<object> flowRoutings,
    ExtendedList<object> flowNames,
    ExtendedList<object> staticContentNames)
  {
    foreach (object flowRouting in flowRoutings)
      ((FlowRouting) flowRouting).setTypeFromChildren(flowNames, staticContentNames);
  }

  private void checkFlowsNotStaticAndNormal(
    ExtendedList<object> flowRoutings,
    ExtendedList<object> flowNames,
    ExtendedList<object> staticContentNames)
  {
    foreach (object flowRouting in flowRoutings)
      ((FlowRouting) flowRouting).checkAllChildrenAreOneType(flowNames, staticContentNames);
  }

  /// <summary>
  /// Lays out one page sequence. The loop runs while normal flows have unread or pending content,
  /// or footnotes or before-floats are pending. Each pass fills a page: normal flows first, then a
  /// possible page master change, then static content, then saving, blank-page insertion and
  /// oversized-footnote handling.
  /// </summary>
  private void OutputOnePageSequence(
    FRenderingContext rc,
    IntermediateFormatHeader psheader)
  {
    // Set before routing is computed, so the rest of the sequence sees this header as current.
    rc.setCurrentPageSequenceHeader(psheader);
    ExtendedList<object> flowRoutings = this.calculateFlowRoutings(rc, psheader);
    if (flowRoutings == null || flowRoutings.empty())
      return;
    ExtendedList<FlowRouting> staticFlowRoutings = new ExtendedList<FlowRouting>();
    ExtendedList<FlowRouting> normalFlowRoutings = new ExtendedList<FlowRouting>();
    // Only routings typed fo_flow are normal; every other type is laid out as static content on
    // each page.
    foreach (FlowRouting flowRouting in flowRoutings)
    {
      if (flowRouting.type == EFlowRoutingType.fo_flow)
        normalFlowRoutings.push_back(flowRouting);
      else
        staticFlowRoutings.push_back(flowRouting);
    }
    // With no normal flow, no page is made, even if static content exists.
    if (normalFlowRoutings.size() == 0L)
      return;
    if (psheader == null || psheader._subheaders == null)
      return;
    ExtendedList<object> subheaders = psheader._subheaders.subset(new SelectorFlowAndStaticContentHeaders());
    if (ExtendedList<object>.empty(subheaders))
      return;
    FOFlowMap pageSequenceHeader = this.getFlowMapForPageSequenceHeader(rc, psheader);
    int mappedFlowCount = 0;
    // Stops at the first mapped flow, so warnings appear only for unmapped headers before it. With
    // A unmapped, B mapped and C unmapped, only A is warned about.
    foreach (IntermediateFormatHeader intermediateFormatHeader in subheaders)
    {
      if (pageSequenceHeader.getMapsThisFlowName(intermediateFormatHeader.flowName))
      {
        ++mappedFlowCount;
        break;
      }
      Logger.getLogger().warning("the flow with flow-name=\"" + intermediateFormatHeader.flowName + "\" is not mapped to any region");
    }
    if (mappedFlowCount == 0)
      return;
    // Made only after the checks above, so a sequence that returns early uses no page-sequence
    // number.
    this.createPageSequenceObject(rc, psheader);
    Assembler assembler = rc.getAssembler();
    ExtendedList<FlowRouting> NonStaticFlowRoutings = new ExtendedList<FlowRouting>();
    FAbstractPageMaster outerPageMaster = rc.getCurrentPageSequence().OuterPageMaster;
    // A normal routing is kept only when its map of regions on the current page is null or empty
    // and at least one of its region names appears in a simple page master of the outer page
    // master.
    foreach (FlowRouting flowRouting in normalFlowRoutings)
    {
      MapOfRegionsOnCurrentPage regionsOnCurrentPage = flowRouting.getMapOfRegionsOnCurrentPage();
      if (regionsOnCurrentPage == null || regionsOnCurrentPage.empty())
      {
        ExtendedList<object> regionNames = flowRouting.getRegionNames();
        if (!this.getNoRegionsInFlowRoutingAreInPageMaster(rc, outerPageMaster, regionNames))
          NonStaticFlowRoutings.push_back(flowRouting);
      }
    }
    bool isTaggedElseIgnored = !rc.CreatingPDFUA() ? false : rc.Settings.PDFUA_PutPageSequenceAreasInPartElements;
    new WriterAdapter(rc, null);
    // Only the first page of the sequence is initialised with ForceNewPage set.
    bool ForceNewPage = true;
    // Footnotes and before-floats count as remaining content, so a page can be made just to hold
    // leftovers after every flow has been read.
    while (this.anyContentRemainsInAnyFlow(rc, NonStaticFlowRoutings) || rc.anyPendingFootnotesOnAnyRegion() || rc.getAnyPendingBeforeFloatsOnAnyRegion())
    {
      if (rc.LayoutHasFailed)
        break;
      assembler.InitialiseNewPage(ForceNewPage);
      ForceNewPage = false;
      FLogicalPage logicalPage = rc.GetLogicalPage();
      AreaStack stack = new AreaStack(logicalPage.getPageViewportArea(), logicalPage.getPageReferenceArea());
      // Normal flows commit markers; static content later does not.
      foreach (FlowRouting flow_routing in NonStaticFlowRoutings)
      {
        this.LayoutAllRegionsInFlowRouting(stack, rc, flow_routing, true, false);
        if (rc.LayoutHasFailed)
          break;
      }
      // Taken before static content is laid out, because LayoutAllRegionsInFlowRouting sets the
      // last formatting result to null for each region and static layout would lose the break
      // type.
      FormattingResult lastFormattingResult = rc.getLastFormattingResult();
      (bool, FFOSimplePageMaster) tuple = this.getPagePositionMeansNewPageMaster(rc, NonStaticFlowRoutings);
      bool pageMasterChanged = tuple.Item1;
      FFOSimplePageMaster pageMaster = tuple.Item2;
      if (pageMasterChanged && pageMaster != null)
        this.ReformatForChangedPageMaster(rc, pageMaster);
      // Static content is laid out after any page master change, on the final region set.
      foreach (FlowRouting flow_routing in staticFlowRoutings)
        this.LayoutAllRegionsInFlowRouting(stack, rc, flow_routing, false, true);
      if (rc.Settings.DetectEmptyPages && !rc.LayoutHasFailed)
      {
        if (logicalPage.getHasNothingInBodyRegions())
        {
          ++this.m_sequential_empty_pages;
          // With MaxEmptyPagesBeforeException 3, the fourth empty page in a row throws.
          if (this.m_sequential_empty_pages > rc.Settings.MaxEmptyPagesBeforeException)
          {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Created more than ");
            stringBuilder.Append(rc.Settings.MaxEmptyPagesBeforeException);
            stringBuilder.Append(" sequential empty pages ");
            throw new IbexEmptyPageCountExceededException(stringBuilder.ToString());
          }
        }
        else
          this.m_sequential_empty_pages = 0;
      }
      // When pages render immediately, the page is pre-rendered before it is saved and is disposed
      // further down.
      bool renderAsSoonAsFilled = rc.RenderPagesAsSoonAsTheyAreFilled();
      assembler.LayoutStaticContent();
      if (renderAsSoonAsFilled)
        this.PreRenderSinglePage(rc, rc.GetLogicalPage());
      assembler.SaveCurrentPage(renderAsSoonAsFilled).setForcingBlankPage(false, false).advancePageSequence();
      ++this.PagesGenerated;
      this.reportProgress(rc);
      // The page rc still holds as current after saving; the parity check and disposal below use
      // it.
      FLogicalPage logicalPage1 = rc.GetLogicalPage();
      if (logicalPage1 != null && lastFormattingResult != null)
      {
        var pageNumberLogical = logicalPage1.getPageNumberLogical();
        bool insertBlankPage = false;
        // An odd-page break ending on an odd page, or an even-page break ending on an even page,
        // needs a blank page. A break-after of odd-page ending on page 7 inserts blank page 8, so
        // content resumes on 9.
        bool pageNumberIsOdd = pageNumberLogical % 2 == 1;
        if (lastFormattingResult.terminating_break_type == EBreakType.odd_page)
        {
          if (pageNumberIsOdd)
            insertBlankPage = true;
        }
        else if (lastFormattingResult.terminating_break_type == EBreakType.even_page && !pageNumberIsOdd)
          insertBlankPage = true;
        if (insertBlankPage)
        {
          bool is_last_page = true;
          // If the last result overflowed, more content follows, so the blank page is not marked
          // as last.
          if (lastFormattingResult != null && lastFormattingResult.overflow)
            is_last_page = false;
          this.createBlankPage(rc, assembler, NonStaticFlowRoutings, staticFlowRoutings, is_last_page);
        }
      }
      if (renderAsSoonAsFilled)
      {
        // bDisposing is set only around disposal. Every routing's region map, static ones too, is
        // cleared because it refers to regions of the page just disposed.
        rc.bDisposing = true;
        logicalPage1.DisposeOfCurrentPageContents();
        rc.disposePage(logicalPage1);
        rc.bDisposing = false;
        rc.setCurrentPage(null);
        foreach (FlowRouting flowRouting in flowRoutings)
          flowRouting.getMapOfRegionsOnCurrentPage().Clear();
      }
      // A routing with no pending blocks and exactly one pending footnote taller than its region's
      // content extent gets footnote-only pages. A footnote of 900000 in a region of 700000
      // qualifies. If several routings qualify, the last one found is used.
      FlowRouting oversizedFootnoteRouting = null;
      foreach (FlowRouting nonStaticFlowRouting in NonStaticFlowRoutings)
      {
        MultiFlowReader multiFlowReader = nonStaticFlowRouting.getMultiFlowReader();
        if (multiFlowReader != null)
        {
          multiFlowReader.getFlow();
          if (ExtendedList<object>.empty(rc.getPendingBlocks(nonStaticFlowRouting)))
          {
            ExtendedList<FOFootnoteBody> pendingFootnotes = rc.getPendingFootnotes(nonStaticFlowRouting);
            if (!ExtendedList<FOFootnoteBody>.empty(pendingFootnotes) && pendingFootnotes.size() == 1L)
            {
              object obj = pendingFootnotes.first();
              if (obj is FOFootnoteBody)
              {
                FOFootnoteBody foFootnoteBody = (FOFootnoteBody) obj;
                int footnoteHeight = foFootnoteBody.content_block_progression_dimension;
                FORegion containingRegion = foFootnoteBody.getContainingRegion();
                int blockProgressionDimension = containingRegion.content_block_progression_dimension;
                if (footnoteHeight > blockProgressionDimension)
                  oversizedFootnoteRouting = nonStaticFlowRouting;
              }
            }
          }
        }
      }
      if (oversizedFootnoteRouting != null)
        this.createFootnoteOnlyPages(rc, assembler, oversizedFootnoteRouting, staticFlowRoutings);
      // The cap ends this sequence's loop; the caller then stops further sequences. Without a cap,
      // progress is logged every 100 pages.
      if (rc.Settings.MaxPages > 0)
      {
        if (this.PagesGenerated >= rc.Settings.MaxPages)
        {
          Logger.getLogger().severe("EXCEEDED " + rc.Settings.MaxPages.ToString() + " pages");
          break;
        }
        if (this.PagesGenerated % 100 == 0)
          Logger.getLogger().info("page:" + this.PagesGenerated.ToString());
      }
    }
    // A trailing blank page is added only when the assembler asks for one for this header; it uses
    // the unfiltered list of normal routings.
    if (!assembler.getDoWeNeedToInsertBlankPage(psheader))
      return;
    this.createBlankPage(rc, assembler, normalFlowRoutings, staticFlowRoutings, true);
  }

  /// <summary>
  /// Moves the children of every pending footnote body into the routing's pending blocks and clears
  /// the pending footnotes. It then fills pages with them, moving each laid-out region's blocks
  /// from the main to the footnote reference area. Static content is added to each page. It repeats
  /// until no pending blocks remain or MaxPages is reached.
  /// </summary>
  private void createFootnoteOnlyPages(
    FRenderingContext rc,
    Assembler assembler,
    FlowRouting flowRouting,
    ExtendedList<FlowRouting> staticFlowRoutings)
  {
    ExtendedList<FOFootnoteBody> pendingFootnotes = rc.getPendingFootnotes(flowRouting);
    ExtendedList<object> footnoteChildren = new ExtendedList<object>();
    foreach (object obj in pendingFootnotes)
    {
      if (obj is FOFootnoteBody)
      {
        FOFootnoteBody foFootnoteBody = (FOFootnoteBody) obj;
        if (foFootnoteBody != null && foFootnoteBody.getCountOfChildren() > 0)
          footnoteChildren.add_range(foFootnoteBody.getChildren());
      }
    }
    rc.clearPendingFoonotes(flowRouting);
    ExtendedList<object> pendingBlocks = rc.getPendingBlocks(flowRouting);
    pendingBlocks.add_range(footnoteChildren);
    while (!pendingBlocks.empty())
    {
      assembler.InitialiseNewPage(false);
      FLogicalPage logicalPage = rc.GetLogicalPage();
      AreaStack stack = new AreaStack(logicalPage.getPageViewportArea(), logicalPage.getPageReferenceArea());
      foreach (FORegion forRegion in this.LayoutAllRegionsInFlowRouting(stack, rc, flowRouting, true, false))
        forRegion.moveBlockFromMainToFootnoteReferenceArea();
      foreach (FlowRouting staticFlowRouting in staticFlowRoutings)
        this.LayoutAllRegionsInFlowRouting(stack, rc, staticFlowRouting, false, true);
      // Despite its name, this holds the render-immediately setting and goes to SaveCurrentPage,
      // as in OutputOnePageSequence.
      bool ForceNewPage = rc.RenderPagesAsSoonAsTheyAreFilled();
      assembler.LayoutStaticContent().SaveCurrentPage(ForceNewPage).setForcingBlankPage(false, false);
      ++this.PagesGenerated;
      if (rc.Settings.MaxPages > 0 && this.PagesGenerated >= rc.Settings.MaxPages)
      {
        Logger.getLogger().severe("EXCEEDED " + rc.Settings.MaxPages.ToString() + " pages in debug mode");
        break;
      }
    }
  }

  /// <summary>
  /// Makes a page holding only static content. The assembler is marked as forcing a blank page,
  /// with is_last_page passed on, and the mark is cleared after saving. The page is not counted in
  /// PagesGenerated and triggers no progress report.
  /// </summary>
  private void createBlankPage(
    FRenderingContext rc,
    Assembler assembler,
    ExtendedList<FlowRouting> NonStaticFlowRoutings,
    ExtendedList<FlowRouting> staticFlowRoutings,
    bool is_last_page)
  {
    assembler.setForcingBlankPage(true, is_last_page).InitialiseNewPage(false);
    FLogicalPage logicalPage = rc.GetLogicalPage();
    AreaStack stack = new AreaStack(logicalPage.getPageViewportArea(), logicalPage.getPageReferenceArea());
    foreach (FlowRouting staticFlowRouting in staticFlowRoutings)
      this.LayoutAllRegionsInFlowRouting(stack, rc, staticFlowRouting, false, true);
    bool ForceNewPage = rc.RenderPagesAsSoonAsTheyAreFilled();
    assembler.LayoutStaticContent().SaveCurrentPage(ForceNewPage).setForcingBlankPage(false, false);
  }

  /// <summary>
  /// Reads master-reference from the page-sequence element and looks up that page master, throwing
  /// if the attribute, the page masters or the named master is missing. The master is reset before
  /// this sequence uses it. The new FOPageSequence takes the counter's current value before the
  /// counter is incremented.
  /// </summary>
  private void createPageSequenceObject(
    FRenderingContext rc,
    IntermediateFormatHeader psheader)
  {
    PageSequenceContentIterator pageSequenceContentIterator = rc.getIntermediateFormat().getPageSequenceContentIterator(psheader);
    pageSequenceContentIterator.read();
    ExtendedMap<string, string> attributes = pageSequenceContentIterator.getAttributes();
    string name = attributes.get("master-reference");
    if (name == null)
      throw new Exception("line " + pageSequenceContentIterator.getLineNumber() + " fo:page-sequence-master has no master-reference attribute");
    StringToPageMasterMap pageMasters = rc.getLayoutMasterSet().getPageMasters();
    if (pageMasters == null)
      throw new Exception("line " + pageSequenceContentIterator.getLineNumber() + " page-sequence found but there are no page masters");
    if (!pageMasters.ContainsKey(name))
      throw new Exception("line " + pageSequenceContentIterator.getLineNumber() + " no page sequence found called " + name);
    FAbstractPageMaster fabstractPageMaster = pageMasters[name];
    if (fabstractPageMaster == null)
      throw new Exception("line " + pageSequenceContentIterator.getLineNumber() + " page-sequence has master-reference attribute \"" + name + "\" but there are no page masters with this name");
    fabstractPageMaster.reset();
    FOPageSequence node = new FOPageSequence(rc);
    node.OuterPageMaster = fabstractPageMaster;
    node.setHeaderOffset(psheader.byte_offset);
    node.setPageSequenceCountWithinDocument(rc.getPageSequenceCounter());
    rc.incrementPageSequenceCounter();
    rc.setCurrentPageSequence(node);
    XMLContext xmlContext = new XMLContext();
    node.SetProperties_ZOrder_Parent(attributes, xmlContext, true);
  }

  /// <summary>
  /// Lays out the routing's regions on the current page in the routing's region-name order and
  /// returns those laid out. For each region, after layout: markers are committed on the normal
  /// pass when the document uses markers, then before-floats, overflow reports, table fixups and
  /// final bidi. A page break result stops the remaining regions for this page.
  /// </summary>
  private ExtendedList<object> LayoutAllRegionsInFlowRouting(
    AreaStack stack,
    FRenderingContext rc,
    FlowRouting flow_routing,
    bool commit_markers,
    bool writing_static_content)
  {
    ExtendedList<object> laidOutRegions = new ExtendedList<object>();
    if (rc == null || flow_routing == null)
      return laidOutRegions;
    FLogicalPage logicalPage = rc.GetLogicalPage();
    if (logicalPage == null)
      return laidOutRegions;
    ExtendedList<object> usedRegions = logicalPage.getUsedRegions();
    // Recomputed for every call, since the page and its regions change between calls.
    flow_routing.calculateWhichRegionsAreOnCurrentPage(usedRegions);
    rc.setCurrentFlowRouting(flow_routing);
    MapOfRegionsOnCurrentPage regionsOnCurrentPage = flow_routing.getMapOfRegionsOnCurrentPage();
    if (regionsOnCurrentPage == null || regionsOnCurrentPage.empty())
      return laidOutRegions;
    foreach (string regionName in flow_routing.getRegionNames())
    {
      if (rc.LayoutHasFailed)
        break;
      if (!regionsOnCurrentPage.ContainsKey(regionName))
      {
        Logger.getLogger().info("region " + regionName + " is not on this page");
      }
      else
      {
        FORegion forRegion = regionsOnCurrentPage[regionName];
        // Cleared per region so the break check below sees only this region's result.
        rc.setLastFormattingResult(null);
        stack.push(forRegion);
        laidOutRegions.push_back(forRegion);
        this.LayoutOneRegion(stack, rc, flow_routing, writing_static_content);
        if (commit_markers && rc.getMarkersAreUsedInThisDocument())
          this.commitMarkers(rc, forRegion);
        this.commitBeforeFloats(rc, forRegion, flow_routing);
        this.reportOverflows(forRegion);
        this.fixupVariableOrSplitTablesAndStringAligns(rc, forRegion);
        forRegion.ApplyFinalBidiToRegion(rc);
        stack.pop();
        FormattingResult lastFormattingResult = rc.getLastFormattingResult();
        if (lastFormattingResult != null && lastFormattingResult.getIsAPageBreak())
          break;
      }
    }
    return laidOutRegions;
  }

  /// <summary>
  /// A static-content reader is restarted on every call, so the content repeats on each page, while
  /// a normal flow's reader is made once and keeps its position across pages. For normal content,
  /// blocks, footnotes and before-floats carried over from the previous page are moved into the
  /// region and rc's lists are cleared.
  /// </summary>
  private void LayoutOneRegion(
    AreaStack stack,
    FRenderingContext rc,
    FlowRouting flow_routing,
    bool writing_static_content)
  {
    FORegion region = stack.getRegion();
    if (flow_routing.type == EFlowRoutingType.fo_static_content)
      flow_routing.initialiseReader(true);
    else if (flow_routing.getMultiFlowReader() == null)
      flow_routing.initialiseReader(false);
    rc.getAssembler().setCurrentRegionName(region.getName()).setCurrentFlowRouting(flow_routing);
    if (!writing_static_content)
    {
      ExtendedList<object> pendingBlocks = rc.getPendingBlocks(flow_routing);
      if (!ExtendedList<object>.empty(pendingBlocks))
      {
        region.addUnpositionedNormalBlocks(pendingBlocks);
        pendingBlocks.clear();
      }
      ExtendedList<FOFootnoteBody> pendingFootnotes = rc.getPendingFootnotes(flow_routing);
      if (!ExtendedList<FOFootnoteBody>.empty(pendingFootnotes))
      {
        region.addUnpositionedFootnoteBlocks(pendingFootnotes);
        pendingFootnotes.clear();
      }
      ExtendedList<FOFloat_Before> pendingBeforeFloats = rc.getPendingBeforeFloats(flow_routing);
      if (pendingBeforeFloats != null && !pendingBeforeFloats.empty())
      {
        region.addUnpositionedBeforeFloats(pendingBeforeFloats);
        pendingBeforeFloats.clear();
      }
    }
    ObjectWithAttributes[] nodes = new ObjectWithAttributes[2]
    {
      rc.GetLogicalPage(),
      region
    };
    bool data_is_complete = false;
    MultiFlowReader multiFlowReader = flow_routing.getMultiFlowReader();
    // Counts the nodes already buffered in the region, stopping once the ReadAheadWindow is
    // reached.
    NodeCountingVisitorWithLetters countingVisitorWithLetters = new NodeCountingVisitorWithLetters(rc.Settings.ReadAheadWindow);
    int bufferedNodeCount = 0;
    if (!writing_static_content)
    {
      countingVisitorWithLetters.reset();
      ExtendedList<BlockLevelNode> unpositionedNormalBlocks = region.getUnpositionedNormalBlocks();
      if (!ExtendedList<BlockLevelNode>.empty(unpositionedNormalBlocks))
      {
        foreach (BlockLevelNode blockLevelNode in unpositionedNormalBlocks)
        {
          blockLevelNode.accept(countingVisitorWithLetters);
          if (countingVisitorWithLetters.getFinished())
            break;
        }
      }
      bufferedNodeCount = countingVisitorWithLetters.getCount();
    }
    // Static content and PDF/UA read everything. Otherwise reading tops up the window: with a
    // window of 500 and 320 buffered, 180 are requested. If only 150 arrive, the flow is known to
    // be complete. With nothing requested, data_is_complete stays false.
    int nodesToRead = 0;
    if (writing_static_content)
      nodesToRead = int.MaxValue;
    else if (rc.CreatingPDFUA())
      nodesToRead = int.MaxValue;
    else
      nodesToRead = rc.Settings.ReadAheadWindow - bufferedNodeCount;
    if (nodesToRead > 0)
    {
      multiFlowReader.resetElementsStartsReadCount();
      if (multiFlowReader.advance(rc, nodesToRead, nodes) < nodesToRead)
        data_is_complete = true;
    }
    // Normal flows and anything in a body region are laid out now; other static content only gets
    // the routing attached to its region.
    if (flow_routing.type == EFlowRoutingType.fo_flow || region is FORegionBody)
      this.RenderOneBodyRegion(rc, stack, flow_routing, data_is_complete);
    else
      region.setFlowRouting(flow_routing);
  }

  /// <summary>
  /// Stamps every marker of the current flow or static content with this page's physical number and
  /// records the occurrence in rc, then runs MarkerCommitVisitor over the region. Each marker map
  /// value must be a list of FOMarker for the cast to hold.
  /// </summary>
  private void commitMarkers(FRenderingContext rc, FORegion region)
  {
    FPhysicalPageNum pageNumberPhysical = rc.GetLogicalPage().getPageNumberPhysical();
    AbstractFlowOrStaticContent flowOrStaticContent = rc.getCurrentFlowOrStaticContent();
    if (flowOrStaticContent != null)
    {
      ExtendedMap<object, object> markers = flowOrStaticContent.getMarkers();
      if (markers != null)
      {
        foreach (KeyValuePair<object, object> keyValuePair in markers)
        {
          foreach (FOMarker node in (ExtendedList<object>) keyValuePair.Value)
          {
            node.updatePlacedPages(pageNumberPhysical);
            rc.addMarkerOccurrence(flowOrStaticContent, node, pageNumberPhysical);
          }
        }
      }
    }
    MarkerCommitVisitor visitor = new MarkerCommitVisitor(rc, pageNumberPhysical);
    region.accept(visitor);
  }

  /// <summary>
  /// Hands the routing's pending footnotes and blocks, as returned by rc, to a new
  /// PageLayoutManager with the page and area stack.
  /// </summary>
  private void RenderOneBodyRegion(
    FRenderingContext rc,
    AreaStack stack,
    FlowRouting fr,
    bool data_is_complete)
  {
    if (rc.GetLogicalPage() == null)
      return;
    ExtendedList<FOFootnoteBody> pendingFootnotes = rc.getPendingFootnotes(fr);
    ExtendedList<object> pendingBlocks = rc.getPendingBlocks(fr);
    FLogicalPage logicalPage = rc.GetLogicalPage();
    new PageLayoutManager().layoutBodyRegion(rc, stack, logicalPage, pendingBlocks, pendingFootnotes, data_is_complete);
  }

  /// <summary>
  /// Returns (false, null) unless nothing is pending in any normal routing, so a new master is
  /// looked up only for the page that ends the sequence. The position summary is matched against
  /// the outer page master, and the flag reports whether the match differs from the current simple
  /// page master.
  /// </summary>
  private (bool, FFOSimplePageMaster) getPagePositionMeansNewPageMaster(
    FRenderingContext rc,
    ExtendedList<FlowRouting> NonStaticFlowRoutings)
  {
    if (rc.GetLogicalPage() == null)
      return (false, null);
    bool IsLastPageInPageSequence = true;
    foreach (FlowRouting flow_routing in NonStaticFlowRoutings)
    {
      if (!ExtendedList<FOFootnoteBody>.empty(rc.getPendingFootnotes(flow_routing)))
      {
        IsLastPageInPageSequence = false;
        break;
      }
      if (!ExtendedList<object>.empty(rc.getPendingBlocks(flow_routing)))
      {
        IsLastPageInPageSequence = false;
        break;
      }
    }
    if (!IsLastPageInPageSequence)
      return (false, null);
    FOPageSequence currentPageSequence = rc.getCurrentPageSequence();
    FLogicalPageNum pageNumberLogical = rc.getPageNumberLogical();
    bool IsFirstPageInPageSequence = currentPageSequence.getPageCountInSequence() == 1L;
    bool IsBlankPage = false;
    FStateSummary summary = new FStateSummary();
    summary.IsFirstPageInPageSequence = IsFirstPageInPageSequence;
    summary.IsLastPageInPageSequence = IsLastPageInPageSequence;
    summary.IsBlankPage = IsBlankPage;
    summary.LogicalPageNumber = pageNumberLogical;
    summary.PagesAllocatedFromSequence = currentPageSequence.getPageCountInSequence();
    (bool firstMatch, FFOSimplePageMaster ffoSimplePageMaster) = currentPageSequence.OuterPageMaster.GetFirstMatch(rc, summary);
    if (!firstMatch)
      return (false, null);
    return (currentPageSequence.CurrentSimplePageMaster != ffoSimplePageMaster, ffoSimplePageMaster);
  }

  /// <summary>
  /// Saves span reference areas and footnote heights of each body region by name, recreates the
  /// regions for the new master, and reattaches the saved areas to body regions of the same name. A
  /// name without a matching body region in the new layout gets nothing back. Footnote areas are
  /// reattached only for names that also had main span areas.
  /// </summary>
  private void ReformatForChangedPageMaster(
    FRenderingContext rc,
    FFOSimplePageMaster NewPageMaster)
  {
    FLogicalPage logicalPage = rc.GetLogicalPage();
    ExtendedList<object> usedRegions = logicalPage.getUsedRegions();
    if (ExtendedList<object>.empty(usedRegions))
      return;
    ExtendedMap<object, object> mainSpanAreas = new ExtendedMap<object, object>();
    ExtendedMap<object, object> footnoteSpanAreas = new ExtendedMap<object, object>();
    ExtendedMap<string, int> footnoteHeights = new ExtendedMap<string, int>();
    foreach (FORegion forRegion in usedRegions.subset(new SelectorBodyRegions()))
    {
      string name = forRegion.getName();
      MainReferenceArea mainReferenceArea = forRegion.getMainReferenceArea();
      FootnoteReferenceArea footnoteReferenceArea = forRegion.getFootnoteReferenceArea();
      if (mainReferenceArea != null)
      {
        ExtendedList<object> sras = mainReferenceArea.getSRAs();
        if (!ExtendedList<object>.empty(sras))
          mainSpanAreas.Add(name, sras);
      }
      if (footnoteReferenceArea != null)
      {
        footnoteHeights.Add(name, footnoteReferenceArea.allocation_block_progression_dimension);
        ExtendedList<object> sras = footnoteReferenceArea.getSRAs();
        if (!ExtendedList<object>.empty(sras))
          footnoteSpanAreas.Add(name, sras);
      }
    }
    FOPageSequence currentPageSequence = rc.getCurrentPageSequence();
    logicalPage.recreateRegions(rc, currentPageSequence, NewPageMaster);
    foreach (KeyValuePair<object, object> keyValuePair in mainSpanAreas)
    {
      string key = (string) keyValuePair.Key;
      ExtendedList<object> mainSras = (ExtendedList<object>) keyValuePair.Value;
      ExtendedList<object> footnoteSras = (ExtendedList<object>) footnoteSpanAreas.getObject(key);
      FORegion bodyRegion = logicalPage.getBodyRegion(key);
      if (bodyRegion != null)
      {
        MainReferenceArea mainReferenceArea = bodyRegion.getMainReferenceArea();
        if (mainReferenceArea != null && !ExtendedList<object>.empty(mainSras))
        {
          foreach (FSpanReferenceArea node in mainSras)
          {
            node.setParent(mainReferenceArea);
            mainReferenceArea.push_back(node);
          }
        }
        FootnoteReferenceArea footnoteReferenceArea = bodyRegion.getFootnoteReferenceArea();
        if (footnoteReferenceArea != null)
        {
          if (footnoteHeights.ContainsKey(key))
          {
            int footnoteHeight = footnoteHeights.get(key);
            footnoteReferenceArea.allocation_block_progression_dimension = footnoteHeight;
            footnoteReferenceArea.content_block_progression_dimension = footnoteHeight;
            // Places the footnote area at the bottom of the body region: with a content extent of
            // 700000 and a footnote height of 120000, the top edge is 580000.
            footnoteReferenceArea.allocation_offset_top_edge = bodyRegion.content_block_progression_dimension - footnoteHeight;
          }
          if (!ExtendedList<object>.empty(footnoteSras))
          {
            foreach (FSpanReferenceArea node in footnoteSras)
            {
              node.setParent(footnoteReferenceArea);
              footnoteReferenceArea.push_back(node);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Before-float anchors positioned in this region are appended to rc's pending before-floats for
  /// the routing; LayoutOneRegion moves them into the next region laid out for it.
  /// </summary>
  private void commitBeforeFloats(
    FRenderingContext rc,
    FORegion region,
    FlowRouting flow_routing)
  {
    ExtendedList<FOFloat_Before> floatNodes = new ExtendedList<FOFloat_Before>();
    IVisitor visitor = new FindPositionedBeforeFloatAnchors(rc, floatNodes);
    region.accept(visitor);
    if (ExtendedList<FOFloat_Before>.empty(floatNodes))
      return;
    rc.getPendingBeforeFloats(flow_routing).add_range(floatNodes);
  }

  /// <summary>
  /// One visitor pass fills both lists. Variable or split tables have their header, bodies and
  /// footer repositioned first, then string column aligns are applied.
  /// </summary>
  private void fixupVariableOrSplitTablesAndStringAligns(
    FRenderingContext rc,
    FORegion region)
  {
    ExtendedList<object> tablesToReposition = new ExtendedList<object>();
    ExtendedList<object> tablesWithStringAligns = new ExtendedList<object>();
    IVisitor visitor = new FindVariableAndSplitTables(rc, tablesToReposition, tablesWithStringAligns);
    region.accept(visitor);
    foreach (FOTable foTable in tablesToReposition)
      foTable.repositionHeaderBodiesAndFooter();
    foreach (FOTable foTable in tablesWithStringAligns)
      foTable.applyStringColumnAligns();
  }

  private void reportOverflows(FORegion region)
  {
    IVisitor visitor = new OverflowReportingVisitor();
    region.accept(visitor);
  }

  /// <summary>
  /// True when any routing has pending blocks or a reader that has not completed; readers are
  /// created here for routings not yet read. An empty list gives false. A current page sequence
  /// must already exist.
  /// </summary>
  private bool anyContentRemainsInAnyFlow(
    FRenderingContext rc,
    ExtendedList<FlowRouting> good_non_static_flow_routings)
  {
    FFOSimplePageMaster simplePageMaster = rc.getCurrentPageSequence().CurrentSimplePageMaster;
    foreach (FlowRouting flowRouting in good_non_static_flow_routings)
    {
      ExtendedList<object> pendingBlocks = rc.getPendingBlocks(flowRouting);
      if (!ExtendedList<object>.empty(pendingBlocks))
      {
        bool regionInPageMaster = false;
        ExtendedList<object> regionNames = flowRouting.getRegionNames();
        if (simplePageMaster != null && !ExtendedList<object>.empty(regionNames))
        {
          foreach (string regionName in regionNames)
          {
            if (simplePageMaster.getContainsRegion(regionName))
            {
              regionInPageMaster = true;
              break;
            }
          }
        }
      }
      if (!ExtendedList<object>.empty(pendingBlocks))
        return true;
      if (flowRouting.getMultiFlowReader() == null)
        flowRouting.initialiseReader(false);
      if (!flowRouting.getMultiFlowReader().getCompleted())
        return true;
    }
    return false;
  }

  /// <summary>
  /// Gathers the region names of every simple page master listed by the outer master and reports
  /// whether none of the routing's regions are among them. Empty inputs give true. A routing for
  /// "body" where some master contains "body" gives false, so the routing is kept.
  /// </summary>
  private bool getNoRegionsInFlowRoutingAreInPageMaster(
    FRenderingContext rc,
    FAbstractPageMaster current_page_master,
    ExtendedList<object> region_names_in_fr)
  {
    if (ExtendedList<object>.empty(region_names_in_fr))
      return true;
    ExtendedList<object> singlePageMasterNames = current_page_master.getAllSinglePageMasterNames();
    if (ExtendedList<object>.empty(singlePageMasterNames))
      return true;
    ExtendedList<object> regionNamesInMasters = new ExtendedList<object>();
    StringToPageMasterMap pageMasters = rc.getLayoutMasterSet().getPageMasters();
    foreach (string key in singlePageMasterNames)
    {
      FAbstractPageMaster fabstractPageMaster = null;
      if (pageMasters.ContainsKey(key))
        fabstractPageMaster = pageMasters.get(key);
      if (fabstractPageMaster is FFOSimplePageMaster ffoSimplePageMaster)
        ffoSimplePageMaster.getAllRegionNames(regionNamesInMasters);
    }
    foreach (string regionName in region_names_in_fr)
    {
      if (regionNamesInMasters.contains(regionName))
        return false;
    }
    return true;
  }

  /// <summary>
  /// The percentage is written blocks over all block elements in page sequences: 130 of 400 gives
  /// 32.5. It is reported only after more than 10 pages, when pages have advanced since the last
  /// report, and when it exceeds the last reported value by more than one point. A last report of
  /// 31.0 lets 32.5 through. Values are capped at 100.
  /// </summary>
  private void reportProgress(FRenderingContext rc)
  {
    IProgressCallback progressCallback = rc.getProgressCallback();
    if (progressCallback == null)
      return;
    FIntermediateFormat intermediateFormat = rc.getIntermediateFormat();
    if (intermediateFormat == null)
      return;
    float numerator = intermediateFormat.getCountOfBlockElementsInPageSequences();
    if (numerator < 1.0)
      return;
    float percentage = (float) (100.0 * rc.getBlockElementsWrittenCount() / numerator);
    if (this.PagesGenerated <= this._pages_generated_at_last_progress_report || this.PagesGenerated <= 10 || percentage == 0.0)
      return;
    float clampedPercentage = Math.Min(percentage, 100f);
    if (clampedPercentage - 1.0 <= this._pages_generated_at_last_progress_report_percentage)
      return;
    this._pages_generated_at_last_progress_report_percentage = clampedPercentage;
    progressCallback.Report(clampedPercentage);
    this._pages_generated_at_last_progress_report = this.PagesGenerated;
  }
}
