namespace SOLRITRA.Integration.Interfaces
{
  using System;
  using System.Threading.Tasks;

  /// <summary>
  /// Signs a user in and stores the token.
  /// </summary>
  public interface IAuthorizationService
  {
    Task<DateTime> Authorize(string username, string password);
  }
}
