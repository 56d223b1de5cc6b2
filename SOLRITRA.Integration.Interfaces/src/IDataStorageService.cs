namespace SOLRITRA.Integration.Interfaces
{
  using System;

  /// <summary>
  /// Keeps the client credentials, the token, the current terminal and the current user on this machine.
  /// </summary>
  public interface IDataStorageService
  {
    DateTime GetTokenDateExpire();

    string GetCurrentUsername();

    void SaveCurrentTerminalId(Guid Id);

    Guid GetCurrentTerminalId();

    IAppSecret GetApplicationSecret();

    void SaveApplicationSecret(IAppSecret appSecret);
  }
}
