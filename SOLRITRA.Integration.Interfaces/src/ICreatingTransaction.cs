namespace SOLRITRA.Integration.Interfaces
{
  using System.Collections.Generic;

  /// <summary>
  /// A new transaction for a terminal; amounts are in minor units.
  /// </summary>
  public interface ICreatingTransaction
  {
    int Amount { get; }

    string Currency { get; }

    TransactionType Type { get; }

    int? AmountCashback { get; }

    IEnumerable<ICreatingTransactionItem> Items { get; }
  }
}
