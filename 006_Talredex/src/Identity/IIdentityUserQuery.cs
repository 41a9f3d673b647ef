/*
 * Declares user lookups: all users as summaries, or one user's detail by id or username.
 */
using System.Threading.Tasks;

namespace Talredex.Identity
{
    public interface IIdentityUserQuery
    {
        Task<Result<IdentityUserSummary[]>> GetAllAsync();
        Task<Result<IdentityUserDetail>> GetAsync(string userId);
        Task<Result<IdentityUserDetail>> GetByUsernameAsync(string username);
    }
}
