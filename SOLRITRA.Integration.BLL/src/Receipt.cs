/*
 * Receipt content as sent in the JSON. The amounts, dates and identifiers are all kept as the
 * strings received, with no parsing or number conversion, so any formatting is left to the code
 * that prints or shows them. CustomerReceipt and MerchantReceipt inherit every member unchanged.
 */
namespace SOLRITRA.Integration.BLL
{
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class Receipt : IReceipt
  {
    [JsonProperty("merchantId")]
    public string MerchantId { get; set; }

    [JsonProperty("terminalId")]
    public string TerminalId { get; set; }

    [JsonProperty("applicationLabel")]
    public string ApplicationLabel { get; set; }

    [JsonProperty("applicationId")]
    public string ApplicationId { get; set; }

    [JsonProperty("issuerName")]
    public string IssuerName { get; set; }

    [JsonProperty("issuerNumber")]
    public string IssuerNumber { get; set; }

    [JsonProperty("pan")]
    public string Pan { get; set; }

    [JsonProperty("expiryDate")]
    public string ExpiryDate { get; set; }

    [JsonProperty("panSequenceNumber")]
    public string PanSequenceNumber { get; set; }

    [JsonProperty("startDate")]
    public string StartDate { get; set; }

    [JsonProperty("datasource")]
    public string DataSource { get; set; }

    [JsonProperty("transactionType")]
    public string TransactionType { get; set; }

    /// <summary>
    /// A string like the other amounts, unlike the integer amounts on RetrievedTransaction.
    /// </summary>
    [JsonProperty("amount")]
    public string Amount { get; set; }

    [JsonProperty("cvmResult")]
    public string CvmResult { get; set; }

    /// <summary>
    /// The multi-line fields start as empty lists, so a reply that omits the key leaves them empty
    /// rather than null.
    /// </summary>
    [JsonProperty("merchantNames")]
    public IEnumerable<string> MerchantNames { get; set; } = new List<string>();

    [JsonProperty("merchantAddresses")]
    public IEnumerable<string> MerchantAddresses { get; set; } = new List<string>();

    /// <summary>
    /// Named DateTime but holds the text exactly as received. Nothing here converts it to a date.
    /// </summary>
    [JsonProperty("dateTime")]
    public string DateTime { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    [JsonProperty("transactionNumber")]
    public string TransactionNumber { get; set; }

    [JsonProperty("sequenceNumber")]
    public string SequenceNumber { get; set; }

    [JsonProperty("handset")]
    public string Handset { get; set; }

    [JsonProperty("finalAmount")]
    public string FinalAmount { get; set; }

    [JsonProperty("courtesyMessage")]
    public string CourtesyMessage { get; set; }

    [JsonProperty("userId")]
    public string UserId { get; set; }

    [JsonProperty("tableNumber")]
    public string TableNumber { get; set; }

    /// <summary>
    /// Starts empty for the same reason as MerchantNames.
    /// </summary>
    [JsonProperty("finalMessages")]
    public IEnumerable<string> FinalMessages { get; set; } = new List<string>();

    [JsonProperty("tipMessage")]
    public string TipMessage { get; set; }

    [JsonProperty("cashBackAmount")]
    public string CashbackAmount { get; set; }

    [JsonProperty("tipAmount")]
    public string TipAmount { get; set; }

    [JsonProperty("partialAmount")]
    public string PartialAmount { get; set; }

    [JsonProperty("signatureBox")]
    public string SignatureBox { get; set; }

    [JsonProperty("sessionNumber")]
    public string SessionNumber { get; set; }

    [JsonProperty("diagnostic")]
    public string Diagnostic { get; set; }

    /// <summary>
    /// The dcc fields are strings like the other amounts and stay null when the reply omits them.
    /// </summary>
    [JsonProperty("dccOriginalAmount")]
    public string DccOriginalAmount { get; set; }

    [JsonProperty("dccCurrency")]
    public string DccCurrency { get; set; }

    [JsonProperty("dccExchangeRate")]
    public string DccExchangeRate { get; set; }

    [JsonProperty("dccMessage")]
    public string DccMessage { get; set; }

    [JsonProperty("dccIssuerMessage")]
    public string DccIssuerMessage { get; set; }

    /// <summary>
    /// Raw text, unlike Split.Result, which reads into an enum.
    /// </summary>
    [JsonProperty("splitSaleResult")]
    public string SplitSaleResult { get; set; }
  }
}
