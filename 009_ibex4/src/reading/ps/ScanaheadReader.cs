using ibex4.constants;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;

namespace ibex4.reading.ps;

//Scanahead reader reads ahead through a table for retrieve-table-markers
class ScanaheadReader : FlowReader
{
  private bool _foundARetrieveTableMarker;

  public ScanaheadReader(FRenderingContext renderingContext, IFIterator current_flow_iterator) : base(renderingContext)
  {
    _rc = renderingContext;
    _context.assembler = renderingContext.getAssembler();
    _context.document = (FODocument_Implementation)renderingContext.getDocument();

    _itr = new ScanAheadIterator(_rc.getIntermediateFormat(), current_flow_iterator);

    _context.current_itr = _itr;
  }

  public bool getFoundARetrieveTableMarker()
  {
    return _foundARetrieveTableMarker;
  }

  //Advance on the scanahead reader stops at the table-body, at a retrieve-table-marker
  //or at the end of the table.
  protected override int AdvanceImpl(FRenderingContext rc, int desiredElements)
  {
    int countRead = 0;

    int mychildren = 0;
    string name = null;

    bool end = false;

    while (_itr != null && !end && _itr.read())
    {
      switch (_itr.getType())
      {
        case ENodeType.start_element:
        {
          mychildren += 1;
          name = _itr.getName();

          // mychildren counts open elements, and countRead stays 0, so this matches a table-body
          // that is the second level below the start, at depth 2.
          if ("table-body".Equals(name) && mychildren == (countRead + 2))
          {
            //Optimisation to avoid the ScanaheadReader reading ahead unnecessarily
            end = true;
          }
          else if ("retrieve-table-marker".Equals(name))
          {
            _foundARetrieveTableMarker = true;
            end = true;
          }

          break;
        }

        case ENodeType.end_element:
        {
          mychildren -= 1;

          name = _itr.getName();

          // With countRead at 0, this fires when a table end brings the depth back to the starting
          // level.
          if ("table".Equals(name) && mychildren == countRead)
          {
            //the table has ended.
            end = true;
          }

          break;
        }
      }
    }

    return 0;
  }
}
