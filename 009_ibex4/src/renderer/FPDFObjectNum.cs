using System;

namespace ibex4.renderer;

/// <summary>
/// Typed PDF object number, so it is not confused with page numbers; the operators act on Value
/// alone.
/// </summary>
internal struct FPDFObjectNum : IComparable<FPDFObjectNum>
{
	/// <summary>
	/// The actual object number.
	/// </summary>
	public int Value;

	public FPDFObjectNum(int InValue)
	{
		this.Value = 0;
		this.Value = InValue;
	}

	/// <summary>
	/// Returns the object number as a string.
	/// </summary>
	/// <returns>the object number</returns>
	public override string ToString()
	{
		return Value.ToString();
	}

	/// <summary>
	/// Preincrement
	/// </summary>
	public static FPDFObjectNum operator ++(FPDFObjectNum In)
	{
		// Only the returned copy changes because the struct is passed by value.
		In.Value++;
		return In;
	}

	/// <summary>
	/// Operator+ with integral types
	/// </summary>
	public static FPDFObjectNum operator +(FPDFObjectNum In, int Plus)
	{
		// No overflow check in the default unchecked context. Example: int.MaxValue + 1 wraps to
		// int.MinValue.
		In.Value += Plus;
		return In;
	}

	/// <summary>
	/// Operator% with integral types
	/// </summary>
	public static int operator %(FPDFObjectNum In, int Mod)
	{
		return In.Value % Mod;
	}

	/// <summary>
	/// Operator- for object numbers.
	/// </summary>
	/// <param name="InA">the lhs of the expression</param>
	/// <param name="InB">the rhs of the expression</param>
	/// <returns>the difference between the LHS and RHS numbers</returns>
	public static FPDFObjectNum operator -(FPDFObjectNum InA, FPDFObjectNum InB)
	{
		return new FPDFObjectNum(InA.Value - InB.Value);
	}

	public static bool operator ==(FPDFObjectNum InA, FPDFObjectNum InB)
	{
		return InA.Value == InB.Value;
	}

	public static bool operator ==(FPDFObjectNum InA, int InB)
	{
		return InA.Value == InB;
	}

	public static bool operator ==(int InA, FPDFObjectNum InB)
	{
		return InA == InB.Value;
	}

	public static bool operator !=(int InA, FPDFObjectNum InB)
	{
		return !(InA == InB.Value);
	}

	public static bool operator !=(FPDFObjectNum InA, int InB)
	{
		return !(InA.Value == InB);
	}

	public bool Equals(FPDFObjectNum other)
	{
		return Value == other.Value;
	}

	public static FPDFObjectNum Max(FPDFObjectNum A, FPDFObjectNum B)
	{
		return new FPDFObjectNum(Math.Max(A.Value, B.Value));
	}

	public override int GetHashCode()
	{
		return Value.GetHashCode();
	}

	/// <summary>
	/// Friend comparison operator between a FPDFObjectNum and an integral type.
	/// </summary>
	public static bool operator <(FPDFObjectNum InA, int InValue)
	{
		return InA.Value < InValue;
	}

	/// <summary>
	/// Friend comparison operator between two FPDFObjectNum values
	/// </summary>
	public static bool operator <=(FPDFObjectNum InA, FPDFObjectNum InB)
	{
		return InA.Value <= InB.Value;
	}

	/// <summary>
	/// Friend comparison operator between two FPDFObjectNum values
	/// </summary>
	public static bool operator >=(FPDFObjectNum InA, FPDFObjectNum InB)
	{
		return InA.Value >= InB.Value;
	}

	public static bool operator <=(FPDFObjectNum InA, int InB)
	{
		return InA.Value <= InB;
	}

	public static bool operator >=(FPDFObjectNum InA, int InB)
	{
		return InA.Value >= InB;
	}

	/// <summary>
	/// Friend comparison operator between a FPDFObjectNum and an integral type.
	/// </summary>
	public static bool operator >(FPDFObjectNum InA, int InValue)
	{
		return InA.Value > InValue;
	}

	/// <summary>
	/// Friend comparison operator between two FPDFObjectNum values
	/// </summary>
	public static bool operator >(FPDFObjectNum InA, FPDFObjectNum InB)
	{
		return InA.Value > InB.Value;
	}

	/// <summary>
	/// Friend comparison operator between two FPDFObjectNum values
	/// </summary>
	public static bool operator <(FPDFObjectNum InA, FPDFObjectNum InB)
	{
		return InA.Value < InB.Value;
	}

	public static bool operator !=(FPDFObjectNum InA, FPDFObjectNum InB)
	{
		return !(InA.Value == InB.Value);
	}

	/// <summary>
	/// We cannot compare the Value between objects since most comparision operators
	/// have an overload for (FPDFObjectNum,FPDFObjectNum).
	/// </summary>
	public override bool Equals(object obj)
	{
		// ValueType.Equals matches only another boxed FPDFObjectNum with the same Value, never an
		// int.
		return base.Equals(obj);
	}

	public int CompareTo(FPDFObjectNum other)
	{
		return Value.CompareTo(other.Value);
	}
}
