/*
 * One part of a split payment, with its own amount, authorization code and payment method.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class SplitTransaction : ISplitTransaction
  {
    [JsonProperty("amount")]
    public int Amount { get; set; }

    [JsonProperty("authorizationCode")]
    public string AuthorizationCode { get; set; }

    [JsonProperty("paymentMethod")]
    public string PaymentMethod { get; set; }
  }
}
