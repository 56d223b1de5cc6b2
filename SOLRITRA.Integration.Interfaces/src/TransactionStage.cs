namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Stage of a transaction on a terminal.
  /// </summary>
  public enum TransactionStage
  {
    Queued,
    InProgress,
    Cancelling,
    Complete
  }
}
