namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// The merchant copy of a receipt.
  /// </summary>
  public interface IMerchantReceipt : IReceipt
  {
  }
}
