/*
 * Reads the GST rate, the super rate and the whole organisation config as of a given date.
 */
using System;
using System.Threading.Tasks;

namespace Yummy.Central;

public interface IOrgConfigQuery
{
	Task<decimal> GetGSTRateAsync(System.DateTime asOfDate);
	
	Task<OrgConfig> GetCurrentConfig(System.DateTime asOfDate);

	Task<decimal> GetSuperRateAsync(System.DateTime asOfDate);
}
