/*
 * ExtendedList<T> wraps List<T> with snake_case, stack-like and Java-style calls plus
 * null-tolerant static size and emptiness checks, and Iterator walks any IList by index. Every
 * ExtendedList, of any element type, takes a fresh number from the one static counter in SeedBase
 * when built, including copies, clones and results of Reversed, tail and subset. find,
 * insert_before and insert_after compare references, while contains and remove use List<T>
 * equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ibex4.collections;
using ibex4.interfaces;
using ibex4.logical;

namespace ibex4.formattingobjects;

internal class Util
{
    public static bool empty<T>(ExtendedList<T> list)
    {
        // Null counts as empty.
        return  list is null || list.Count == 0;
    }
}

internal class SeedBase  // due to java not having static classes or default values for static
{
    public SeedBase() { }
    /// <summary>
    /// Shared by lists of every T; post-increment gives the first list 1, the next 2.
    /// </summary>
    public static int __seed = 1;
}

internal class ExtendedList<T> : List<T>, ICloneable
{
    public int sequence = SeedBase.__seed++;
#region constructors
    public ExtendedList() : base()
    {

    }

    /// <summary>
    /// Only items of type T are copied; others, nulls included, are skipped, and a null collection
    /// gives an empty list.
    /// </summary>
    public ExtendedList(ICollection other)
    {
        if (other != null)
        {
            foreach (object docking_list_item in other)
            {
                if (docking_list_item is T)
                {
                    base.Add((T)docking_list_item);
                }
            }
        }
    }

    public ExtendedList(ExtendedList<T> other)
    {
        foreach (T element in other)
        {
            push_back(element);
        }
    }

    #endregion
            
    /// <summary>
    /// Static forms accept null: size returns 0 and empty returns true for a missing list.
    /// </summary>
    public static int size(ExtendedList<T> list)
    {
        if (list == null)
        {
            return 0;
        }
        return list.size();
    }

    public static bool empty(ExtendedList<T> list)
    {
        if (list == null)
        {
            return true;
        }
        return list.empty();
    }

    public int size()
    {
        return Count;
    }

    public void clear()
    {
        Clear();
    }
        
    public ExtendedList<T> push_back(T item)
    {
        // FO programmers refer to stack operations but our list does not have
        // the functions traditionaly associated with stacks
        Add(item);
        return this;
    }

    /// <summary>
    /// Inserts ahead of the first element that is the same reference as before; with no match
    /// nothing is added.
    /// </summary>
    public void insert_before(T before, T insert_this)
    {                
        for (int i = 0; i < Count; i++)
        {
            if ((object)getAt(i) == (object)before)
            {
                Insert(i, insert_this);
                return;
            }
        }
    }




    public void push_front(T item)
    {
        Insert(0, item);
    }

    /// <summary>
    /// Each element goes to the front in turn, so the order flips: pushing [a, b, c] onto [x] gives
    /// [c, b, a, x].
    /// </summary>
    public void push_front_range(ExtendedList<T> other)
    {
        foreach (T element in other)
        {
            push_front(element);
        }
    }

    public bool empty()
    {           
        return Count == 0;
    }

    public bool contains(T element)
    {
        return Contains(element);
    }


    /// <summary>
    /// The finished check follows every element, visitable or not, so a visitor can stop the walk
    /// early.
    /// </summary>
    public void accept(IVisitor visitor)
    {
        if (Count < 1)
            return;

        foreach (T e in this)
        {
            if (e is IVisitable)
            {
                ((IVisitable)e).accept(visitor);
            }
            if (visitor.getFinished())
            {
                return;
            }

        }
    }
       
    /// <summary>
    /// A list of 5 with len 2 loses 3 items from index 2; len at or above Count changes nothing.
    /// </summary>
    public void truncate(int len)
    {
        if (len < Count)
        {
            RemoveRange(len, Count - len);
        }
    }

    /// <summary>
    /// reverses the order of the list by copyint the list elements in a reversed order
    /// </summary>
    /// <returns></returns>
    public ExtendedList<T> Reversed()
    {
        ExtendedList<T> reversed = new ExtendedList<T>();
        var array = ToArray();
        for (int i = array.Length - 1; i >= 0; --i)
        {
            reversed.push_back(array[i]);
        }
        return reversed;
    }

    /// <summary>
    /// more efficient when removing the first element than remove
    /// as it does not have to search for the element
    /// </summary>
    /// <param name="index"></param>
    public void remove_at(int index)
    {
        // An index at or past Count is ignored rather than throwing.
        if (index < Count)
        {
            RemoveAt(index);
        }
    }


    /// return the last element of the list withou   removing it from the list
    /// <returns></returns>
    public T last()
    {
        // Unlike first, an empty list throws here, since the index is -1.
        return this[ Count-1 ];
    }
        
    public object last_untyped()
    {
        return last();
    }

    /// return the first element of the list withou   removing it from the list
    /// <returns></returns>
    public T first()
    {
        if (Count == 0) return default(T);
        return this[0];
    }

    public object getAtUntyped(int index)
    {
        return this[index];
    }

    public void setAt(int index, T ob)
    {
        this[index] = ob;
    }

    public T getAt(int index)
    {            
        return this[index];
    }

    public T remove_first()
    {
        T product = this[0];
        RemoveAt(0);
        return product;
    }

    public void remove_first_n(int n)
    {
        // n larger than Count throws once the list runs out.
        for (; n > 0; --n)
        {
            RemoveAt(0);
        }
    }

    public void remove(T obj)
    {
        base.Remove(obj);
    }

    public void remove_last()
    {
        if (Count > 0)
        {
            RemoveAt(Count - 1);
        }
    }



    /// <summary>
    /// Counting is checked before break_out, so the element that stops the walk is still counted if
    /// include_in_total accepts it.
    /// </summary>
    public int count(ListCounter counter)
    {
        int result = 0;
        if (!empty())
        {
            foreach (T child in this)
            {                                                  
                if (counter.include_in_total(child))
                {
                    result++;
                }
                if (counter.break_out(child))
                {
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Only ICloneable elements are deep copied; others are left out, so the copy can be shorter.
    /// </summary>
    public virtual object Clone()
    {
        ExtendedList<T> copy = new ExtendedList<T>();
        foreach (T child in this)
        {
            if (child is ICloneable)
            {
                ICloneable clonable = (ICloneable)child;
                copy.Add((T)clonable.Clone());
            }
        }
        return copy;
    }


    public void add_range(ExtendedList<T> other)
    {
        AddRange(other);
    }
        
    public void add_range_front(ExtendedList<T> other)
    {
        InsertRange(0, other);
    }

    /// <summary>
    /// The foreach casts each item to T, so an item of another type throws; a null source adds
    /// nothing.
    /// </summary>
    public void add_range(IEnumerable other)
    {
        if (other != null)
        {
            foreach (T element in other)
            {
                push_back(element);
            }
        }
    }

    /// <summary>
    /// Inserts after every element that is the same reference as existing, not only the first.
    /// </summary>
    public void insert_after(T existing, T inserted)
    {            
        for (int i = 0; i < Count; i++)
        {
            if ((object)this[i] == (object)existing)
            {
                Insert(i + 1, inserted);                    
            }
        }
    }

    public int find(T existing)
    {
        for (int i = 0; i < Count; i++)
        {
            if ((object)this[i] == (object)existing)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// include_in_subset runs before finished, so the element at which the selector finishes can
    /// still be part of the result.
    /// </summary>
    public ExtendedList<T> subset(ListSelector selector)
    {
        ExtendedList<T> result = new ExtendedList<T>();
        if (!this.empty())
        {
            for (int i = 0; i < (this.size()); i++)
            {
                T child = this[i];
                if (selector.include_in_subset(child))
                {
                    result.Add(child);
                }
                if (selector.finished())
                {
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Null arguments are dropped, so the result holds zero, one or two items.
    /// </summary>
    public static ExtendedList<T> make2ObjectList(T one, T two)
    {
        ExtendedList<T> list = new ExtendedList<T>();
        if (one != null)
        {
            list.push_back(one);
        }
        if (two != null)
        {
            list.push_back(two);
        }
        return list;
    }

    public static ExtendedList<T> make1ObjectList(T one)
    {
        ExtendedList<T> list = new ExtendedList<T>();
        if (one != null)
        {
            list.push_back(one);
        }
        return list;
    }

    /// <summary>
    /// With 5 items and n 2 the result holds items 2, 3 and 4; n at or past Count gives an empty
    /// list.
    /// </summary>
    public ExtendedList<T> tail(int n)
    {
        ExtendedList<T> output = new ExtendedList<T>();
        for (int i = n; i < Count; i++)
        {
            output.push_back(this[i]);
        }
        return output;
    }

    /// <summary>
    /// A Java-style forward iterator over the list as it stands.
    /// </summary>
    public Iterator iterator()
    {
        // The iterator keeps a reference to this list and reads it by index, so later changes to
        // the list show through.
        return new Iterator(this);
    }
}

/// <summary>
/// Forward iterator over a list: hasNext() then next() for each element in order.
/// </summary>
internal class Iterator
{
    private readonly IList _list;
    private int _next;

    public Iterator(IList list)
    {
        _list = list;
    }

    public bool hasNext()
    {
        return _next < _list.Count;
    }

    public object next()
    {
        // Past the end this throws, so callers check hasNext first.
        return _list[_next++];
    }
}
