/*
 * Transaction read from the JSON. Its Guid comes from the tail of the self link, and enum fields
 * are read from their names. Status and CurrentStep are nullable, so a reply without them leaves
 * them null rather than at the first enum value. The optional amounts are likewise nullable, while
 * Amount is always an integer.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;
  using SOLRITRA.Integration.Interfaces;

  public class RetrievedTransaction : BaseSolritraEntity, IRetrievedTransaction
  {
    /// <summary>
    /// Computed from Links.Self on each read and excluded from the JSON. A missing or unparseable
    /// href gives Guid.Empty.
    /// </summary>
    [JsonIgnore]
    public Guid Id => GetId(Links.Self?.Href);

    /// <summary>
    /// A string code, which is distinct from the Guid Id.
    /// </summary>
    [JsonProperty("terminalId")]
    public string TerminalId { get; set; }

    [JsonProperty("amount")]
    public int Amount { get; set; }

    [JsonProperty("currencyCode")]
    public string CurrencyCode { get; set; }

    [JsonProperty("transactionType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TransactionType Type { get; set; }

    [JsonProperty("transactionStage")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TransactionStage Stage { get; set; }

    [JsonProperty("transactionStatus")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TransactionStatus? Status { get; set; }

    [JsonProperty("transactionCurrentStep")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TransactionStep? CurrentStep { get; set; }

    [JsonProperty("authorizationCode")]
    public string AuthorizationCode { get; set; }

    /// <summary>
    /// The type resolves to System.DateTime even though the property shares its name. It stays null
    /// when the reply omits it.
    /// </summary>
    [JsonProperty("transactionDateTime")]
    public DateTime? DateTime { get; set; }

    [JsonProperty("transactionMode")]
    public string Mode { get; set; }

    [JsonProperty("terminalTransactionId")]
    public string TerminalTransactionId { get; set; }

    [JsonProperty("pan")]
    public string Pan { get; set; }

    [JsonProperty("amountCashback")]
    public int? AmountCashback { get; set; }

    [JsonProperty("amountGratuity")]
    public int? AmountGratuity { get; set; }

    [JsonProperty("finalTransactionAmount")]
    public int? FinalTransactionAmount { get; set; }

    [JsonProperty("paymentMethod")]
    public string PaymentMethod { get; set; }

    [JsonProperty("tableName")]
    public string TableName { get; set; }

    [JsonProperty("waiterName")]
    public string WaiterName { get; set; }

    /// <summary>
    /// Starts as an empty Split, so a transaction without split data still gives a non-null object.
    /// </summary>
    [JsonProperty("split")]
    public ISplit Split { get; set; } = new Split();

    [JsonProperty("_links")]
    public IRetrievedTransactionLinks Links { get; set; } = new RetrievedTransactionLinks();
  }
}
