/*
 * Subtype of Receipt that adds no members, so the merchant copy has its own type.
 */
namespace SOLRITRA.Integration.BLL
{
  using SOLRITRA.Integration.Interfaces;

  public class MerchantReceipt : Receipt, IMerchantReceipt
  {
  }
}
