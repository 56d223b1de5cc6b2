/*
 * Page of terminals read from the JSON. Both parts start populated, so callers can reach
 * Embedded.Terminals without null checks.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class TerminalsList : ITerminalsList
  {
    [JsonProperty("_embedded")]
    public IEmbeddedTerminals Embedded { get; set; } = new EmbeddedTerminals();

    [JsonProperty("_links")]
    public ITerminalsListLinks Links { get; set; } = new TerminalsListLinks();
  }
}
