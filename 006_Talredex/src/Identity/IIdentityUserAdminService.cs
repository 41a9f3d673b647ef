/*
 * Declares user administration: creating a user returns its detail, while role, permission and
 * organisation-link changes return a plain Result.
 */
using System.Threading.Tasks;

namespace Talredex.Identity
{
    public interface IIdentityUserAdminService
    {
        Task<Result<IdentityUserDetail>> CreateUserAsync(CreateUserCommand command);
        Task<Result> AssignRoleAsync(AssignUserRoleCommand command);
        Task<Result> GrantPermissionAsync(GrantUserPermissionCommand command);
        Task<Result> LinkUserToOrgAsync(LinkUserToOrgCommand command);
    }
}
