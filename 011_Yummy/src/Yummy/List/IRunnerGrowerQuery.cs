/*
 * Declares one call that loads every RunnerGrower as a list, with no arguments.
 */
namespace Yummy.List
{
    public interface IRunnerGrowerQuery
    {
        Task<List<RunnerGrower>> GetAllAsync();
    }
}
