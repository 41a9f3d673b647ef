using System.Text;
using ibex4.collections;
using ibex4.constants;
using ibex4.interfaces;
using ibex4.logical;
using ibex4.properties;
using ibex4.reading.ps;
using ibex4.regions;
using ibex4.formattingobjects;
using ibex4.formattingobjects.inline;
using ibex4.formattingobjects.tables;
using ibex4.intermediateformat;
using ibex4.regularex;
using ibex4.renderer;
using System;

namespace ibex4.xml;

/// <summary>
/// Call back class which sets up the parser and implements parsing callback functions.
/// Holds he area stack - the stack which holds parent child relationships in the area tree.
/// </summary>
internal class XMLContext
{

	/// <summary>
	/// The main stack holds only element objects; the wrapper stack also holds inline wrappers such
	/// as basic-link that never go on the main stack.
	/// </summary>
	private AreaStack _main_stack = new AreaStack();
	private AreaStack _stack_with_wrappers = new AreaStack();
	/// <summary>
	/// The top element of the inline stack is the 'closest' element an inline element could pick up its inheritance from.
	/// </summary>
	private AreaStack _prevailing_inlines = new AreaStack();

    private String _local_name;

	public FlowReader flow_reader;
	public IFIterator current_itr;
	public Assembler assembler;
	public FODocument_Implementation document;

	/// <summary>
	/// Returns null on an empty stack rather than throwing.
	/// </summary>
	public ObjectWithAttributes peek()
	{
		if (_main_stack.size() == 0)
       	{
			   return null;
		}
		return _main_stack.peek();
	}

	public int getMainStackSize()
	{
		return _main_stack.size();
	}

	public int getWrapperStackSize()
	{
		return _stack_with_wrappers.size();
	}

	/// <summary>
	/// Keeps both stacks in step; pop() relies on this pairing and pops both.
	/// </summary>
	public void push(ObjectWithAttributes e)
	{
		_main_stack.push(e);
		_stack_with_wrappers.push(e);
	}

	/// <summary>
	/// Used by footnotes to push an object whilst doing a dry-run, prevents what is on the wrapper stack from
	/// influcencing the counting of list labels.
	/// </summary>
	/// <param name="e"></param>
	public void pushMainStackOnly(ObjectWithAttributes e)
	{
		_main_stack.push(e);
	}

	/// <summary>
	/// This is to handle the creation of unclosed elements in wrapper-stack
	/// this function does not process ChangeBarBegin or ChangeBarEnd
	/// </summary>
	/// <param name="e"></param>
	public void pushWrapper(ObjectWithAttributes e)
	{
		// Inline wrappers are also recorded as prevailing inlines so later inline content can
		// inherit from the nearest one.
		_stack_with_wrappers.push( e );
		if ( e is FOInline )
		{
			_prevailing_inlines.push(e);
		}
	}

	/// <summary>
	/// Used by footnotes to push an object whilst doing a dry-run, prevents what is on the main stack from
	/// influcencing the counting of list labels.
	/// </summary>
	/// <param name="e"></param>
	public void pushWrapperStackOnly(ObjectWithAttributes e)
	{
		_stack_with_wrappers.push(e);
	}

	/// <summary>
	/// Only pops the prevailing-inline stack when the popped wrapper is an FOInline, keeping the
	/// two stacks paired; returns null for any other wrapper.
	/// </summary>
	public ObjectWithAttributes popWrapper()
	{
		if (_stack_with_wrappers.pop() is FOInline)
		{
			return _prevailing_inlines.pop();
		}
		return null;
	}

	public AreaStack getPrevailingInlines()
	{
		return _prevailing_inlines;
	}

	public ObjectWithAttributes peekWrapperStack()
	{
		if (_stack_with_wrappers.size() == 0)
		{
			return null;
		}
		return _stack_with_wrappers.peek();
	}

	/// <summary>
	/// Normal pop.
	/// </summary>
	/// <returns></returns>
	public ObjectWithAttributes pop()
	{
		// Assumes the top entry was pushed with push(), so both stacks hold it; popping after a
		// main-only push would unbalance the wrapper stack.
		ObjectWithAttributes o = _main_stack.pop();
		_stack_with_wrappers.pop();
		return o;
	}

	/// <summary>
	/// the top item on the stack if it is a TextDestination, otherwise null.
	/// </summary>
	/// <returns>ITextDestination</returns>
    public ITextDestination peekTextDestination()
    {
        if (_main_stack.size() == 0)
        {
            return null;
        }
        object obj = _main_stack.peek();
        if (obj is ITextDestination)
        {
            return (ITextDestination)obj;
        }
        return null;
    }

	/// <summary>
	/// walk down the area tree from the top of the stack until we either pass the 'target' or find a text destination
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public ITextDestination getTextDestinationAbove(ObjectWithAttributes target)
	{
		return _main_stack.getTextDestinationAbove(target);
	}

	public ITextDestination getTextDestination()
	{
		return _main_stack.getTextDestination();
	}

	/// <summary>
	/// Empty string when no iterator is set, so messages still read cleanly.
	/// </summary>
	public string getXMLLocation()
	{
		StringBuilder s = new StringBuilder();
		if (current_itr != null)
		{
			s.Append("line ").Append(current_itr.getLineNumber()).Append(" pos ").Append(current_itr.getLinePosition());
		}
		return s.ToString();
	}
	
	public void setLocalName(String arg)
	{
		_local_name = arg;    	
	}
	public String getLocalName()
	{
		return _local_name;
	}

    public ExtendedList<ObjectWithAttributes> getStackForIteration()
    {
        // Reversed so iteration runs from the innermost element outwards; the copy lets callers
        // walk it while the stack changes.
        return _main_stack.getImplStackCopy().Reversed();
    }

	/// <summary>
	/// Returns the nearest explicitly set value, not an inherited one; null when no element on the
	/// stack sets it.
	/// </summary>
	public Property getAttributeGoingBackUpStack(int id)
	{
		ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
			if (o.GetHasPropertyNotInherited(id))
			{
				return o.internalGet(id);
			}
		}
		return null;
	}

	public FORegion getContainingRegion()
	{
		ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
			if (o is FORegion)
			{
				return (FORegion)o;
			}
		}
		return null;
	}

    public ObjectWithAttributes getContainingReferenceArea()
    {
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
        foreach (ObjectWithAttributes o in lst)
        {
            if (o is AReferenceArea)
            {
                return o;
            }
        }
        return null;
    }

    public FOTableHeaderOrFooter getContainingTableHeaderOrFooter()
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
            if (o is FOTableHeaderOrFooter)
			{
				return (FOTableHeaderOrFooter)o;
			}
		}
		return null;
	}

    public FOTableBody getContainingTableBody()
    {
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
        foreach (ObjectWithAttributes o in lst)
        {
            if (o is FOTableBody)
            {
                return (FOTableBody)o;
            }
        }
        return null;
    }

    public FOListBlock getContainingListBlock()
    {
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
        foreach (ObjectWithAttributes o in lst)
        {
            if (o is FOListBlock)
            {
                return (FOListBlock)o;
            }
        }
        return null;
    }

    public FOBlock getContainingBlock()
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
            if (o is FOBlock)
			{
				return (FOBlock)o;
			}
		}
		return null;
	}

	public FOTable getContainingTable()
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
            if (o is FOTable)
			{
				return (FOTable)o;
			}
		}
		return null;
	}

    public FOStaticContent getContainingStaticContent()
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
            if (o is FOStaticContent)
			{
				return (FOStaticContent)o;
			}
		}
		return null;
	}


	public AbstractFlowOrStaticContent getContainingFlowOrStaticContent()
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
            if (o is AbstractFlowOrStaticContent)
			{
				return (AbstractFlowOrStaticContent)o;
			}
		}
		return null;
	}


    public FOIndexPageCitationList getContainingIndexPageCitationList()
    {
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
        foreach (ObjectWithAttributes o in lst)
        {
            if (o is FOIndexPageCitationList)
            {
                return (FOIndexPageCitationList)o;
            }
        }
        return null;
    }

	public FOIndexKeyReference getContainingIndexKeyReference()
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
            if (o is FOIndexKeyReference)
			{
				return (FOIndexKeyReference)o;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches exact runtime types only, so subclasses of a listed type are not found.
	/// </summary>
	public ObjectWithAttributes getGoingBackUpStack(Type[] requiredTypes)
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
			Type typ = o.GetType();
			for (int i = 0; i < requiredTypes.Length; i++)
			{
				if (typ.Equals(requiredTypes[i]))
				{
					return o;
				}
			}
		}
        return null;
	}

	/// <summary>
	/// Stops at the first element matching a fail type; a required type is checked first, so a type
	/// in both lists is returned.
	/// </summary>
	public ObjectWithAttributes getGoingBackUpStack(Type[] requiredTypes, Type[] failTypes)
	{
        ExtendedList<ObjectWithAttributes> lst = getStackForIteration();
		foreach(ObjectWithAttributes o in lst) 
		{
			Type typ = o.GetType();
			for (int i = 0; i < requiredTypes.Length; i++)
			{
				if (typ.Equals(requiredTypes[i]))
				{
					return o;
				}
			}
			for (int i = 0; i < failTypes.Length; i++)
			{
				if (typ.Equals(failTypes[i]))
				{
					return null;
				}
			}
		}
		return null;
	}

	public AreaStack getFOStack()
	{
		return _main_stack;
	}



    public ObjectWithAttributes popMainStackOnly()
    {
        return _main_stack.pop();
    }

    public ObjectWithAttributes popWrapperStackOnly()
    {
        return _stack_with_wrappers.pop();
    }
}
