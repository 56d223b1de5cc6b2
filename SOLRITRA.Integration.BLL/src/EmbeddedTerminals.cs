/*
 * Terminal entries from an "_embedded" block. The list starts empty, so a reply without the key
 * yields no terminals rather than null.
 */
namespace SOLRITRA.Integration.BLL
{
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class EmbeddedTerminals : IEmbeddedTerminals
  {
    [JsonProperty("terminals")]
    public IEnumerable<IRetrievedTerminal> Terminals { get; set; } = new List<RetrievedTerminal>();
  }
}
