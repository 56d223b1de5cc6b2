/*
 * Creates a payment transaction on a terminal through the transaction service, then polls it until
 * it reaches a final status, showing progress on an optional view. CreateAsync checks its inputs,
 * turns every creation error into a CreateTransactionFailedException with a user-facing message,
 * and then calls GetAsync in a loop. After each poll, GetStageDescription builds the progress text
 * from the stage, the step or the status. A successful status returns a TransactionDTO, and a
 * failed or cancelled status throws. If polling runs out of time or tries, the service is asked to
 * cancel, and every path from there ends in an exception.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using Solritra.Integration.Infrastructure;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Solritra
{
	public class SolritraTransactionManager
	{
		/// <summary>
		/// The limit is in milliseconds (120 s), and it is measured from the last change of stage
		/// or step, not from the start.
		/// </summary>
		private const int POLLING_TIMEOUT = 120000;

		private const int TRANSACTION_POLLING_DELAY = 100;

		/// <summary>
		/// The failure counter is never reset by a successful poll, so the limit is five failed
		/// polls across the whole wait.
		/// </summary>
		private const int TRANSACTION_TRY_COUNT = 5;

		private readonly ITransactionService _transactionService;

		public SolritraTransactionManager(ITransactionService transactionService)
		{
			_transactionService = transactionService ?? throw new ArgumentNullException("transactionService");
		}

		/// <summary>
		/// The optional viewManager only receives progress messages, so with null the method polls
		/// silently.
		/// </summary>
		public async Task<ITransaction> CreateAsync(ICreatingTransaction creatingTransaction, Guid terminalId, IViewManager viewManager = null)
		{
			if (creatingTransaction == null)
			{
				throw new ArgumentNullException("creatingTransaction");
			}
			if (terminalId == Guid.Empty)
			{
				throw new InvalidOperationException("Terminal identifier cannot be empty");
			}

			IRetrievedTransaction transaction;
			try
			{
				transaction = await _transactionService.CreateAsync(creatingTransaction, terminalId);
			}
			catch (SolritraApiConflictException ex)
			{
				throw new CreateTransactionFailedException("Your current payment may not be completed in the POS terminal. Complete the current payment and try again", ex);
			}
			catch (RefreshTokenIsInvalidException ex)
			{
				throw new CreateTransactionFailedException("Creating transaction request failed because of authentication error. Please logout then login and try again", ex);
			}
			catch (ClientIdNotSetException ex)
			{
				throw new CreateTransactionFailedException("Creating transaction request failed. Please, check the client identifier with service menu", ex);
			}
			catch (ClientSecretNotSetException ex)
			{
				throw new CreateTransactionFailedException("Creating transaction request failed. Please, check the client secret with service menu", ex);
			}
			catch (Exception ex)
			{
				throw new CreateTransactionFailedException("An error has occured while creating transaction", ex);
			}

			// Shows the stage that creation returned before the first poll.
			viewManager?.ChangeProgressBarMessage(GetStageDescription(transaction));
			Guid transactionId = transaction.Id;
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			int transactionStatusCheckCount = 0;
			TransactionStage currentTransactionStage = transaction.Stage;
			// The step starts as null, so the first poll that reports a step counts as a change
			// and restarts the clock.
			TransactionStep? currentStep = null;
			// The loop ends when the current stage or step has lasted 120 seconds, or after five
			// failed polls.
			while (stopwatch.ElapsedMilliseconds < POLLING_TIMEOUT && transactionStatusCheckCount < TRANSACTION_TRY_COUNT)
			{
				await Task.Delay(TRANSACTION_POLLING_DELAY);
				try
				{
					transaction = await _transactionService.GetAsync(transactionId, terminalId);
				}
				catch
				{
					// The count is shown before it is increased, so the first failure reads
					// "Attempt, 0".
					viewManager?.ChangeProgressBarMessage($"SOLRITRA Connection Lost! Transaction Request Attempt, {transactionStatusCheckCount}...");
					transactionStatusCheckCount++;
					// With this extra pause, a failed poll takes about 1.1 s instead of 0.1 s.
					await Task.Delay(1000);
					continue;
				}
				viewManager?.ChangeProgressBarMessage(GetStageDescription(transaction));
				// A new stage or step restarts the stopwatch, so each one gets its own 120 s
				// budget.
				if (transaction.Stage != currentTransactionStage || transaction.CurrentStep != currentStep)
				{
					currentTransactionStage = transaction.Stage;
					currentStep = transaction.CurrentStep;
					stopwatch.Restart();
				}
				// A null status, or a status not listed below, keeps the loop polling.
				TransactionStatus? status = transaction.Status;
				if (status.HasValue)
				{
					switch (status.GetValueOrDefault())
					{
					case TransactionStatus.Successful:
						// Missing gratuity, cashback and final amounts become 0, and a missing
						// date becomes DateTime.MinValue.
						return new TransactionDTO
						{
							Id = transaction.Id,
							AmountGratuity = transaction.AmountGratuity ?? 0,
							TerminalId = transaction.TerminalId,
							Amount = transaction.Amount,
							AmountCashback = transaction.AmountCashback ?? 0,
							DateTime = transaction.DateTime ?? DateTime.MinValue,
							FinalTransactionAmount = transaction.FinalTransactionAmount ?? 0,
							PaymentMethod = transaction.PaymentMethod,
							Status = TransactionStatus.Successful,
							TableName = transaction.TableName,
							Type = transaction.Type,
							WaiterName = transaction.WaiterName
						};
					case TransactionStatus.NotSuccessful:
						throw new TransactionNotSuccessfulException("Transaction not completed!");
					case TransactionStatus.Cancelled:
						throw new TransactionCancelledByUserException("Transaction canceled by user!");
					}
				}
			}
			// This point is reached after a timeout or after five failed polls, and both cases
			// lead to a forced cancel.
			try
			{
				viewManager?.ChangeProgressBarMessage("Checking transaction status is time-out, forcibly cancelling transaction was started");
				await _transactionService.CancelAsync(transactionId, terminalId);
			}
			catch (SolritraApiException)
			{
				throw new TransactionCancelledTimeoutException("Timed out trying to connect to SOLRITRA service.");
			}
			catch (Exception cancelException)
			{
				throw new TransactionCancellingFailedException("An error has occured while forcibly cancelling transaction", cancelException);
			}
			// Thrown after the try, so a forced cancel that succeeded reaches the caller as a timeout.
			throw new TransactionCancelledTimeoutException("Transaction was forcibly cancelled! Timed out trying to connect to SOLRITRA service.");
		}

		/// <summary>
		/// Builds two lines: a header with the type, the amount divided by 100 and the currency,
		/// then the stage text. For example, an Amount of 1250 shows as 12.5.
		/// </summary>
		private string GetStageDescription(IRetrievedTransaction transaction)
		{
			string result = $"SOLRITRA {transaction.Type}, Amount: {transaction.Amount / 100m} {transaction.CurrencyCode}\r\n";
			switch (transaction.Stage)
			{
			case TransactionStage.Queued:
				return result + "QUEUED";
			case TransactionStage.InProgress:
				return result + "IN PROGRESS: " + GetStepDescription(transaction.CurrentStep);
			case TransactionStage.Cancelling:
				return result + "CANCELLING";
			case TransactionStage.Complete:
				return result + "COMPLETE: " + GetStatusDescription(transaction.Status);
			// Stages not listed here are shown as PROCESSING.
			default:
				return result + "PROCESSING";
			}
		}

		/// <summary>
		/// A null or unlisted status leaves nothing after the "COMPLETE: " label.
		/// </summary>
		private string GetStatusDescription(TransactionStatus? status)
		{
			if (status.HasValue)
			{
				switch (status.GetValueOrDefault())
				{
				case TransactionStatus.Successful:
					return "SUCCESSFUL";
				case TransactionStatus.Cancelled:
					return "CANCELLED BY USER";
				case TransactionStatus.NotSuccessful:
					return "NOT SUCCESSFUL";
				}
			}
			return "";
		}

		/// <summary>
		/// A null or unlisted step is shown as PROCESSING.
		/// </summary>
		private string GetStepDescription(TransactionStep? step)
		{
			if (step.HasValue)
			{
				switch (step.GetValueOrDefault())
				{
				case TransactionStep.Connecting:
					return "CONNECTING";
				case TransactionStep.ConnectingMade:
					return "CONNECTING MADE";
				case TransactionStep.Approved:
					return "APPROVED";
				case TransactionStep.Declined:
					return "DECLINED";
				case TransactionStep.InsertCard:
					return "INSERT CARD";
				case TransactionStep.CardError:
					return "CARD ERROR";
				case TransactionStep.ProcessingError:
					return "PROCESSING ERROR";
				case TransactionStep.RemoveCard:
					return "REMOVE CARD";
				case TransactionStep.TryAgain:
					return "TRY AGAIN";
				case TransactionStep.PresentCard:
					return "PRESENT CARD";
				case TransactionStep.RepresentCard:
					return "REPRESENT CARD";
				case TransactionStep.CardNotSupported:
					return "CARD NOT SUPPORTED";
				case TransactionStep.PresentOnlyOneCard:
					return "PRESENT ONLY ONE CARD";
				case TransactionStep.PleaseWait:
					return "PLEASE WAIT";
				case TransactionStep.BadSwipe:
					return "BAD SWIPE";
				case TransactionStep.CardExpired:
					return "CARD EXPIRED";
				case TransactionStep.DeclinedByCard:
					return "DECLINED BY CARD";
				case TransactionStep.PinEntry:
					return "PIN ENTRY";
				case TransactionStep.CashbackAmountEntry:
					return "CASHBACK AMOUNT ENTRY";
				case TransactionStep.PaperOut:
					return "PAPER OUT";
				}
			}
			return "PROCESSING";
		}
	}
}
