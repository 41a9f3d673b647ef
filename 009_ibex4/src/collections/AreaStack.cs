/*
 * Holds the chain of formatting objects and areas that encloses the current layout position, with
 * index 0 the outermost (first pushed) and the last entry the innermost. push and pop keep counts
 * of table footers and headers, so getInsideTableFooter and getInsideTableHeader can answer
 * without scanning. Most lookups scan from the top down and return the nearest enclosing object of
 * a type. getPageViewportArea instead scans from the bottom. getMatrixUpTo and getMatrixFromTo
 * walk from the outermost entry inward, folding each item's allocation offset and then its content
 * offset or rotation into one transform.
 */
using ibex4.destinations.pdf;
using ibex4.destinations.pdf.primitives;
using ibex4.exceptions;
using ibex4.formattingobjects;
using ibex4.formattingobjects.tables;
using ibex4.interfaces;
using ibex4.logging;
using ibex4.logical;
using ibex4.regions;
using System;

namespace ibex4.collections;

internal class AreaStack :ICloneable
{
	/// <summary>
	/// Number of FOTableFooter entries now on the stack, raised by push and lowered by pop; because
	/// the footer test comes first, an object matching both types counts only here.
	/// </summary>
	private int FooterCount;
	private int HeaderCount;

	/// <summary>
	/// Live stack storage: the first pushed item sits at index 0 and the innermost item is last.
	/// </summary>
	private ExtendedList<ObjectWithAttributes> _impl=new ExtendedList<ObjectWithAttributes>();

	/// <summary>
	/// Builds a new list object from the entries, unlike getAsList, which hands out the stack's own
	/// list.
	/// </summary>
	public ExtendedList<ObjectWithAttributes> getImplStackCopy()
	{
		return new ExtendedList<ObjectWithAttributes>(_impl);
	}

	public AreaStack()
	{
	}

	/// <summary>
	/// Rebuilds the bottom count entries of other through push so the header and footer counts are
	/// recomputed; for example, count 2 on [page, region, flow] gives [page, region].
	/// </summary>
	public AreaStack(AreaStack other, int count)
	{
		ExtendedList<ObjectWithAttributes> impl = other.getAsList();
		for (int i = 0; i < count; i++)
		{
			push(impl.getAt(i));
		}
	}

	/// <summary>
	/// Same as the two-argument copy, then puts push_this_last on top.
	/// </summary>
	public AreaStack(AreaStack other, int count, ObjectWithAttributes push_this_last)
	{
		ExtendedList<ObjectWithAttributes> impl = other.getAsList();
		for (int i = 0; i < count; i++)
		{
			push(impl.getAt(i));
		}
		push(push_this_last);
	}

	public AreaStack(ObjectWithAttributes one)
	{
		push(one);
	}

	public AreaStack(ObjectWithAttributes one, ObjectWithAttributes two)
	{
		push(one).push(two);
	}

	public AreaStack(ObjectWithAttributes one, ObjectWithAttributes two, ObjectWithAttributes three)
	{
		push(one).push(two).push(three);
	}

	/// <summary>
	/// MemberwiseClone carries over both counters, and the list is replaced by a new one so pushes
	/// and pops on the clone leave this stack's list alone.
	/// </summary>
	public object Clone()
	{
		AreaStack obj = (AreaStack)MemberwiseClone();
		obj._impl = new ExtendedList<ObjectWithAttributes>(_impl);
		return obj;
	}

	/// <summary>
	/// Returns this so pushes can be chained, as the two- and three-item constructors do.
	/// </summary>
	public AreaStack push(ObjectWithAttributes area)
	{
		if (area is FOTableFooter)
		{
			FooterCount++;
		}
		else if (area is FOTableHeader)
		{
			HeaderCount++;
		}
		_impl.push_back(area);
		return this;
	}

	public AreaStack push(ObjectWithAttributes area1, ObjectWithAttributes area2, ObjectWithAttributes area3)
	{
		push(area1);
		push(area2);
		push(area3);
		return this;
	}

	public int size()
	{
		return _impl.Count;
	}

	/// <summary>
	/// Removes the innermost entry and undoes the counter change its push made.
	/// </summary>
	public ObjectWithAttributes pop()
	{
		ObjectWithAttributes result = _impl.last();
		_impl.remove_last();
		if (result is FOTableFooter)
		{
			FooterCount--;
		}
		else if (result is FOTableHeader)
		{
			HeaderCount--;
		}
		return result;
	}

	/// <summary>
	/// The live list: editing it directly skips the header and footer counters.
	/// </summary>
	public ExtendedList<ObjectWithAttributes> getAsList()
	{
		return _impl;
	}

	/// <summary>
	/// Scans from the innermost entry outward, so the nearest enclosing T wins; returns null when
	/// none is on the stack.
	/// </summary>
	private T Find<T>(bool bBreakOnMissing = true) where T : class
	{
		for (int i = _impl.size() - 1; i >= 0; i--)
		{
			if (_impl[i] is T)
			{
				return _impl[i] as T;
			}
		}
		return null;
	}

	public FORegion getRegion()
	{
		return Find<FORegion>();
	}

	public FOTable getTable()
	{
		return Find<FOTable>();
	}

	public FOTableHeader getTableHeader()
	{
		return Find<FOTableHeader>();
	}

	public BlockLevelNode getBlockLevelNode()
	{
		return Find<BlockLevelNode>();
	}

	public FOTableRow getTableRow()
	{
		return Find<FOTableRow>();
	}

	/// <summary>
	/// Like Find&lt;FOBlock&gt;, but passes over FOWrapper_Placeholder_BlockLevel entries to return
	/// the nearest block that is not such a placeholder.
	/// </summary>
	public FOBlock getBlockNotWrapper()
	{
		for (int i = _impl.size() - 1; i >= 0; i--)
		{
			if (_impl[i] is FOBlock && !(_impl[i] is FOWrapper_Placeholder_BlockLevel))
			{
				return (FOBlock)_impl[i];
			}
		}
		return null;
	}

	public ObjectWithAttributes getReferenceArea()
	{
		return (ObjectWithAttributes)Find<AReferenceArea>();
	}

	public FSpanReferenceArea getSpanReferenceArea()
	{
		return Find<FSpanReferenceArea>();
	}

	public NormalFlowReferenceArea getNormalFlowReferenceArea(bool bBreakOnMissing = false)
	{
		return Find<NormalFlowReferenceArea>(bBreakOnMissing);
	}

	public SubRegion getSubRegion()
	{
		return Find<SubRegion>();
	}

	public FFOLine getLine()
	{
		return Find<FFOLine>();
	}

	public ObjectWithAttributes peek()
	{
		return _impl.last();
	}

	/// <summary>
	/// Starts with the outermost item's allocation translation and multiplies in each item in turn.
	/// If containing_reference_area is never met, every item is folded in, and an empty stack
	/// returns null. For a 90 degree rotation the content matrix is about a=0, b=1, c=-1, d=0.
	/// </summary>
	public TransformMatrix getMatrixUpTo(ObjectWithAttributes containing_reference_area)
	{
		TransformMatrix transformMatrix = null;
		foreach (ObjectWithAttributes item in _impl)
		{
			// A new matrix is needed on each pass because the first one becomes transformMatrix
			// itself, so reusing it would overwrite the result.
			TransformMatrix allocationOffset = new TransformMatrix();
			allocationOffset.a = 1f;
			allocationOffset.b = 0f;
			allocationOffset.c = 0f;
			allocationOffset.d = 1f;
			allocationOffset.e = item.allocation_offset_left_edge;
			allocationOffset.f = item.allocation_offset_top_edge;
			if (transformMatrix == null)
			{
				transformMatrix = allocationOffset;
			}
			else
			{
				transformMatrix.multiplyInPlace(allocationOffset);
			}

			// For a rotated item this matrix holds the rotation, translated by the content origin,
			// as in getMatrixFromTo.
			TransformMatrix contentTransform = new TransformMatrix();
			if (item.content_rotation_ccw_degrees == 0f)
			{
				contentTransform.a = 1f;
				contentTransform.b = 0f;
				contentTransform.c = 0f;
				contentTransform.d = 1f;
				contentTransform.e = item.content_offset_left_edge;
				contentTransform.f = item.content_offset_top_edge;
			}
			else
			{
				double radians = FTransform.degreeToRadian(item.content_rotation_ccw_degrees);
				double cos = Math.Cos(radians);
				double sin = Math.Sin(radians);
				contentTransform.a = (float)cos;
				contentTransform.b = (float)sin;
				contentTransform.c = (float)(0.0 - sin);
				contentTransform.d = (float)cos;
				contentTransform.e = item.content_origin_offset_x;
				contentTransform.f = item.content_origin_offset_y;
			}

			transformMatrix.multiplyInPlace(contentTransform);

			// The check comes after the item's own transforms are applied, so the reference area
			// is included in the result.
			if (item == containing_reference_area)
			{
				break;
			}
		}
		return transformMatrix;
	}

	/// <summary>
	/// Starts from identity and skips entries until containing_reference_area is reached.
	/// include_reference_area decides whether that area's own offsets count. The walk stops after
	/// parent. If the reference area is absent, the identity matrix is returned.
	/// </summary>
	public TransformMatrix getMatrixFromTo(ObjectWithAttributes containing_reference_area, bool include_reference_area, ObjectWithAttributes parent)
	{
		TransformMatrix transformMatrix = new TransformMatrix(1f, 0f, 0f, 1f, 0f, 0f);
		bool reachedReferenceArea = false;
		TransformMatrix scratch = new TransformMatrix();
		foreach (ObjectWithAttributes item in _impl)
		{
			if (!reachedReferenceArea)
			{
				if (item != containing_reference_area)
				{
					continue;
				}
				reachedReferenceArea = true;
				if (!include_reference_area)
				{
					continue;
				}
			}
			scratch.a = 1f;
			scratch.b = 0f;
			scratch.c = 0f;
			scratch.d = 1f;
			scratch.e = item.allocation_offset_left_edge;
			scratch.f = item.allocation_offset_top_edge;
			transformMatrix.multiplyInPlace(scratch);
			if (item.content_rotation_ccw_degrees == 0f)
			{
				scratch.a = 1f;
				scratch.b = 0f;
				scratch.c = 0f;
				scratch.d = 1f;
				scratch.e = item.content_offset_left_edge;
				scratch.f = item.content_offset_top_edge;
			}
			else
			{
				double radians = FTransform.degreeToRadian(item.content_rotation_ccw_degrees);
				double cos = Math.Cos(radians);
				double sin = Math.Sin(radians);
				scratch.a = (float)cos;
				scratch.b = (float)sin;
				scratch.c = (float)(0.0 - sin);
				scratch.d = (float)cos;
				scratch.e = item.content_origin_offset_x;
				scratch.f = item.content_origin_offset_y;
			}
			transformMatrix.multiplyInPlace(scratch);
			if (item == parent)
			{
				break;
			}
		}
		return transformMatrix;
	}

	/// <summary>
	/// Scans from the bottom, so the outermost page viewport is returned; null if none.
	/// </summary>
	public PageViewportArea getPageViewportArea()
	{
		for (int i = 0; i < _impl.size(); i++)
		{
			if (_impl[i] is PageViewportArea)
			{
				return (PageViewportArea)_impl[i];
			}
		}
		return null;
	}

	public bool getInsideTableFooter()
	{
		return FooterCount > 0;
	}

	public bool getInsideTableHeader()
	{
		return HeaderCount > 0;
	}

	/// <summary>
	/// Find the nearest ancestor that implements ITextDestination
	/// </summary>
	/// <param name="target"> Search only above this area; null searches the whole stack</param>
	public ITextDestination getTextDestinationAbove(ObjectWithAttributes target)
	{
		// With a null target every entry is eligible. Otherwise only entries nearer the bottom
		// than target are. For example, with [A, B, C], where A and B are text destinations, and
		// target B, the scan passes C and B and returns A. Matching is set after the test, so
		// target itself is never returned.
		bool matching = target == null;
		for (int num = _impl.size() - 1; num >= 0; num--)
		{
			if (matching && _impl[num] is ITextDestination)
			{
				return (ITextDestination)_impl[num];
			}
			if (target == null || _impl[num] == target)
			{
				matching = true;
			}
		}
		return null;
	}

	/// <summary>
	/// Equivalent to getTextDestinationAbove(null): the innermost ITextDestination, or null.
	/// </summary>
	public ITextDestination getTextDestination()
	{
		for (int num = _impl.size() - 1; num >= 0; num--)
		{
			if (_impl[num] is ITextDestination)
			{
				return (ITextDestination)_impl[num];
			}
		}
		return null;
	}
}
