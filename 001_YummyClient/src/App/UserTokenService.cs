/*
 * Obtains an API access token through the OAuth password grant against tokenUri and keeps it in
 * app config under a key built from the token host. Callers read the stored token with
 * GetAccessTokenAsync and call RefreshAccessTokenAsync to request a new one. That request uses
 * credentials set through SetCredentials or, failing those, the ones saved in config. Each request
 * outcome is recorded in ApiStatus, so callers can tell rejected credentials from a network fault,
 * a timeout or a server error.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Logging;
using Yummy.Types;

namespace Yummy.Client.App
{
	public class UserTokenService : IYummyApiTokenProvider
	{
		private readonly IAppConfig userConfig;
		private string username;
		private string password;
		private Uri tokenUri;
		private readonly ILoggerFacade logger;
		string tokenKey;

		public UserTokenService(IAppConfig userConfig, Uri tokenUri, ILoggerFacade logger)
		{
			if (userConfig == null)
				throw new ArgumentNullException();
			if (tokenUri == null)
				throw new ArgumentNullException();
			if (logger == null)
				throw new ArgumentNullException();

			this.userConfig = userConfig;
			this.tokenUri = tokenUri;
			this.logger = logger;

			// Keying by host lets tokens for different servers sit side by side in one config.
			this.tokenKey = "token-" + this.tokenUri.Host;
		}


		public ApiStatusCode ApiStatus { get; private set; }

		/// <summary>
		/// Reads config only; no request is made, so the token may be stale.
		/// </summary>
		public string GetToken()
		{
			return this.userConfig.Get(this.tokenKey);
		}

		public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
		{
			cancellationToken.ThrowIfCancellationRequested();
			return Task.FromResult(GetToken());
		}

		/// <summary>
		/// The ResultMessage from RequestTokenAsync is discarded; on failure the token returned is
		/// whatever was stored before, and ApiStatus tells what happened.
		/// </summary>
		public async Task<string> RefreshAccessTokenAsync(CancellationToken cancellationToken = default)
		{
			cancellationToken.ThrowIfCancellationRequested();
			await RequestTokenAsync();
			cancellationToken.ThrowIfCancellationRequested();
			return GetToken();
		}

		/// <summary>
		/// Config is saved only when Set reports the value was stored.
		/// </summary>
		public async Task<bool> SetToken(string token)
		{
			bool wasSet = userConfig.Set(tokenKey, token);
			if (wasSet)
				await userConfig.Save();
			return wasSet;
		}

		/// <summary>
		/// The password is kept in memory either way, but it is written to config only when
		/// rememberPassword is true.
		/// </summary>
		public void SetCredentials(string username, string password, bool rememberPassword)
		{
			this.username = username;
			this.password = password;
			this.userConfig.Set("username", username);
			if (rememberPassword)
				this.userConfig.Set("password", password);
		}

		public (string username, string password) GetSavedCredentials()
		{
			return (userConfig.Get("username"), userConfig.Get("password"));
		}


		/// <summary>
		/// attempts to fetch a JWT, using username and password. Returns a success result on success, or a failed result with the error message on failiure.
		/// </summary>
		/// <returns></returns>
		public async Task<ResultMessage> RequestTokenAsync()
		{
			HttpResponseMessage? response = null;

			// Saved credentials are loaded only while no username is held in memory; after that,
			// the in-memory values take priority.
			if (username == null)
			{
				var credentials = GetSavedCredentials();
				username = credentials.username;
				password = credentials.password;
			}
			// Missing credentials fail here without any network call, with ApiStatus set to
			// Unauthorised.
			if (username == null || password == null)
			{
				this.ApiStatus = ApiStatusCode.Unauthorised;
				return ResultMessage.Fail("username or password is empty");
			}
			using (var client = new HttpClient())
			{
				var request = new HttpRequestMessage(HttpMethod.Post, tokenUri);
				request.Content = new FormUrlEncodedContent(new Dictionary<string, string>
				{
					{ "grant_type", "password" },
					{ "username", username },
					{ "password", password },
					{ "client_id", "fms-app" },
					{ "scope", "email profile roles offline_access farm_api worker_api" }
				});
				try
				{
					response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
				}
				catch (HttpRequestException ex)
				{
					this.ApiStatus = ApiStatusCode.NetworkError;
					var msg = "Network error. " + ex.Message;
					if (ex.InnerException != null)
						msg += "; " + ex.InnerException.Message;
					logger.Log(msg, Category.Info, Priority.High);
					logger.Debug(ex.ToString());
					// The Info log gets only the message; the full exception goes to debug and the
					// target URI to a warning.
					var uri = request.RequestUri!.AbsoluteUri;
					logger.Log(uri, Category.Warn, Priority.High);
					return ResultMessage.Fail(msg);
				}
				catch (TaskCanceledException ex)
				{
					// HttpClient reports its own timeout as a TaskCanceledException, which is why
					// this maps to Timeout.
					this.ApiStatus = ApiStatusCode.Timeout;
					var msg = "Authorisation request has timed out. " + ex.Message;
					logger.Log(msg, Category.Info, Priority.High);
					logger.Log(request.RequestUri!.AbsoluteUri, Category.Warn, Priority.High);
					return ResultMessage.Fail(msg);
				}
				catch (Exception ex)
				{
					this.ApiStatus = ApiStatusCode.Unknown;
					var msg = "Unknown error, here is what happened: " + ex.Message;
					logger.Log(msg, Category.Info, Priority.High);
					logger.Log(request.RequestUri!.AbsoluteUri, Category.Warn, Priority.High);
					return ResultMessage.Fail(msg);
				}

				if (response.IsSuccessStatusCode)
				{
					this.ApiStatus = ApiStatusCode.Good;
					var str = await response.Content.ReadAsStringAsync();
					// The body is read as a flat string dictionary, and its access_token entry is
					// stored and saved through SetToken.
					var objResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
					await SetToken(objResponse["access_token"]);
					return ResultMessage.Succeed("Login successful");
				}
				//something failed - report error
				if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					// A 401 means the credentials were rejected; any other failing status is
					// counted as a server error.
					this.ApiStatus = ApiStatusCode.Unauthorised;
				}
				else
				{
					this.ApiStatus = ApiStatusCode.ServerError;
				}
				// The reason phrase is the fallback message; it is replaced by error_description
				// when the body parses to a dictionary that holds that key, and a body that fails
				// to parse leaves it unchanged.
				var message = response.ReasonPhrase;
				try
				{
					var str = await response.Content.ReadAsStringAsync();
					var objResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);
					if (objResponse != null && objResponse.ContainsKey("error_description"))
						message = objResponse["error_description"];
				}
				catch
				{
					//well, if we can't unpack the error nicely, we'll just shrug and leave the error message as is
				}
				logger.Log(message, Category.Info, Priority.High);
				var path = request.RequestUri!.AbsolutePath;
				logger.Log(path, Category.Warn, Priority.High);
				return ResultMessage.Fail(message);
			}

		}
	}
}
