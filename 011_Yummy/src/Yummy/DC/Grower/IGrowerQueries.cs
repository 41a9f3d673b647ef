/*
 * Synchronous grower reads: by id, a summary, a name search, paged summaries (limit 50 from start
 * 1 by default) and counts.
 */
using System.Collections.Generic;

namespace Yummy.DC.Grower;

public interface IGrowerQueries
{
	Grower Get(int id);
	GrowerSummary GetSummary(int id);
	IEnumerable<GrowerSummary> Search(string name);
	IEnumerable<GrowerSummary> GetSummaries(int limit = 50, int start = 1);
	int CountAll();
	int CountActive();
}
