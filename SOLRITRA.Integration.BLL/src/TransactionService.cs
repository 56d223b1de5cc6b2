using Newtonsoft.Json;
using Solritra.Integration.Infrastructure;
using SOLRITRA.Integration.Interfaces;
using System;
using System.Threading.Tasks;

namespace SOLRITRA.Integration.BLL
{
    /// <summary>
    /// Service for executing the Transaction API calls.
    /// </summary>
    public class TransactionService : BaseSolritraWebApiService, ITransactionService
    {
        private const string _terminalsApiUrl = "terminal/";

        public TransactionService(IApplicationSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Asynchronously creates the specified transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="terminalId">The terminal identifier.</param>
        /// <returns>The transaction data contract.</returns>
        public async Task<IRetrievedTransaction> CreateAsync(ICreatingTransaction transaction, Guid terminalId)
        {
            // The cast below needs the concrete CreatingTransaction, so any other
            // ICreatingTransaction implementation throws InvalidCastException.
            if (transaction == null)
            {
                throw new ArgumentNullException(nameof(transaction));
            }

            // terminalId is not checked here, so Guid.Empty is sent to the server as is.
            string requestUrl = $"{_terminalsApiUrl}{terminalId.ToString()}/transaction";

            return await CreateRequestAsync<RetrievedTransaction, CreatingTransaction>((CreatingTransaction)transaction, requestUrl);
        }

        /// <summary>
        /// Asynchronously gets the transaction list.
        /// </summary>
        /// <param name="terminalId">The terminal identifier.</param>
        /// <returns>The transaction list.</returns>
        public async Task<ITransactionsList> GetAsync(Guid terminalId)
        {
            // An empty terminalId is not rejected and goes into the URL as all zeros.
            string requestUrl = $"{_terminalsApiUrl}{terminalId.ToString()}/transaction";

            return await GetRequestAsync<TransactionsList>(requestUrl);
        }

        /// <summary>
        /// Asynchronously gets the transaction by its ID.
        /// </summary>
        /// <param name="transactionId">The transaction identifier.</param>
        /// <param name="terminalId">The terminal identifier.</param>
        /// <returns>The transaction data contact.</returns>
        public async Task<IRetrievedTransaction> GetAsync(Guid transactionId, Guid terminalId)
        {
            // Only the transaction ID is checked; an empty terminal ID still produces a request.
            if (transactionId == Guid.Empty)
            {
                throw new InvalidOperationException("Transaction ID cannot be empty!");
            }

            string requestUrl = $"{_terminalsApiUrl}{terminalId.ToString()}/transaction/{transactionId.ToString()}";

            return await GetRequestAsync<RetrievedTransaction>(requestUrl);
        }

        /// <summary>
        /// Asynchronously cancels the transaction by its ID.
        /// </summary>
        /// <param name="transactionId">The transaction identifier.</param>
        /// <param name="terminalId">The terminal identifier.</param>
        public async Task CancelAsync(Guid transactionId, Guid terminalId)
        {
            // Cancelling is an HTTP DELETE on the transaction resource; a 409 from the server
            // comes back as SolritraApiConflictException.
            if (transactionId == Guid.Empty)
            {
                throw new InvalidOperationException("Transaction ID cannot be empty!");
            }

            string requestUrl = $"{_terminalsApiUrl}{terminalId.ToString()}/transaction/{transactionId.ToString()}";

            await DeleteRequestAsync(requestUrl);
        }

        /// <summary>
        /// Asynchronously gets the receipt of transaction by the transaction ID.
        /// </summary>
        /// <param name="transactionId">The transaction identifier.</param>
        /// <param name="terminalId">The terminal identifier.</param>
        /// <returns>The receipt of the operation.</returns>
        public async Task<IRetrievedTicket> GetReceiptAsync(Guid transactionId, Guid terminalId)
        {
            if (transactionId == Guid.Empty)
            {
                throw new InvalidOperationException("Transaction ID cannot be empty!");
            }

            string requestUrl = $"{_terminalsApiUrl}{terminalId.ToString()}/transaction/{transactionId.ToString()}/ticket";

            return await GetRequestAsync<RetrievedTicket>(requestUrl);
        }
    }
}
