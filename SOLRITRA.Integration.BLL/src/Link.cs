/*
 * Holds one "href" string; entities pass it to GetId to obtain their Guid.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class Link : ILink
  {
    [JsonProperty("href")]
    public string Href { get; set; }
  }
}
