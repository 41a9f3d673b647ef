using ibex4.collections;
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logging;
using ibex4.renderer;
using ibex4.utils.helpers;

namespace ibex4.reading.ps;

//A static content reader is a normal flow reader, but initialise()'s type is different.
//And it never tries to stop reading by counting the number of top level nodes.
class StaticContentReader : FlowReader
{
  public StaticContentReader(FRenderingContext rc, IntermediateFormatHeader header) : base(rc, header)
  {
  }

  public override IFIterator createIterator(IntermediateFormatHeader header)
  {
    return _rc.getIntermediateFormat().getStaticContentIterator(header);
  }

  public override AbstractFlowOrStaticContent
    initialise(AbstractFlowOrStaticContent currentFlow)
  {
    if (_itr != null && _itr.read() && "static-content".Equals(_itr.getName()))
    {
      //attributes on static-content i.e. its flow-name
      ExtendedMap<string, string> atts = _itr.getAttributes();

      if (StringHelper.empty(atts.get("flow-name")))
      {
        // Unlike a flow, a missing flow-name here is reported with its line number.
        throw new System.Exception("static-content at line " + _itr.getLineNumber() + " has no flow-name attribute ");
      }

      //we only create a static-content if one does not have to be reused from the past

      if (currentFlow == null)
      {
        currentFlow = new FOStaticContent(_rc);

        currentFlow.SetProperties_ZOrder_Parent(atts, _context, true);

        //warn the user if they have incorrectly set properties with static-content.
        for (int i = 0; i < 351; i++)
        {
          if (i == 180)
          {
            continue;
          }

          if (!Ids.inherited[i] && currentFlow.GetHasPropertyNotInherited(i))
          {
            Logger.getLogger().info("property " + Ids.names[i] + " is not applicable to a static-content");
          }
        }

        _context.push(currentFlow);
      }

      return currentFlow;
    }

    return null;
  }

  /// <summary>
  /// Always false, so MultiFlowReader keeps reading until the static content is fully consumed.
  /// </summary>
  public override bool getHaveReadEnough(int countRequested, int countRead)
  {
    return false;
  }
}
