namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Links of a terminal; the self link carries its ID.
  /// </summary>
  public interface IRetrievedTerminalLinks
  {
    ILink Self { get; }
  }
}
