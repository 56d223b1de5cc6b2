namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// A link whose Href may be a URI template.
  /// </summary>
  public interface ISearchLink : ILink
  {
    bool Templated { get; }
  }
}
