namespace SOLRITRA.Integration.Interfaces
{
  using System;

  /// <summary>
  /// A finished transaction; amounts are in minor units.
  /// </summary>
  public interface ITransaction
  {
    Guid Id { get; }

    int Amount { get; }

    TransactionType Type { get; }

    int AmountCashback { get; }

    int AmountGratuity { get; }

    int FinalTransactionAmount { get; }
  }
}
