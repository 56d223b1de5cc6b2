/*
 * Page of transactions read from the JSON. Both parts start populated, so callers can reach
 * Embedded.Transactions without null checks.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class TransactionsList : ITransactionsList
  {
    [JsonProperty("_embedded")]
    public IEmbeddedTransactions Embedded { get; set; } = new EmbeddedTransactions();

    [JsonProperty("_links")]
    public ITransactionsListLinks Links { get; set; } = new TransactionsListLinks();
  }
}
