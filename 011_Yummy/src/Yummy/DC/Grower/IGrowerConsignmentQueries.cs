/*
 * Synchronous reads of grower consignments: one by id, its history, its line items, a reference
 * search, paged summaries and counts.
 */
using System;
using System.Collections.Generic;

namespace Yummy.DC.Grower;

public interface IGrowerConsignmentQueries
{
	GrowerConsignmentDTO Get(int id);
	IEnumerable<GrowerConsignmentSummary> SearchByReference(string name);
	IEnumerable<GrowerConsignmentDTO> GetHistory(int id);
	/// <summary>
	/// Called with no arguments, this asks for limit 50 and start 1.
	/// </summary>
	IEnumerable<GrowerConsignmentSummary> GetSummaries(int limit = 50, int start = 1);
	IEnumerable<GrowerConsignmentLineItemDTO> GetLineItems(int consignmentId);
	int GetConsignmentAutoInteger(Guid conNoteGuid);
	int CountAll();
	int CountCurrent();
}
