namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Kind of a transaction.
  /// </summary>
  public enum TransactionType
  {
    Payment,
    Reversal
  }
}
