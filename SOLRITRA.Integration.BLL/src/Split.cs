/*
 * Split-payment details for a transaction. Result and Status are read from enum names.
 * Transactions starts as an empty list, so a reply without split parts yields no entries rather
 * than null. The amounts and the cover count are plain integers and stay at zero when absent.
 */
namespace SOLRITRA.Integration.BLL
{
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;
  using SOLRITRA.Integration.Interfaces;

  public class Split : ISplit
  {
    [JsonProperty("result")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TransactionSplitResult Result { get; set; }

    [JsonProperty("initialCovers")]
    public int InitialCovers { get; set; }

    [JsonProperty("initialAmount")]
    public int InitialAmount { get; set; }

    [JsonProperty("totalAmount")]
    public int TotalAmount { get; set; }

    [JsonProperty("splitStatus")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TransactionStatus Status { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("transactions")]
    public IEnumerable<ISplitTransaction> Transactions { get; set; } = new List<SplitTransaction>();
  }
}
