/*
 * Links attached to a retrieved terminal. Each starts as an empty object, so Href reads need no
 * null check unless the JSON sends null.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class RetrievedTerminalLinks : IRetrievedTerminalLinks
  {
    [JsonProperty("self")]
    public ILink Self { get; set; } = new Link();

    [JsonProperty("collection")]
    public ILink Collection { get; set; } = new Link();

    [JsonProperty("report")]
    public IReportLink Report { get; set; } = new ReportLink();

    [JsonProperty("transaction")]
    public ILink Transaction { get; set; } = new Link();
  }
}
