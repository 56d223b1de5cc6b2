/*
 * Declares asynchronous transaction calls, each addressed by terminal ID: create, list, fetch,
 * cancel and read receipts.
 */
namespace SOLRITRA.Integration.Interfaces
{
  using System;
  using System.Threading.Tasks;

  /// <summary>
  /// Transaction API calls.
  /// </summary>
  public interface ITransactionService
  {
    Task<IRetrievedTransaction> CreateAsync(ICreatingTransaction transaction, Guid terminalId);

    Task<ITransactionsList> GetAsync(Guid terminalId);

    /// <summary>
    /// Transaction ID comes first; both are Guids, so swapped arguments still compile.
    /// </summary>
    Task<IRetrievedTransaction> GetAsync(Guid transactionId, Guid terminalId);

    Task CancelAsync(Guid transactionId, Guid terminalId);

    Task<IRetrievedTicket> GetReceiptAsync(Guid transactionId, Guid terminalId);
  }
}
