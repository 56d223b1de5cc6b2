namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Result of a split bill. No member is named by the code and none is sent, so it has none.
  /// </summary>
  public enum TransactionSplitResult
  {
  }
}
