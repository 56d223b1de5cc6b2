/*
 * Signs a user in by fetching a token through the base class, and records the username for later
 * use when that succeeds.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;
  using System.Threading.Tasks;
  using SOLRITRA.Integration.Interfaces;

  public class AuthorizationService : BaseSolritraWebApiService, IAuthorizationService
  {
    public AuthorizationService(IApplicationSettings settings) : base(settings)
    {
    }

    public async Task<DateTime> Authorize(string username, string password)
    {
      var appToken = await GetAccessTokenAsync(username, password);

      // The username is stored only when a non-blank access token came back.
      if (!string.IsNullOrWhiteSpace(appToken?.AccessToken))
      {
        _dataStorageService.SaveCurrentUsername(username);
      }

      // The expiry is returned whether or not the username was saved.
      return appToken.DateExpire;
    }
  }
}
