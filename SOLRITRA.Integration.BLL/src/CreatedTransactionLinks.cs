/*
 * Links returned for a created transaction. Each starts as an empty Link, so reading Href needs no
 * null check unless the JSON sends null.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class CreatedTransactionLinks : ICreatedTransactionLinks
  {
    [JsonProperty("self")]
    public ILink Self { get; set; } = new Link();

    [JsonProperty("delete")]
    public ILink Delete { get; set; } = new Link();

    [JsonProperty("collection")]
    public ILink Collection { get; set; } = new Link();

    [JsonProperty("terminal")]
    public ILink Terminal { get; set; } = new Link();
  }
}
