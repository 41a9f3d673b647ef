/*
 * Writes a consignment either through Save or through Create with a caller-supplied Guid.
 */
using System;

namespace Yummy.DC.Grower;

public interface IGrowerConsignmentWriteService
{
	void Save(GrowerConsignmentDTO con);
	void Create(Guid guid, GrowerConsignmentDTO conNote);
}
