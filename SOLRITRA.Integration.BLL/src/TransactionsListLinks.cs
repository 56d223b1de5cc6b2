/*
 * Links of a transaction list. Search is a SearchLink, so it also carries the "templated" flag.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class TransactionsListLinks : ITransactionsListLinks
  {
    [JsonProperty("self")]
    public ILink Self { get; set; } = new Link();

    [JsonProperty("search")]
    public ISearchLink Search { get; set; } = new SearchLink();

    [JsonProperty("create")]
    public ILink Create { get; set; } = new Link();
  }
}
