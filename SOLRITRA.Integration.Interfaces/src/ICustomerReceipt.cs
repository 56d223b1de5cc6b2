namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// The customer copy of a receipt.
  /// </summary>
  public interface ICustomerReceipt : IReceipt
  {
  }
}
