namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Outcome of a complete transaction.
  /// </summary>
  public enum TransactionStatus
  {
    Successful,
    NotSuccessful,
    Cancelled
  }
}
