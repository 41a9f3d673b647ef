/*
 * Snapshots selected layout fields of one object so they can be overwritten temporarily and then
 * restored. store records the current value under a name and can be chained. rollback or Dispose
 * writes every recorded value back in storing order. The entries are kept afterward, so a later
 * rollback restores the same snapshot again.
 */
using ibex4.logical;
using ibex4.formattingobjects;

namespace ibex4.utils;

class ValueCache2 : IDisposable
{
    ObjectWithAttributes _source;

    ExtendedList<object> _entries = new ExtendedList<object>();

    public ValueCache2(ObjectWithAttributes source)
	{
		this._source = source;
	}
	public ValueCache2 store(string field)
	{
		CacheEntry ce = new CacheEntry();
		ce.field = field;
		// Names using before and start map to the top and left fields. An unrecognised name still
		// adds an entry, which rollback then ignores.
		if ("allocation_offset_before_edge".Equals(field))
		{
			ce.value = _source.allocation_offset_top_edge;
		}
		else if ("allocation_offset_start_edge".Equals(field))
		{
			ce.value = _source.allocation_offset_left_edge;
		}
		else if ("content_offset_before_edge".Equals(field))
		{
			ce.value = _source.content_offset_top_edge;
		}
		else if ("content_offset_start_edge".Equals(field))
		{
			ce.value = _source.content_offset_left_edge;
		}
		else if ("content_inline_progression_dimension".Equals(field))
		{
			ce.value = _source.content_ipd;
		}
		else if ("allocation_inline_progression_dimension".Equals(field))
		{
			ce.value = _source.allocation_ipd;
		}
		else if ("parent".Equals(field))
		{
			// For this name only the parent reference is kept, and the integer value is left
			// unset.
			ce.parent = _source.getParent();
		}
		_entries.push_back(ce);
		return this;
	}

	public void Dispose()
	{
		this.rollback();
	}

	public void rollback()
	{
		// If a field is stored twice, the entry stored later is applied last and wins.
		foreach ( CacheEntry ce in _entries )
		{
			if ("content_inline_progression_dimension".Equals(ce.field))
			{
				_source.content_ipd = ce.value;
			}
            else if ("allocation_inline_progression_dimension".Equals(ce.field))
			{
				_source.allocation_ipd = ce.value;
			}
			else if ("allocation_offset_before_edge".Equals(ce.field))
			{
				_source.allocation_offset_top_edge = ce.value;
			}
			else if ("allocation_offset_start_edge".Equals(ce.field))
			{
				_source.allocation_offset_left_edge = ce.value;
			}
			else if ("content_offset_before_edge".Equals(ce.field))
			{
				_source.content_offset_top_edge = ce.value;
			}
			else if ("content_offset_start_edge".Equals(ce.field))
			{
				_source.content_offset_left_edge = ce.value;
			}
			else if ("parent".Equals(ce.field))
			{
				_source.setParent(ce.parent);
			}
		}
	}

}
