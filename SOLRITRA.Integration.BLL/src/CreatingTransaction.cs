/*
 * Request body for a new transaction. Type is written as the enum name rather than its number.
 * Items starts as an empty list, so a transaction built without items still serializes an empty
 * array.
 */
namespace SOLRITRA.Integration.BLL
{
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;
  using SOLRITRA.Integration.Interfaces;

  public class CreatingTransaction : ICreatingTransaction
  {
    [JsonProperty("amount")]
    public int Amount { get; set; }

    [JsonProperty("currency")]
    public string Currency { get; set; }

    [JsonProperty("transactionType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TransactionType Type { get; set; }

    /// <summary>
    /// Nullable, so a transaction can leave cashback unset instead of sending zero.
    /// </summary>
    [JsonProperty("amountCashback")]
    public int? AmountCashback { get; set; }

    [JsonProperty("items")]
    public IEnumerable<ICreatingTransactionItem> Items { get; set; } = new List<CreatingTransactionItem>();
  }
}
