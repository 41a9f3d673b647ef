/*
 * Hands out a next number as a nullable int, so callers must handle null.
 */
namespace Yummy.App;

public interface INumberQuery
{
	int? GrabNextNumber();

}
