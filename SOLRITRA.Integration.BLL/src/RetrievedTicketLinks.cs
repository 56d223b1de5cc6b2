/*
 * Links of a retrieved ticket. Each starts empty, so Href reads need no null check.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class RetrievedTicketLinks : IRetrievedTicketLinks
  {
    [JsonProperty("self")]
    public ILink Self { get; set; } = new Link();

    [JsonProperty("transaction")]
    public ILink Transaction { get; set; } = new Link();
  }
}
