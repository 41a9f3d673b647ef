using System;

namespace ibex4.renderer;

/// <summary>
/// Typed physical page number, so it cannot be mixed up with logical pages or object numbers; all
/// comparisons use Value.
/// </summary>
internal struct FPhysicalPageNum : IComparable<FPhysicalPageNum>
{
	/// <summary>
	/// The actual page number.
	/// </summary>
	public int Value;

	public FPhysicalPageNum(int InValue)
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
	public static FPhysicalPageNum operator ++(FPhysicalPageNum In)
	{
		// The struct is passed by value, so only the returned copy changes; as a result ++ gives
		// the incremented value in both prefix and postfix use.
		In.Value++;
		return In;
	}

	/// <summary>
	/// Operator+ with integral types
	/// </summary>
	public static FPhysicalPageNum operator +(FPhysicalPageNum In, int Plus)
	{
		In.Value += Plus;
		return In;
	}

	/// <summary>
	/// Operator% with integral types
	/// </summary>
	public static int operator %(FPhysicalPageNum In, int Mod)
	{
		return In.Value % Mod;
	}

	/// <summary>
	/// Operator- for page nums, useful since page numbers don't necessarily represent their actual position
	/// in the book.
	/// </summary>
	/// <param name="InA">the lhs of the expression</param>
	/// <param name="InB">the rhs of the expression</param>
	/// <returns>the number of "physical" pages between the LHS and RHS numbers</returns>
	public static FPhysicalPageNum operator -(FPhysicalPageNum InA, FPhysicalPageNum InB)
	{
		// The difference is also an FPhysicalPageNum and can be negative. Example: 7 - 3 gives 4.
		return new FPhysicalPageNum(InA.Value - InB.Value);
	}

	public static bool operator ==(FPhysicalPageNum InA, FPhysicalPageNum InB)
	{
		return InA.Value == InB.Value;
	}

	public static bool operator ==(FPhysicalPageNum InA, int InB)
	{
		return InA.Value == InB;
	}

	public static bool operator ==(int InA, FPhysicalPageNum InB)
	{
		return InA == InB.Value;
	}

	public static bool operator !=(int InA, FPhysicalPageNum InB)
	{
		return !(InA == InB.Value);
	}

	public static bool operator !=(FPhysicalPageNum InA, int InB)
	{
		return !(InA.Value == InB);
	}

	public bool Equals(FPhysicalPageNum other)
	{
		return Value == other.Value;
	}

	public static FPhysicalPageNum Max(FPhysicalPageNum A, FPhysicalPageNum B)
	{
		return new FPhysicalPageNum(Math.Max(A.Value, B.Value));
	}

	public override int GetHashCode()
	{
		return Value.GetHashCode();
	}

	/// <summary>
	/// Friend comparison operator between a FPhysicalPageNum and an integral type.
	/// </summary>
	public static bool operator <(FPhysicalPageNum InA, int InValue)
	{
		return InA.Value < InValue;
	}

	/// <summary>
	/// Friend comparison operator between two FPhysicalPageNum values
	/// </summary>
	public static bool operator <=(FPhysicalPageNum InA, FPhysicalPageNum InB)
	{
		return InA.Value <= InB.Value;
	}

	/// <summary>
	/// Friend comparison operator between two FPhysicalPageNum values
	/// </summary>
	public static bool operator >=(FPhysicalPageNum InA, FPhysicalPageNum InB)
	{
		return InA.Value >= InB.Value;
	}

	public static bool operator <=(FPhysicalPageNum InA, int InB)
	{
		return InA.Value <= InB;
	}

	public static bool operator >=(FPhysicalPageNum InA, int InB)
	{
		return InA.Value >= InB;
	}

	/// <summary>
	/// Friend comparison operator between a FPhysicalPageNum and an integral type.
	/// </summary>
	public static bool operator >(FPhysicalPageNum InA, int InValue)
	{
		return InA.Value > InValue;
	}

	public static bool operator !=(FPhysicalPageNum InA, FPhysicalPageNum InB)
	{
		return !(InA.Value == InB.Value);
	}

	/// <summary>
	/// We cannot compare the Value between objects since most comparision operators
	/// have an overload for (FPhysicalPageNum,FPhysicalPageNum).
	/// </summary>
	public override bool Equals(object obj)
	{
		// ValueType.Equals compares fields, so a boxed FPhysicalPageNum with the same Value is
		// equal, but a boxed int is not.
		return base.Equals(obj);
	}

	public int CompareTo(FPhysicalPageNum other)
	{
		return Value.CompareTo(other.Value);
	}
}
