namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// The transactions of a terminal as returned by the API.
  /// </summary>
  public interface ITransactionsList
  {
    IEmbeddedTransactions Embedded { get; }
  }
}
