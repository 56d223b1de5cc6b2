/*
 * Transaction entries from an "_embedded" block. The list starts empty, so a reply without the key
 * yields no transactions rather than null.
 */
namespace SOLRITRA.Integration.BLL
{
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class EmbeddedTransactions : IEmbeddedTransactions
  {
    [JsonProperty("transactions")]
    public IEnumerable<IRetrievedTransaction> Transactions { get; set; } = new List<RetrievedTransaction>();
  }
}
