namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// A terminal.
  /// </summary>
  public interface ITerminal
  {
  }
}
