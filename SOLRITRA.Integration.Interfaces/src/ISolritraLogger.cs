namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Log of the integration.
  /// </summary>
  public interface ISolritraLogger
  {
    void Info(string message);

    void Warn(string message);

    void Error(string message);
  }
}
