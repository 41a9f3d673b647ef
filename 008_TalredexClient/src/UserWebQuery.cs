/*
 * Fetches the WappUser from the "user" endpoint. No user id is sent, so the server must identify
 * the user from the request itself.
 */
using Talredex.Security;

namespace Talredex.Client
{
    public class UserWebQuery
    {
        private readonly ApiClient apiClient;
        
        public UserWebQuery(ApiClient apiClient)
        {
            this.apiClient = apiClient;            
        }  
        
        public Task<Result<WappUser>> GetCurrent()
        {     
            return apiClient.GetResultAsync<WappUser>($"user");
        }
    }
}
