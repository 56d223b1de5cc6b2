/*
 * One line item of a new transaction. Quantity is a decimal, so it can be fractional, while
 * UnitPrice is a whole number.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class CreatingTransactionItem : ICreatingTransactionItem
  {
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("quantity")]
    public decimal Quantity { get; set; }

    [JsonProperty("unitPrice")]
    public int UnitPrice { get; set; }
  }
}
