/*
 * Pair of receipts plus links read from the JSON. Both receipts start as empty objects, so a reply
 * that lacks one still gives readable, all-null fields.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class RetrievedTicket : IRetrievedTicket
  {
    [JsonProperty("merchantReceipt")]
    public IMerchantReceipt MerchantReceipt { get; set; } = new MerchantReceipt();

    [JsonProperty("customerReceipt")]
    public ICustomerReceipt CustomerReceipt { get; set; } = new CustomerReceipt();

    [JsonProperty("_links")]
    public IRetrievedTicketLinks Links { get; set; } = new RetrievedTicketLinks();
  }
}
