namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Whether a terminal is free for a transaction.
  /// </summary>
  public enum TerminalStatus
  {
    Available,
    Busy
  }
}
