using System.Net.Http;
using Yummy.Types;

namespace Yummy.Client
{
    /// <summary>
    /// The JSON forms of the result-message GETs, which the serialization-method overloads hand
    /// the JSON case to.
    /// </summary>
    public partial class YummyWebApiClient
    {
        /// <summary>
        /// GETs a JSON body of T and wraps it: a success holds the value, and a timeout, an HTTP
        /// failure or an unreadable body comes back as a failure instead of an exception.
        /// </summary>
        public async Task<ResultMessage<T>> GetResultMessageAsync<T>(string path, int timeout = DefaultGetTimeout)
        {
            try
            {
                var result = await GetAsync<T>(path, timeout);
                if (result == null)
                {
                    string message = $"API returned an empty or incompatible response for {path}.";
                    logger.Error(message);
                    return ResultMessage<T>.Fail(message);
                }
                return ResultMessage<T>.Succeed(result);
            }
            catch (TaskCanceledException ex)
            {
                logger.Info($"API: {path} TIMEOUT: {ex.Message}; INNER: {ex.InnerException?.Message}");
                return ResultMessage<T>.Fail(DescribeApiTimeout(path, timeout, ex));
            }
            catch (HttpRequestException ex)
            {
                logger.Info($"API: {path} HTTP ERROR: {ex.Message}; INNER: {ex.InnerException?.Message}");
                return ResultMessage<T>.Fail(DescribeApiHttpFailure(path, ex));
            }
            catch (Talredex.Client.Auth.LoginRequiredException)
            {
                throw;
            }
            catch (Exception ex)
            {
                return ResultMessage<T>.Fail(ex.Message);
            }
        }

        /// <summary>
        /// GETs a body that is itself a JSON ResultMessage of T.
        /// </summary>
        public Task<ResultMessage<T>> GetExpectResultMessageAsync<T>(string path, int timeout = DefaultGetTimeout)
        {
            return GetExpectResultMessageAsync<T>(path, Serialisation.SerializationMethod.Json, timeout);
        }
    }
}
