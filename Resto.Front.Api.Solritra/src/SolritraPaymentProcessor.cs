/*
 * Card payments, reversals and refunds from the front-office payment API are turned into terminal
 * transactions, with tips added back to the order as donations. Each entry point builds a request
 * with InitTransaction and runs it through CreateTransaction. CreateTransaction waits on the
 * transaction manager, logs the outcome, prints the terminal slips through PrintReceiptSlip and
 * turns any failure into PaymentActionFailedException. The terminal id, settings and services are
 * read once at construction and shared by every call; a missing terminal blocks all transactions.
 */
using System;
using System.Linq;
using System.Threading;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using Solritra.Integration.Infrastructure;
using Resto.Front.Api;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Solritra
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets the host call the processor across an
	/// application-domain boundary instead of copying it.
	/// </summary>
	internal class SolritraPaymentProcessor : MarshalByRefObject, IExternalPaymentProcessor, IDisposable
	{
		#region Public Properties

		public string PaymentSystemKey => "SOLRITRA";

		public string PaymentSystemName => "SOLRITRA";

		#endregion

		#region Fields
		private readonly SolritraTransactionManager _transactionManager;
		private readonly ITransactionService _transactionService;
		private readonly IDataStorageService _dataStorageService;
		private readonly IApplicationSettings _settings;

		/// <summary>
		/// Read once in the constructor and checked before each transaction; Guid.Empty makes
		/// CreateTransaction refuse to run.
		/// </summary>
		public Guid TerminalId;

		#endregion

		#region C-tor

		public SolritraPaymentProcessor(
			ITransactionService transactionService,
			IDataStorageService dataStorageService,
			IApplicationSettings settings)
		{
			_transactionService = transactionService ?? throw new ArgumentNullException(nameof(transactionService));
			_dataStorageService = dataStorageService ?? throw new ArgumentNullException(nameof(dataStorageService));
			_settings = settings ?? throw new ArgumentNullException(nameof(settings));

			_transactionManager = new SolritraTransactionManager(_transactionService);

			// A DateTime.MinValue expiry is read as "never authorized". Together with a missing
			// client id or secret, it only raises a warning, so construction still succeeds.
			var tokenOnDate = _dataStorageService.GetTokenDateExpire();
			var secret = _dataStorageService.GetApplicationSecret();
			var username = _dataStorageService.GetCurrentUsername();
			if (tokenOnDate == DateTime.MinValue || secret == null || string.IsNullOrWhiteSpace(secret.ClientId) || string.IsNullOrWhiteSpace(secret.ClientSecret))
			{
				PluginContext.Operations.AddWarningMessage("To work with the SOLRITRA payment system, " +
				                                           "you must: Enter the client ID and client secret and authorize in the service menu",
					PaymentSystemName);
			}

			// Only whether the id and secret are present is logged, never their values.
			PluginContext.Log.Info($"Client ID - {!string.IsNullOrWhiteSpace(secret?.ClientId)}, Client Secret - {!string.IsNullOrWhiteSpace(secret?.ClientSecret)}, " +
			                       $"username - {username}, authorization - {tokenOnDate != DateTime.MinValue}");

			TerminalId = _dataStorageService.GetCurrentTerminalId();
			PluginContext.Log.Info("Current terminal " + (TerminalId == Guid.Empty ? "NOT selected!" : "selected!"));
		}

		/// <summary>
		/// Returning null gives the remoting lease no expiry, so the proxy is not collected while
		/// the host still holds it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#endregion

		public void Dispose()
		{
		}

		/// <summary>
		/// Reads back the flag that GetAdditionalDataForDonation stores in the payment's custom
		/// data. Empty custom data, or XML that deserializes to null, gives false.
		/// </summary>
		public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
		{
			var customData = context.GetCustomData();
			if (string.IsNullOrWhiteSpace(customData))
			{
				return false;
			}

			var paymentAdditionalData = XML.Deserialize<PaymentAdditionalData>(customData);
			return paymentAdditionalData?.SilentPay == true;
		}

		public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
		{
		}

		public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
			 IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
		{
			PluginContext.Log.Warn("Emergency Cancel Payment...");
			// The reversal is built from the amount alone; no order items are attached and
			// transactionId is not passed on.
			var initTransaction = InitTransaction(sum, TransactionType.Reversal);
			CreateTransaction(initTransaction, printer, viewManager);
			PluginContext.Log.Warn("Emergency Cancel Payment - Ok");
		}

		public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
			 IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
		{
			PluginContext.Log.Warn("Emergency Cancel Payment Silently...");
			var initTransaction = InitTransaction(sum, TransactionType.Reversal);
			// No view manager is passed, so CreateTransaction runs with its null default.
			CreateTransaction(initTransaction, printer);
			PluginContext.Log.Warn("Emergency Cancel Payment Silently - Ok");
		}

		public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager,
			 IPaymentDataContext context)
		{
			PluginContext.Log.Info($"{PaymentSystemKey} payment has been added: total order amount - {order.FullSum}, order number - {order.Number}");
		}

		public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer,
			 IViewManager viewManager,
			IPaymentDataContext context)
		{
			return true;
		}

		public void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
			 IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
		{
			PluginContext.Log.Info("Payment started...");
			// The order's product lines are sent along with the amount.
			var initTransaction = InitTransaction(sum, TransactionType.Payment, order);
			var transaction = CreateTransaction(initTransaction, printer, viewManager);

			// AmountGratuity is in minor units, so 250 becomes a 2.50 donation. A failure while
			// adding the donation surfaces as PaymentActionFailedException after the card
			// transaction has already completed.
			if (transaction.AmountGratuity > 0)
			{
				var additionalDataForDonation = GetAdditionalDataForDonation(transaction);
				AddDonationToOrder(order, paymentTypeId, (decimal) transaction.AmountGratuity / 100, additionalDataForDonation, operationService);
				PluginContext.Operations.AddNotificationMessage("Tipping successfully added to order!", PaymentSystemName);
			}

			PluginContext.Log.Info("Payment successfully completed!");
		}

		public void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
			IReceiptPrinter printer, IPaymentDataContext context)
		{
			PluginContext.Log.Warn("Silent pay not supported");
		}

		/// <remarks> Вызывается при возврате на заказ </remarks>
		public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
			IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
		{
			PluginContext.Log.Info("Return payment...");
			// The refund amount is sent as a plain reversal, as in the emergency-cancel paths.
			var initTransaction = InitTransaction(sum, TransactionType.Reversal);
			CreateTransaction(initTransaction, printer, viewManager);
			PluginContext.Log.Info("Return payment - Ok");
		}

		/// <remarks> Вызывается при возврате без заказа </remarks>
		public void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer,
			IViewManager viewManager)
		{
			PluginContext.Log.Info("Return Payment Without Order...");
			var initTransaction = InitTransaction(sum, TransactionType.Reversal);
			CreateTransaction(initTransaction, printer, viewManager);
			PluginContext.Log.Info("Return Payment Without Orde - Ok");
		}

		/// <summary>
		/// SilentPay is set only when a tip exists, and this is only called in that case, so stored
		/// donations always carry true. The "as" cast leaves Transaction null if the returned
		/// object is not a TransactionDTO.
		/// </summary>
		private ExternalPaymentItemAdditionalData GetAdditionalDataForDonation(ITransaction transaction)
		{
			return new ExternalPaymentItemAdditionalData
			{
				CustomData = XML.Serialize(new PaymentAdditionalData
				{
					SilentPay = transaction.AmountGratuity > 0,
					Transaction = transaction as TransactionDTO
				})
			};
		}

		private ITransaction CreateTransaction(ICreatingTransaction creatingTransaction, IReceiptPrinter receiptPrinter, IViewManager viewManager = null)
		{
			if (creatingTransaction == null)
			{
				throw new ArgumentNullException(nameof(creatingTransaction));
			}

			// Checked outside the try block, so this exception and the null check above reach the
			// caller unwrapped.
			if (TerminalId == Guid.Empty)
			{
				PluginContext.Log.Error("An error has occured before creating transaction: Select current terminal!");
				throw new PaymentActionFailedException("Select current terminal!");
			}

			try
			{
				// Item prices are logged both in minor units and divided by 100; with no order the
				// item list is empty.
				var paymentItems = creatingTransaction.Items != null
					? string.Join("\r\n", creatingTransaction.Items.Select(i =>
						$"Name - {i.Name}, Price - {i.UnitPrice} ({(decimal)i.UnitPrice / 100}), Quantity - {i.Quantity}"))
					: "";

				PluginContext.Log.Info($"Create transaction: Transaction type - {creatingTransaction.Type}, TerminalId {TerminalId}, Amount - {creatingTransaction.Amount} ({(decimal)creatingTransaction.Amount / 100}), " +
				                       $"Currency - {creatingTransaction.Currency}, AmountCashback - {creatingTransaction.AmountCashback} ({(decimal)(creatingTransaction.AmountCashback ?? 0) / 100}), " +
				                       $"Items: {paymentItems}");

				// Blocks the calling thread until the asynchronous terminal call finishes. Any
				// exception it throws is caught below.
				var transaction = _transactionManager.CreateAsync(creatingTransaction, TerminalId, viewManager).GetAwaiter().GetResult();

				PluginContext.Log.Info($"Transaction \"{transaction.Type}\" - {transaction.Id}, amount: {transaction.Amount}, " +
				                       $"gratuity: {transaction.AmountGratuity}, cashback: {transaction.AmountCashback}, total: {transaction.FinalTransactionAmount} on terminal {TerminalId} was successfully completed");

				// Printing runs only after a successful transaction. PrintReceiptSlip catches its
				// own errors, so a failed print never fails the payment.
				PrintReceiptSlip(transaction.Id, TerminalId, receiptPrinter);
				return transaction;
			}
			catch (Exception ex)
			{
				if (ex.InnerException == null)
				{
					PluginContext.Log.Error(ex.Message);
				}								
				else
				{
					PluginContext.Log.Error(ex.Message + ". Reason: " + ex.InnerException.Message);
				}

				// Only the outer message reaches the caller; the inner reason goes to the log
				// only.
				throw new PaymentActionFailedException(ex.Message);
			}
		}


		/// <summary>
		/// Money is sent as whole minor units. decimal.ToInt32 truncates toward zero, so 12.345
		/// becomes 1234. It throws OverflowException if the value is outside the Int32 range.
		/// </summary>
		private CreatingTransaction InitTransaction(decimal sum, TransactionType type, IOrder order = null)
		{
			return new CreatingTransaction
			{
				Amount = decimal.ToInt32(sum * 100),			
				Currency = _settings.Currency, 
				Type = type,
				Items = order?.Items.Where(x => x is IOrderProductItem).Cast<IOrderProductItem>().Select(i => new CreatingTransactionItem
				{
					Name = i.Product?.Name,
					Quantity = i.Amount,
					UnitPrice = decimal.ToInt32(i.Price * 100)
				})
			};
		}

		private void PrintReceiptSlip(Guid transactionId, Guid terminalId, IReceiptPrinter receiptPrinter)
		{
			// Nothing is printed when tickets are turned off or no printer was supplied.
			if (!_settings.PrintTickets || receiptPrinter == null)
			{
				return;
			}

			PluginContext.Log.Info("Print Receipts...");
			// Waits before the first request, negative timeouts clamped to zero. The value goes to
			// Thread.Sleep, so it is in milliseconds.
			Thread.Sleep(Math.Max(_settings.TicketTimeout, 0));

			// At most three requests are made. The counter grows only when a request throws, and
			// success leaves the loop at once. Three failures, each followed by another wait,
			// leave ticket null.
			var countAttemptsRequestReceipt = 3;
			var attempt = 0;
			try
			{
				IRetrievedTicket ticket = null;
				while (attempt < countAttemptsRequestReceipt)
				{
					try
					{
						PluginContext.Log.Info("Ticket Request...");
						ticket = _transactionService.GetReceiptAsync(transactionId, terminalId).GetAwaiter().GetResult();
						break;
					}
					catch (Exception ex)
					{
						PluginContext.Log.Error($"Ticket Request Attempt, {attempt++}... " + ex.Message + " " + ex.InnerException?.Message);
						Thread.Sleep(Math.Max(_settings.TicketTimeout, 0));
					}
				}

				if (ticket == null)
				{
					PluginContext.Operations.AddErrorMessage("Error request ticket!", PaymentSystemKey);
					PluginContext.Log.Error("Error request ticket! Retrieved Ticket is null!");
					return;
				}

				// The merchant slip is added before the customer slip, and each receipt the
				// builder returns is printed in turn.
				foreach (var receipt in ReceiptBuilder.Create()
					.AddReceipt(ticket.MerchantReceipt, ReceiptType.Merchant)
					.AddReceipt(ticket.CustomerReceipt, ReceiptType.Customer)
					.Build())
				{
					receiptPrinter.Print(receipt);
				}
			}
			catch (Exception ex)
			{
				PluginContext.Operations.AddErrorMessage("An error has occured while processing receipt slip printing request", PaymentSystemKey);
				PluginContext.Log.Error($"An error has occured while processing receipt slip printing request for transaction {transactionId} on terminal {terminalId}. Reason: {ex.Message}");
			}
		}

		/// <summary>
		/// Adds a tip as a donation paid with the same payment type as the card payment. It then
		/// checks that the donation really landed on the order with the expected sum, throwing
		/// PaymentActionFailedException at any failed step.
		/// </summary>
		private void AddDonationToOrder(IOrder order, Guid paymentTypeId, decimal donationAmount, IPaymentItemAdditionalData paymentAdditionalData, IOperationService operations)
		{
			PluginContext.Log.Info($"Adding a donation to an order (amount: {donationAmount})...");

			var donationTypes = PluginContext.Operations.GetDonationTypesCompatibleWith(order);

			if (donationTypes == null)
			{
				PluginContext.Log.Error("Unable to apply donation to order! Donations not configure!");
				throw new PaymentActionFailedException("Unable to apply donation to order! Donations not configure!");
			}

			PluginContext.Log.Info("Compatible donation types: " + string.Join("; ", donationTypes.Select(s => s.Name)) + "...");

			// The first compatible donation type that lists this payment type is used; if several
			// match, the rest are ignored.
			var donation = donationTypes.FirstOrDefault(x => x.PaymentTypes.Any(pt => pt.Id == paymentTypeId));

			if (donation == null)
			{
				PluginContext.Log.Error("Unable to apply donation to order! donation type is null!");
				throw new PaymentActionFailedException("Unable to apply donation to order! donation type is null!");
			}

			// Fetches the matching payment type object itself, which AddDonation needs in addition
			// to the donation type.
			var type = donation.PaymentTypes.FirstOrDefault(x => x.Id == paymentTypeId);

			if (type == null)
			{
				PluginContext.Log.Error("Unable to apply donation to order! payment type is null.");
				throw new PaymentActionFailedException("Unable to apply donation to order! payment type is null.");
			}

			var cred = PluginContext.Operations.GetCredentials();

			var paymentItem = operations.AddDonation(cred, order, donation, type, paymentAdditionalData, false, donationAmount);
			PluginContext.Log.Info($"Donnation added, sum: {donationAmount}, payment type name - {paymentItem.Type.Name}");

			// The order handed in is the snapshot from before the donation, so the current one is read.
			if (!operations.GetOrderById(order.Id).Donations.Contains(paymentItem))
			{
				PluginContext.Log.Error("Unable to apply donation to order! Order donations is empty!");
				throw new PaymentActionFailedException("Unable to apply donation to order! Order donations is empty!");
			}

			// Compares the stored sum with the requested one to the exact decimal, so any rounding
			// by the host makes this check fail.
			if (paymentItem.Sum != donationAmount)
			{
				PluginContext.Log.Error("Unable to apply donation to order! order donation amount is not equal to the optomany donation amount!");
				throw new PaymentActionFailedException("Unable to apply donation to order! order donation amount is not equal to the optomany donation amount!");
			}
		}
	}
}
