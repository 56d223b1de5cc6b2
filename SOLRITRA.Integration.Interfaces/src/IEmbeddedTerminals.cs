namespace SOLRITRA.Integration.Interfaces
{
  using System.Collections.Generic;

  /// <summary>
  /// The terminals embedded in a list.
  /// </summary>
  public interface IEmbeddedTerminals
  {
    IEnumerable<IRetrievedTerminal> Terminals { get; }
  }
}
