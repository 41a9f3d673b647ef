/*
 * Replays one flow's nodes from the intermediate format through a shared ElementHandler, which
 * builds formatting objects on an XMLContext holding the open ancestors. A caller seeds the
 * context with a stack base, reads the opening flow element through initialise, then reads in
 * counted batches. Between batches, the open ancestors can be moved onto a new page's stack base.
 * A separate iterator can also be run through the same handlers for preprocessing without moving
 * the main iterator.
 */
using ibex4.collections;
using ibex4.constants;
using ibex4.creation;
using ibex4.destinations.pdf;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using ibex4.renderer;
using ibex4.utils.helpers;
using ibex4.xml;

namespace ibex4.reading.ps;

internal class FlowReader
{
  protected FRenderingContext _rc;

  protected IFIterator _itr;
  protected XMLContext _context = new XMLContext();

  private int _element_starts_read; //the number of start_element nodes found calling advance
  private readonly ElementHandler _elementHandler;

  public FlowReader(FRenderingContext FRenderingContext, IntermediateFormatHeader header)
  {
    // _rc is assigned before createIterator runs, because createIterator is virtual and an
    // override reads _rc to find its iterator.
    _rc = FRenderingContext;
    _context.assembler = FRenderingContext.getAssembler();
    _context.document = (FODocument_Implementation)FRenderingContext.getDocument();

    _itr = createIterator(header);
    _context.current_itr = _itr;

    _elementHandler = new ElementHandler((FODocument_Implementation)_rc.getDocument());
  }

  //this constructor creates an instance without requiring an intermediate format file
  public FlowReader(FRenderingContext FRenderingContext)
  {
  }

  public virtual IFIterator createIterator(IntermediateFormatHeader header)
  {
    return _rc.getIntermediateFormat().getFlowIterator(header);
  }

  /// <summary>
  /// Pushes in array order, so stackbase[0] ends up at the bottom.
  /// </summary>
  public void initialiseStacks(ObjectWithAttributes[] stackbase)
  {
    if (stackbase != null)
    {
      for (int i = 0; i < stackbase.Length; i++)
      {
        _context.push(stackbase[i]);
      }
    }
  }

  public void updateStackForNewPage(ObjectWithAttributes[] stackbase)
  {
    ExtendedList<object> holdwrapper = new ExtendedList<object>();
    ExtendedList<object> holdmain = new ExtendedList<object>();

    // Both stacks are drained top first, so index 0 of each hold list is the old top. The loops
    // below replay each list from its end, which restores the original order on top of the new
    // base.
    while (_context.getMainStackSize() > 0)
    {
      holdmain.push_back(_context.popMainStackOnly());
    }

    while (_context.getWrapperStackSize() > 0)
    {
      object wrapper = _context.popWrapperStackOnly();
      holdwrapper.push_back(wrapper);
    }

    // The new base must be in place before replaying, because reparented flows take the containing
    // region from it.
    initialiseStacks(stackbase);

    for (int i = holdmain.size() - 1; i >= 0; i--)
    {
      object obj = holdmain.getAt(i);
      if (obj is FLogicalPage || obj is FORegion)
      {
        //Pages and regions come from the new stack base,
        //so only the remaining stack items from the preceding page are pushed.
        continue;
      }

      if (obj is AbstractFlowOrStaticContent flow)
      {
        //Flows get the containing region of the new page as their parent.
        flow.setParent(_context.getContainingRegion());
      }

      _context.pushMainStackOnly((ObjectWithAttributes)obj);
    }

    for (int i = holdwrapper.size() - 1; i >= 0; i--)
    {
      object obj = holdwrapper.getAt(i);
      if (obj is FLogicalPage || obj is FORegion)
      {
        //Same duplication explanation as above.
        continue;
      }

      _context.pushWrapperStackOnly((ObjectWithAttributes)obj);
    }
  }

  //returns true once at least the requested number of elements has been read
  public virtual bool getHaveReadEnough(int countRequested, int countRead)
  {
    return countRead >= countRequested;
  }

  /// <summary>
  /// The context argument is unused here; the method is virtual, and overrides receive it.
  /// </summary>
  public virtual bool getHaveReadEnoughAndCanStop(int countRequested, int countRead, XMLContext context)
  {
    if (countRead < countRequested)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Consumes the first node, and that node is not put back. Returns null if there is no iterator,
  /// the stream is empty, or the node is not a flow.
  /// </summary>
  public virtual AbstractFlowOrStaticContent
    initialise(AbstractFlowOrStaticContent currentFlow)
  {
    if (_itr != null && _itr.read() && "flow".Equals(_itr.getName()))
    {
      ExtendedMap<string, string> atts = _itr.getAttributes();
      _rc.getCurrentPageSequence().incrementFlowElementCount();

      if (StringHelper.empty(atts.get("flow-name")))
      {
        throw new IbexException("flow has no flow-name attribute ");
      }

      // A flow passed in is reused as it is and is not pushed again; only a newly created flow
      // goes onto the context.
      if (currentFlow == null)
      {
        currentFlow = new FOFlow(_rc);
        currentFlow.SetProperties_ZOrder_Parent(atts, _context, true);

        // Scans property ids 0 to 350, skipping 180, and for each non-inherited property set
        // directly on the flow logs an info message without failing.
        for (int i = 0; i < 351; i++)
        {
          if (i == 180)
          {
            continue;
          }

          if (!Ids.inherited[i] && currentFlow.GetHasPropertyNotInherited(i))
          {
            Logger.getLogger().info("property " + Ids.names[i] + " is not applicable to a fo:flow");
          }
        }

        _context.push(currentFlow);
      }

      return currentFlow;
    }

    return null;
  }

  public int AdvanceReadingAllElements(FRenderingContext rc)
  {
    return AdvanceImpl(rc, int.MaxValue);
  }

  public int AdvanceReadingSomeElements(FRenderingContext rc, int desiredElements)
  {
    return AdvanceImpl(rc, desiredElements);
  }

  /// <summary>
  /// countRead is a rough size. Each start element counts 1, each character run adding more than
  /// one character counts its length, and end elements count nothing. The limit is checked only
  /// between nodes, so a batch can overshoot: with desiredElements 10 and 9 already read, a run
  /// adding 40 characters returns 49.
  /// </summary>
  protected virtual int AdvanceImpl(FRenderingContext rc, int desiredElements)
  {
    int countRead = 0;
    XMLEvent evnt = new XMLEvent();
    evnt.context = _context;
    // Lets handlers reach this reader through the context.
    _context.flow_reader = this;

    int characters_added = 0;

    // The stop test runs before read(), so once enough is counted no further node is consumed, and
    // the next call resumes at that node.
    while (_itr != null && !getHaveReadEnoughAndCanStop(desiredElements, countRead, _context)
                        && _itr.read())
    {
      switch (_itr.getType())
      {
        case ENodeType.start_element:
        {
          // Unlike countRead, this total carries over between calls until
          // resetElementsStartsReadCount.
          _element_starts_read += 1;
          _context.setLocalName(_itr.getName());

          countRead += 1;
          rc.incrementElementCount();

          _elementHandler.startElement(rc, _itr.getNamespaceURI(), _context, _itr.getAttributes(),
            _itr.getOffsetOfCurrentElement(), null);
          break;
        }

        case ENodeType.characters:
        {
          characters_added = this.characters(rc, _context, _itr.getCharacters());
          if (characters_added > 1)
          {
            //No point in counting very small strings.
            countRead += characters_added;
          }

          break;
        }

        case ENodeType.end_element:
        {
          _context.setLocalName(_itr.getName());

          _elementHandler.endElement(rc, _context, null);
          break;
        }
      }
    }

    return countRead;
  }

  /// <summary>
  /// Returns how many characters were taken, which callers use only for counting. Text goes in when
  /// the top context object allows text. For an ITextGoesInParentBlock it goes in only if the text
  /// destination above allows text. Otherwise the text is dropped and 0 is returned.
  /// </summary>
  private int characters(FRenderingContext rc, XMLContext context, string text)
  {
    object parent = context.peek();
    int addedChars = 0;

    if (parent is FormattingObject fo)
    {
      if (fo.getAllowsText())
      {
        addedChars = CharacterProcessor.characters(rc, context, text);
      }
      else if (parent is ITextGoesInParentBlock)
      {
        fo = context.getTextDestinationAbove(fo) as FormattingObject;
        if (fo != null && fo.getAllowsText())
        {
          addedChars = CharacterProcessor.characters(rc, context, text);
        }
      }
    }

    return addedChars;
  }

  /// <summary>
  /// Runs a separate iterator through the handlers with the caller's context. It swaps that
  /// iterator in as the context's current_itr and restores the previous one once the iterator is
  /// exhausted. Nothing read here adds to countRead or the element-start count.
  /// </summary>
  public void advance(FRenderingContext rc, XMLContext use_this_context, IFIterator secondary_iterator,
    bool skip_opening_element)
  {
    if (secondary_iterator == null)
    {
      return;
    }

    IFIterator hold_itr = use_this_context.current_itr;
    use_this_context.current_itr = secondary_iterator;

    //this is used where we want to preprocess part of a tree, with a separate iterator.
    //Since the context has a current_itr, this is then placed in a different tree, invisible to the normal elements:
    //they use _itr, and not the context's iterator
    while (secondary_iterator.read())
    {
      switch (secondary_iterator.getType())
      {
        case ENodeType.start_element:
        {
          use_this_context.setLocalName(secondary_iterator.getName());

          rc.incrementElementCount();

          // Only the first start element's handler is skipped; that element still sets the local
          // name and is counted with rc.
          if (skip_opening_element)
          {
            skip_opening_element = false;
          }
          else
          {
            _elementHandler.startElement(rc, secondary_iterator.getNamespaceURI(), use_this_context,
              secondary_iterator.getAttributes(), secondary_iterator.getOffsetOfCurrentElement(), null);
          }

          break;
        }

        case ENodeType.characters:
        {
          this.characters(rc, use_this_context, secondary_iterator.getCharacters());
          break;
        }

        case ENodeType.end_element:
        {
          use_this_context.setLocalName(secondary_iterator.getName());

          _elementHandler.endElement(rc, use_this_context, null);
          break;
        }
      }
    }

    use_this_context.current_itr = hold_itr;
  }

  //This version uses a new context.
  //Calling methods can pass in a stack in order to build on ancestors
  //from the main hierarchy.
  public void advanceWithNewContext(FRenderingContext rc, IFIterator secondary_iterator, bool skip_opening_element,
    AreaStack stack)
  {
    if (secondary_iterator == null)
    {
      return;
    }

    XMLContext use_this_context = new XMLContext();

    use_this_context.current_itr = secondary_iterator;
    use_this_context.flow_reader = _context.flow_reader;

    if (stack != null)
    {
      var concept = stack.getImplStackCopy();
      foreach (ObjectWithAttributes attri in concept)
      {
        use_this_context.push(attri);
      }
    }

    //this is used where we want to preprocess part of a tree, with a separate iterator.
    //Since the context has a current_itr, this is then placed in a different tree, invisible to the normal elements:
    //they use _itr, and not the context's iterator
    while (secondary_iterator.read())
    {
      switch (secondary_iterator.getType())
      {
        case ENodeType.start_element:
        {
          use_this_context.setLocalName(secondary_iterator.getName());
          if (skip_opening_element)
          {
            skip_opening_element = false;
          }
          else
          {
            _elementHandler.startElement(rc, secondary_iterator.getNamespaceURI(), use_this_context,
              secondary_iterator.getAttributes(), secondary_iterator.getOffsetOfCurrentElement(), null);
          }

          break;
        }

        case ENodeType.characters:
        {
          this.characters(rc, use_this_context, secondary_iterator.getCharacters());
          break;
        }

        case ENodeType.end_element:
        {
          use_this_context.setLocalName(secondary_iterator.getName());

          _elementHandler.endElement(rc, use_this_context, null);
          break;
        }
      }
    }
  }

  /// <summary>
  /// Number of start elements AdvanceImpl has read since construction or the last reset.
  /// </summary>
  public int getElementStartsRead()
  {
    return _element_starts_read;
  }

  public void resetElementsStartsReadCount()
  {
    _element_starts_read = 0;
  }
}
