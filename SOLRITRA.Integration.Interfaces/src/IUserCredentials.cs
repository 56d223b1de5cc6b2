namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Sign-in input.
  /// </summary>
  public interface IUserCredentials
  {
  }
}
