/*
 * Case transforms that can be applied to text: capitalize, uppercase, lowercase.
 */
namespace ibex4.constants
{
	enum eTextTransform
	{
		capitalize,
		uppercase,
		lowercase
	}
}
