using System;

namespace ibex4.renderer;

/// <summary>
/// Typed logical page number that can differ from the physical position; unlike FPhysicalPageNum,
/// it defines &lt; and &gt; between two values.
/// </summary>
internal struct FLogicalPageNum : IComparable<FLogicalPageNum>
{
	/// <summary>
	/// The actual page number.
	/// </summary>
	public int Value;

	public FLogicalPageNum(int InValue)
	{
		this.Value = 0;
		this.Value = InValue;
	}

	/// <summary>
	/// Returns the page number as a string.
	/// </summary>
	/// <returns>the page number</returns>
	public override string ToString()
	{
		return Value.ToString();
	}

	/// <summary>
	/// Preincrement
	/// </summary>
	public static FLogicalPageNum operator ++(FLogicalPageNum In)
	{
		// Only the returned copy changes because the struct is passed by value.
		In.Value++;
		return In;
	}

	/// <summary>
	/// Operator+ with integral types
	/// </summary>
	public static FLogicalPageNum operator +(FLogicalPageNum In, int Plus)
	{
		In.Value += Plus;
		return In;
	}

	/// <summary>
	/// Operator% with integral types
	/// </summary>
	public static int operator %(FLogicalPageNum In, int Mod)
	{
		return In.Value % Mod;
	}

	/// <summary>
	/// Operator- for page nums, useful since page numbers don't necessarily represent their actual position
	/// in the book.
	/// </summary>
	/// <param name="InA">the lhs of the expression</param>
	/// <param name="InB">the rhs of the expression</param>
	/// <returns>the number of logical pages between the LHS and RHS numbers</returns>
	public static FLogicalPageNum operator -(FLogicalPageNum InA, FLogicalPageNum InB)
	{
		// The difference can be negative. Example: 10 - 12 gives -2.
		return new FLogicalPageNum(InA.Value - InB.Value);
	}

	public static bool operator ==(FLogicalPageNum InA, FLogicalPageNum InB)
	{
		return InA.Value == InB.Value;
	}

	public static bool operator ==(FLogicalPageNum InA, int InB)
	{
		return InA.Value == InB;
	}

	public static bool operator ==(int InA, FLogicalPageNum InB)
	{
		return InA == InB.Value;
	}

	public static bool operator !=(int InA, FLogicalPageNum InB)
	{
		return !(InA == InB.Value);
	}

	public static bool operator !=(FLogicalPageNum InA, int InB)
	{
		return !(InA.Value == InB);
	}

	public bool Equals(FLogicalPageNum other)
	{
		return Value == other.Value;
	}

	public static FLogicalPageNum Max(FLogicalPageNum A, FLogicalPageNum B)
	{
		return new FLogicalPageNum(Math.Max(A.Value, B.Value));
	}

	public override int GetHashCode()
	{
		return Value.GetHashCode();
	}

	/// <summary>
	/// Friend comparison operator between a FLogicalPageNum and an integral type.
	/// </summary>
	public static bool operator <(FLogicalPageNum InA, int InValue)
	{
		return InA.Value < InValue;
	}

	/// <summary>
	/// Friend comparison operator between two FLogicalPageNum values
	/// </summary>
	public static bool operator <=(FLogicalPageNum InA, FLogicalPageNum InB)
	{
		return InA.Value <= InB.Value;
	}

	/// <summary>
	/// Friend comparison operator between two FLogicalPageNum values
	/// </summary>
	public static bool operator >=(FLogicalPageNum InA, FLogicalPageNum InB)
	{
		return InA.Value >= InB.Value;
	}

	public static bool operator <=(FLogicalPageNum InA, int InB)
	{
		return InA.Value <= InB;
	}

	public static bool operator >=(FLogicalPageNum InA, int InB)
	{
		return InA.Value >= InB;
	}

	/// <summary>
	/// Friend comparison operator between a FLogicalPageNum and an integral type.
	/// </summary>
	public static bool operator >(FLogicalPageNum InA, int InValue)
	{
		return InA.Value > InValue;
	}

	/// <summary>
	/// Friend comparison operator between two FLogicalPageNum values
	/// </summary>
	public static bool operator >(FLogicalPageNum InA, FLogicalPageNum InB)
	{
		return InA.Value > InB.Value;
	}

	/// <summary>
	/// Friend comparison operator between two FLogicalPageNum values
	/// </summary>
	public static bool operator <(FLogicalPageNum InA, FLogicalPageNum InB)
	{
		return InA.Value < InB.Value;
	}

	public static bool operator !=(FLogicalPageNum InA, FLogicalPageNum InB)
	{
		return !(InA.Value == InB.Value);
	}

	/// <summary>
	/// We cannot compare the Value between objects since most comparision operators
	/// have an overload for (FLogicalPageNum,FLogicalPageNum).
	/// </summary>
	public override bool Equals(object obj)
	{
		// ValueType.Equals matches only another boxed FLogicalPageNum with the same Value, never
		// an int.
		return base.Equals(obj);
	}

	public int CompareTo(FLogicalPageNum other)
	{
		return Value.CompareTo(other.Value);
	}
}
