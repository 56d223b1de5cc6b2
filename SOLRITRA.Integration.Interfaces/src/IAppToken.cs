namespace SOLRITRA.Integration.Interfaces
{
  using System;

  /// <summary>
  /// An OAuth 2.0 token with its creation and expiry dates.
  /// </summary>
  public interface IAppToken
  {
    string AccessToken { get; }

    string RefreshToken { get; }

    int ExpiresIn { get; }

    string TokenType { get; }

    DateTime DateCreated { get; }

    DateTime DateExpire { get; }
  }
}
