namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// The receipts of a transaction.
  /// </summary>
  public interface IRetrievedTicket
  {
    IMerchantReceipt MerchantReceipt { get; }

    ICustomerReceipt CustomerReceipt { get; }
  }
}
