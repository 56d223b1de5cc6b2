namespace SOLRITRA.Integration.Interfaces
{
  using System;

  /// <summary>
  /// A transaction as returned by the API; amounts are in minor units.
  /// </summary>
  public interface IRetrievedTransaction
  {
    Guid Id { get; }

    string TerminalId { get; }

    int Amount { get; }

    string CurrencyCode { get; }

    TransactionType Type { get; }

    TransactionStage Stage { get; }

    TransactionStatus? Status { get; }

    TransactionStep? CurrentStep { get; }

    DateTime? DateTime { get; }

    int? AmountCashback { get; }

    int? AmountGratuity { get; }

    int? FinalTransactionAmount { get; }

    string PaymentMethod { get; }

    string TableName { get; }

    string WaiterName { get; }
  }
}
