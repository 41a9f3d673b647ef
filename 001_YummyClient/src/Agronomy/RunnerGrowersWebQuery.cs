/*
 * Loads every runner grower from the runnergrower/all endpoint in a single request and returns the
 * server's list as it arrives.
 */
#nullable enable
using Yummy.List;
using Yummy.Types;

namespace Yummy.Client.Agronomy
{
	public class RunnerGrowersWebQuery: IRunnerGrowerQuery
	{
		private readonly YummyWebApiClient webApi;
		private const string path = "runnergrower";

		public RunnerGrowersWebQuery(YummyWebApiClient webApi)
		{
			this.webApi = webApi;
		}

		public async Task<List<RunnerGrower>> GetAllAsync()
		{
			return await webApi.GetAsync<List<RunnerGrower>>("runnergrower/all", 30);
		}
	}
}
