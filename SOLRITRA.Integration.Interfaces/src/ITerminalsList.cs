namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// The terminals list as returned by the API.
  /// </summary>
  public interface ITerminalsList
  {
    IEmbeddedTerminals Embedded { get; }
  }
}
