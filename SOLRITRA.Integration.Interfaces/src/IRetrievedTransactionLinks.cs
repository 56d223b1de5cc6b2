namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Links of a transaction; the self link carries its ID.
  /// </summary>
  public interface IRetrievedTransactionLinks
  {
    ILink Self { get; }
  }
}
