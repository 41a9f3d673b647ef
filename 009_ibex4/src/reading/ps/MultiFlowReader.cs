using ibex4.creation;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.reading.ps;

//reader for flow name none or default flow name
//and static content.
class MultiFlowReader
{
  private bool _forStaticContent;
  private FlowReader _reader;
  private FlowRouting _parentFlowRouting;
  private int _indexInHeaderList;
  private AbstractFlowOrStaticContent _flow;
  private bool _completed;

  public MultiFlowReader(FlowRouting parent, bool forStaticContent)
  {
    _parentFlowRouting = parent;
    _forStaticContent = forStaticContent;
  }

  public bool getCompleted()
  {
    return _completed;
  }

  public int advance(FRenderingContext rc, int nodesToRead, ObjectWithAttributes[] stackbase)
  {
    // On the first call a reader is created for the current header; later calls move the open
    // stack onto the new page's base.
    if (_reader == null)
    {
      if (_parentFlowRouting.flowHeaders == null)
      {
        _completed = true;
        return 0;
      }

      if (_parentFlowRouting.flowHeaders.size() <= _indexInHeaderList)
      {
        _completed = true;
        return 0;
      }

      IntermediateFormatHeader header =
        (IntermediateFormatHeader)_parentFlowRouting.flowHeaders.getAt(_indexInHeaderList);

      if (_forStaticContent)
      {
        _reader = new StaticContentReader(rc, header);
      }
      else
      {
        _reader = new FlowReader(rc, header);
      }

      _reader.initialiseStacks(stackbase);

      //This is None or an actual flow-name
      _flow = _reader.initialise(_flow);
    }
    else
    {
      _reader.updateStackForNewPage(stackbase);
    }

    int totalCountRead = 0;

    //getHaveReadEnough returns false here for static-content, so it is not used in calculating totalCountRead
    while (!_completed && !_reader.getHaveReadEnough(nodesToRead, totalCountRead))
    {
      int remaining = nodesToRead - totalCountRead;

      rc.setInAdvanceCall(true);

      int countRead = _reader.AdvanceReadingSomeElements(rc, remaining);

      rc.setInAdvanceCall(false);

      totalCountRead += countRead;

      // A reader that returns fewer than it was asked for has run dry, so the next header is
      // opened.
      if (_reader.getHaveReadEnough(remaining, countRead))
      {
        break;
      }
      else
      {
        _indexInHeaderList += 1;

        if (_parentFlowRouting.flowHeaders.size() <= _indexInHeaderList)
        {
          _completed = true;
          //the contract for multi-flow reader is to provide the data plus the completed flag
          //so that it can be synchronised with the main flow reader
        }
        else
        {
          IntermediateFormatHeader header =
            (IntermediateFormatHeader)_parentFlowRouting.flowHeaders.getAt(_indexInHeaderList);

          // Headers after the first get the same kind of reader as the first, and its stacks
          // are initialised from stackbase.
          if (_forStaticContent)
          {
            _reader = new StaticContentReader(rc, header);
          }
          else
          {
            _reader = new FlowReader(rc, header);
          }

          _reader.initialiseStacks(stackbase);

          _flow = _reader.initialise(_flow);
        }
      }
    }

    return totalCountRead;
  }

  public FlowReader getReader()
  {
    return _reader;
  }

  public AbstractFlowOrStaticContent getFlow()
  {
    return _flow;
  }

  public int getElementStartsRead()
  {
    if (_reader == null)
    {
      return 0;
    }

    return _reader.getElementStartsRead();
  }

  public void resetElementsStartsReadCount()
  {
    if (_reader != null)
    {
      _reader.resetElementsStartsReadCount();
    }
  }
}
