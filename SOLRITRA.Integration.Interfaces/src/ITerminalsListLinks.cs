namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Links of the terminals list.
  /// </summary>
  public interface ITerminalsListLinks
  {
  }
}
