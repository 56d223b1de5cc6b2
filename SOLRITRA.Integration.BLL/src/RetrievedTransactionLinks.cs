/*
 * Links of a retrieved transaction. Each starts as an empty Link, so Id and callers can read Href
 * without a null check unless the JSON sends null.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class RetrievedTransactionLinks : IRetrievedTransactionLinks
  {
    [JsonProperty("self")]
    public ILink Self { get; set; } = new Link();

    [JsonProperty("collection")]
    public ILink Collection { get; set; } = new Link();

    [JsonProperty("terminal")]
    public ILink Terminal { get; set; } = new Link();

    [JsonProperty("ticket")]
    public ILink Ticket { get; set; } = new Link();

    [JsonProperty("delete")]
    public ILink Delete { get; set; } = new Link();
  }
}
