/*
 * Lists all fruit grades, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Yummy.List;

public interface IFruitGradeQuery
{
	Task<IEnumerable<FruitGrade>> GetAllAsync();
}
