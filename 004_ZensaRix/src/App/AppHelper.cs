/*
 * Writes login choices to the local user config and saves it. Neither method keeps a stored
 * password.
 */
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Central;


namespace ZensaRix.App
{
    public class AppHelper
    {
        /// <summary>
        /// Always stores the username and the rememberMe flag. The token is kept only when
        /// rememberMe is true and deleted otherwise. The returned task is the config's Save result.
        /// </summary>
        public static Task<bool> PersistLoginInput(IAppConfig localUserConfig, YummyUser user, bool rememberMe, string token, string password)
        {
            localUserConfig.Set("rememberMe", rememberMe);
            if (rememberMe)
            {
                localUserConfig.Set("username", user.Username);
                localUserConfig.Set("token", token);
                localUserConfig.Delete("password");
            }
            else
            {
                localUserConfig.Set("username", user.Username);
                localUserConfig.Delete("token");
                localUserConfig.Delete("password");
            }

            return localUserConfig.Save();
        }

        /// <summary>
        /// Clears rememberMe, the token and the password but leaves the stored username in place.
        /// </summary>
        public static Task<bool> ForgetLoginInput(IAppConfig localUserConfig)
        {
            localUserConfig.Set("rememberMe", false);
            localUserConfig.Delete("token");
            localUserConfig.Delete("password");

            return localUserConfig.Save();
        }

    }
}
