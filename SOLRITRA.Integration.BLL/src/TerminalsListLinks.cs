/*
 * Links of a terminal list, holding only the self link.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class TerminalsListLinks : ITerminalsListLinks
  {
    [JsonProperty("self")]
    public ILink Self { get; set; } = new Link();
  }
}
