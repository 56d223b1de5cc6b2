namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// A HAL link.
  /// </summary>
  public interface ILink
  {
    string Href { get; }
  }
}
