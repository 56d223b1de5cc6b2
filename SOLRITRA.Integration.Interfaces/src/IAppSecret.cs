namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// The client credentials of the application.
  /// </summary>
  public interface IAppSecret
  {
    string ClientId { get; }

    string ClientSecret { get; }
  }
}
