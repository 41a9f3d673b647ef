/*
 * Anything that runs its query for a given date.
 */
using System;
using System.Threading.Tasks;

namespace Yummy.Client.UI
{
	public interface ILoadByDate
	{
		Task RunQuery(DateTime date);
	}

}
