/*
 * Declares a unit of recorded work as a timestamp and a unit id.
 */
namespace Yummy.Performance;

public interface IPieceOfWork
{
    DateTime RecordedAt { get; }
    int UnitId { get; }
}
