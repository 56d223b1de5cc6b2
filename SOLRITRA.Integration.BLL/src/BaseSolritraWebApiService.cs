/*
 * Shared HTTP plumbing for the API services: subclasses build relative URLs and call the POST, GET
 * and DELETE helpers, and all of those helpers go through ExecRequest. ExecRequest checks the host
 * and stored client credentials, gets a token from DataStorageService, and sends the call with a
 * "TokenType AccessToken" header. Before use, the token is renewed through the token endpoint once
 * it has expired. GetAccessTokenAsync runs the interactive login (authorize page, form post with
 * cookies, code exchange) and saves the token that ExecRequest later reads. Any expiry after that
 * point needs a stored refresh token, or RefreshTokenAsync throws RefreshTokenIsInvalidException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Solritra.Integration.Infrastructure;
using SOLRITRA.Integration.Interfaces;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace SOLRITRA.Integration.BLL
{
    /// <summary>
    /// Base service for API calling.
    /// </summary>
    public abstract class BaseSolritraWebApiService
    {
        private readonly IApplicationSettings _settings;
        /// <summary>
        /// Each instance makes its own DataStorageService, but all of them read and write the same
        /// isolated-storage files, so a token saved by one service is seen by the others.
        /// </summary>
        protected readonly DataStorageService _dataStorageService;
        /// <summary>
        /// Set once in the constructor; holds an empty string when the setting is blank, and the
        /// "not specified" checks later rely on that.
        /// </summary>
        private readonly string _host;
        private readonly string _apiAuthHost;
        private readonly string _redirectUri;

        protected BaseSolritraWebApiService(IApplicationSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));

            _dataStorageService = new DataStorageService();

            _host = this.NormalizeUri(_settings?.Host);
            _apiAuthHost = this.NormalizeUri(settings?.ApiAuthHost);
            _redirectUri = this.NormalizeUri(settings?.ApiAuthRedirectUri);
        }

        /// <summary>
        /// Call POST API request.
        /// </summary>
        /// <typeparam name="TResponse">API service response data contract type.</typeparam>
        /// <typeparam name="TRequest">API service request data contract type.</typeparam>
        /// <param name="request">The request body.</param>
        /// <param name="requestUrl">The REST API URL string.</param>
        /// <returns>The response message.</returns>
        protected async Task<TResponse> CreateRequestAsync<TResponse, TRequest>(TRequest request, string requestUrl)
        {
            // The request is serialized with default settings, while the response is read with
            // StringEnumConverter so that enum values given as names are accepted.
            string serializedObject = JsonConvert.SerializeObject(request);
            // ExecRequest throws on any non-success status, so response.Data is only deserialized
            // for a successful call.
            IHttpResponse response = await ExecRequest(HttpRequestMethod.POST, requestUrl, serializedObject);

            return JsonConvert.DeserializeObject<TResponse>(response.Data, new StringEnumConverter());
        }

        /// <summary>
        /// Call POST API request.
        /// </summary>
        /// <param name="requestUrl">The REST API URL string.</param>
        protected async Task CreateEmptyRequestAsync(string requestUrl)
        {
            // The response body is discarded; failures still surface as exceptions from
            // ExecRequest.
            await ExecRequest(HttpRequestMethod.POST, requestUrl);
        }

        /// <summary>
        /// Call GET API request.
        /// </summary>
        /// <typeparam name="TResponse">API service response data contract type.</typeparam>
        /// <param name="requestUrl">The REST API URL string.</param>
        /// <returns>The response message.</returns>
        protected async Task<TResponse> GetRequestAsync<TResponse>(string requestUrl)
        {
            IHttpResponse response = await ExecRequest(HttpRequestMethod.GET, requestUrl);

            return JsonConvert.DeserializeObject<TResponse>(response.Data);
        }

        /// <summary>
        /// Call API security authorisation.
        /// </summary>
        /// <returns>The API token.</returns>
        protected async Task<IAppToken> GetAccessTokenAsync(string username, string password)
        {
            // A new random value is sent as the state parameter of the authorize request.
            string csrf = Guid.NewGuid().ToString();

            // When no secret file exists this is an empty AppSecret, so the ClientId check below
            // also covers "never configured".
            IAppSecret secret = _dataStorageService.GetApplicationSecret();

            if (string.IsNullOrWhiteSpace(secret.ClientId))
            {
                throw new InvalidOperationException("Authorize error: ClientID not specified!");
            }

            if (string.IsNullOrWhiteSpace(_redirectUri))
            {
                throw new InvalidOperationException("Authorize error: RedirectUri not specified!");
            }

            // One handler and cookie container are reused for all three login requests, so cookies
            // set by the authorize page go back with the form post and the code exchange.
            var cookieContainer = new CookieContainer();
            var handler = new HttpClientHandler();
            handler.CookieContainer = cookieContainer;

            // HttpClientHandler follows redirects by default, so the URL this request ends at is
            // the login form page that the next step posts to.
            IHttpResponse loginForm = await HttpBuilder
                .Create($"{_apiAuthHost}oauth2/authorize?response_type=code&client_id={secret.ClientId}&scope=solritra/pos:read+solritra/pos:write&redirect_uri={_redirectUri}&state={csrf}", handler)
                .SetEnsureSuccessStatusCode()
                .SetMethod(HttpRequestMethod.GET)
                .RequestAsync();

            // The XSRF-TOKEN cookie set for the auth host is echoed back as the _csrf form field;
            // First throws InvalidOperationException if the cookie is absent.
            string xsrfToken = cookieContainer.GetCookies(new Uri(_apiAuthHost))
                .Cast<Cookie>()
                .First(x => x.Name == "XSRF-TOKEN")
                .Value;

            // Posts the user's credentials to the URL the GET finally reached, carrying the
            // cookies collected so far.
            IHttpResponse secondPass = await HttpBuilder
                .Create(loginForm.RequestMessage.RequestUri.OriginalString, handler)
                .SetEnsureSuccessStatusCode()
                .SetMethod(HttpRequestMethod.POST)
                .SetFormField("username", username)
                .SetFormField("password", password)
                .SetFormField("_csrf", xsrfToken)
                .SetFormField("signInSubmitButton", "Sign in")
                .RequestAsync();

            // After the post, the redirect chain is expected to end at the redirect URI with the
            // authorization code in its query; if "code" is missing, Get returns null and an empty
            // code is sent.
            var theFinalPass = new Uri(secondPass.RequestMessage.RequestUri.OriginalString);
            //Find the code
            var code = HttpUtility.ParseQueryString(theFinalPass.Query).Get("code");

            // The client secret is sent only as Basic authorization; the query string names the client.
            IHttpResponse token = await HttpBuilder
                .Create($@"{_apiAuthHost}oauth2/token?grant_type=authorization_code&scope=solritra/pos:read+solritra/pos:write&code={code}&redirect_uri={_redirectUri}&client_id={secret.ClientId}", handler)
                .SetBasicAuthorization(secret.ClientId, secret.ClientSecret)
                .SetMethod(HttpRequestMethod.POST)
                .SetMediaType("application/x-www-form-urlencoded")
                .SetEnsureSuccessStatusCode()
                .RequestAsync();

            // An unreadable or empty token response is turned into UnauthorizedAccessException
            // below rather than being saved.
            AppToken accessToken = JsonConvert.DeserializeObject<AppToken>(token.Data);

            if (string.IsNullOrWhiteSpace(accessToken?.AccessToken))
            {
                throw new UnauthorizedAccessException("Access token is null!");
            }

            // Expiry is computed from the local clock: ExpiresIn 3600 received at 10:00 gives
            // DateExpire 11:00.
            accessToken.DateCreated = DateTime.Now;
            accessToken.DateExpire = accessToken.DateCreated.AddSeconds(accessToken.ExpiresIn);
            // Saving here is what lets ExecRequest find a token later; the returned object still
            // holds the unprotected values.
            _dataStorageService.SaveApplicationToken(accessToken);

            return accessToken;
        }

        /// <summary>
        /// Call DELETE API request.
        /// </summary>
        /// <param name="requestUrl">The REST API URL string.</param>
        protected async Task DeleteRequestAsync(string requestUrl)
        {
            await ExecRequest(HttpRequestMethod.DELETE, requestUrl);
        }

        /// <summary>
        /// Checks run in a fixed order: host, ClientId, ClientSecret, then the token. A missing
        /// setting therefore fails before any network call, including a token refresh.
        /// </summary>
        private async Task<IHttpResponse> ExecRequest(HttpRequestMethod method, string requestUrl, string body = "")
        {
            if (string.IsNullOrWhiteSpace(_host))
            {
                throw new InvalidOperationException("SOLRITRA host not specified!");
            }

            IAppSecret secret = _dataStorageService.GetApplicationSecret();

            if (string.IsNullOrWhiteSpace(secret.ClientId))
            {
                throw new ClientIdNotSetException();
            }

            if (string.IsNullOrWhiteSpace(secret.ClientSecret))
            {
                throw new ClientSecretNotSetException();
            }

            // This may itself make a refresh call to the token endpoint before the actual request
            // is sent.
            IAppToken appToken = await GetTokenFromStorage();

            // The header is built as "<TokenType> <AccessToken>", e.g. "Bearer abc".
            IHttpResponse response = await HttpBuilder
                .Create(_host + requestUrl)
                .SetHeader("Authorization", $"{appToken.TokenType} {appToken.AccessToken}")
                .SetMethod(method)
                .SetMediaType("application/json")
                .SetBody(body)
                .RequestAsync();

            // Only 404 and 409 map to specific exceptions; any other failure, including 401,
            // becomes a generic SolritraApiException without the response body.
            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case 404:
                        throw new SolritraApiNotFoundException("The requested resource did not exist");
                    case 409:
                        throw new SolritraApiConflictException("The request could not be processed because of conflict in the current state of the resource");
                    default:
                        throw new SolritraApiException("Unknown rest API error!");
                }
            }

            return response;
        }

        /// <summary>
        /// Get the current token if it's still valid, or renew it using the refresh token if it has expired.
        /// </summary>
        /// <returns>The API token.</returns>
        private async Task<IAppToken> GetTokenFromStorage()
        {
            // When no token file exists, a new AppToken comes back, and its values decide whether
            // a refresh is attempted.
            IAppToken currentApplicationToken = _dataStorageService.GetApplicationToken();

            // A token whose DateExpire equals or precedes now is replaced. The replacement is
            // saved before it is returned, so later calls reuse it instead of refreshing again.
            if (currentApplicationToken.DateExpire <= DateTime.Now)
            {
                currentApplicationToken = await RefreshTokenAsync();

                _dataStorageService.SaveApplicationToken(currentApplicationToken);
            }

            return currentApplicationToken;
        }

        /// <summary>
        /// Update API token by using refresh token.
        /// </summary>
        /// <returns>The API token.</returns>
        private async Task<IAppToken> RefreshTokenAsync()
        {
            // Reads the token from storage again instead of taking it as a parameter, so it always
            // refreshes whatever was last saved.
            IAppToken currentApplicationToken = _dataStorageService.GetApplicationToken();

            if (string.IsNullOrWhiteSpace(currentApplicationToken.RefreshToken))
            {
                throw new RefreshTokenIsInvalidException("Current refresh token is empty");
            }

            IAppSecret secret = _dataStorageService.GetApplicationSecret();

            if (string.IsNullOrWhiteSpace(secret.ClientId))
            {
                throw new ClientIdNotSetException();
            }

            if (string.IsNullOrWhiteSpace(secret.ClientSecret))
            {
                throw new ClientSecretNotSetException();
            }

            // Unlike the login requests, no automatic success check is set here; the status is
            // inspected below so that a 401 can be told apart.
            IHttpResponse refreshResponse = await HttpBuilder
                .Create($"{_apiAuthHost}oauth2/token?refresh_token={currentApplicationToken.RefreshToken}&scope=solritra/pos:read+solritra/pos:write&grant_type=refresh_token")
                .SetBasicAuthorization(secret.ClientId, secret.ClientSecret)
                .SetMethod(HttpRequestMethod.POST)
                .SetMediaType("application/x-www-form-urlencoded")
                .RequestAsync();

            // A 401 raises RefreshTokenIsInvalidException, which means the refresh token no longer
            // works and a new login through GetAccessTokenAsync is needed. Other failures raise
            // HttpRequestException. Both attach the response body under Data["ResponseData"].
            if (!refreshResponse.IsSuccessStatusCode)
            {
                //Access refresh token is invalid
                if (refreshResponse.StatusCode == 401)
                {
                    throw new RefreshTokenIsInvalidException("Refresh token is invalid") { Data = { ["ResponseData"] = refreshResponse.Data } };
                }
                else
                {
                    throw new HttpRequestException($"Refresh token request failed with code {refreshResponse.StatusCode}") { Data = { ["ResponseData"] = refreshResponse.Data } };
                }
            }

            AppToken accessToken = JsonConvert.DeserializeObject<AppToken>(refreshResponse.Data);

            //Check token
            if (string.IsNullOrWhiteSpace(accessToken?.AccessToken))
            {
                throw new InvalidOperationException("Received access token is empty");
            }

            accessToken.DateCreated = DateTime.Now;
            accessToken.DateExpire = accessToken.DateCreated.AddSeconds(accessToken.ExpiresIn);
            // The stored refresh token is copied onto the new token, replacing any refresh token
            // in the response, so the next refresh uses the same one.
            accessToken.RefreshToken = currentApplicationToken.RefreshToken;

            return accessToken;
        }

        /// <summary>
        /// Normalize host uri.
        /// </summary>
        private string NormalizeUri(string uri)
        {
            // Returning an empty string instead of throwing lets construction succeed; the blank
            // value is reported later by the "not specified" checks.
            if (string.IsNullOrWhiteSpace(uri))
            {
                return "";
            }

            // A malformed value makes UriBuilder throw UriFormatException from the constructor.
            var builder = new UriBuilder(uri);
            return builder.Uri.AbsoluteUri;
        }
    }
}
