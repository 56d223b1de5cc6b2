namespace SOLRITRA.Integration.Interfaces
{
  using System.Collections.Generic;

  /// <summary>
  /// The transactions embedded in a list.
  /// </summary>
  public interface IEmbeddedTransactions
  {
    IEnumerable<IRetrievedTransaction> Transactions { get; }
  }
}
