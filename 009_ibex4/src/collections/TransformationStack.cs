/*
 * Keeps a stack of FTransform entries, each tagged with the object it was pushed for. Callers can
 * push, pop, peek, index from the bottom, or search down from the top for the nearest entry whose
 * object fits a requested basis. Reads on an empty stack or past the top return null instead of
 * throwing.
 */
using ibex4.constants;
using ibex4.destinations.pdf;
using ibex4.formattingobjects;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.regions;

namespace ibex4.collections;

internal class TransformationStack
{
  public int size()
  {
    return _impl.size();
  }

  public void push(FTransform transform)
  {
    _impl.push_back(transform);
  }

  /// <summary>
  /// The entry is 1,0,0,1,0,0, so it records the object without moving coordinates.
  /// </summary>
  public void pushIdentity(ObjectWithAttributes transformed_object)
  {
    FTransform t = new FTransform(1, 0, 0, 1, 0, 0);
    t.transformed_object = transformed_object;
    push(t);
  }

  public void pop()
  {
    if (_impl.size() > 0)
    {
      _impl.remove_at(_impl.size() - 1);
    }
  }

  public FTransform peek()
  {
    if (_impl.size() > 0)
    {
      return (FTransform)_impl[_impl.size() - 1];
    }

    return null;
  }

  /// <summary>
  /// Walks from the top down. ParentObject takes the topmost entry at once. The other bases skip
  /// entries until the object type fits, and ContainingReferenceArea also passes over normal-flow
  /// and span reference areas. Returns null if nothing matches.
  /// </summary>
  public FTransform find(ETransformationBasis basis)
  {
    for (int i = _impl.size() - 1; i >= 0; i--)
    {
      ObjectWithAttributes foa = ((FTransform)_impl[i]).transformed_object;

      switch (basis)
      {
        case ETransformationBasis.ParentObject:
        {
          return (FTransform)_impl[i];
        }

        case ETransformationBasis.ContainingReferenceAreaIncludingNormals:
        {
          if (foa is AReferenceArea)
          {
            return (FTransform)_impl[i];
          }

          break;
        }

        case ETransformationBasis.ContainingReferenceArea:
        {
          if (foa is AReferenceArea && foa is not NormalFlowReferenceArea && foa is not FSpanReferenceArea)
          {
            return (FTransform)_impl[i];
          }

          break;
        }

        case ETransformationBasis.PageViewportArea:
        {
          if (foa is PageViewportArea)
          {
            return (FTransform)_impl[i];
          }

          break;
        }
      }
    }

    return null;
  }

  public FTransform getAt(int index)
  {
    if (index < _impl.size())
    {
      return (FTransform)_impl[index];
    }
    else
    {
      return null;
    }
  }

  private ExtendedList<object> _impl = new ExtendedList<object>();
}
