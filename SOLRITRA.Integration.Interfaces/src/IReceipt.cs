/*
 * Lists the fields of one receipt copy, all typed as strings or string sequences, so Amount,
 * FinalAmount, CashbackAmount, TipAmount and the dates have no numeric or date type and need
 * parsing before any arithmetic or comparison.
 */
namespace SOLRITRA.Integration.Interfaces
{
  using System.Collections.Generic;

  /// <summary>
  /// Printed receipt data, kept as the text received.
  /// </summary>
  public interface IReceipt
  {
    string MerchantId { get; }

    string TerminalId { get; }

    string ApplicationId { get; }

    string IssuerName { get; }

    string ExpiryDate { get; }

    string PanSequenceNumber { get; }

    string StartDate { get; }

    string DataSource { get; }

    string TransactionType { get; }

    string Amount { get; }

    string CvmResult { get; }

    /// <summary>
    /// MerchantNames, MerchantAddresses and FinalMessages can each hold several lines.
    /// </summary>
    IEnumerable<string> MerchantNames { get; }

    IEnumerable<string> MerchantAddresses { get; }

    string DateTime { get; }

    string Message { get; }

    string TransactionNumber { get; }

    string FinalAmount { get; }

    IEnumerable<string> FinalMessages { get; }

    string CashbackAmount { get; }

    string TipAmount { get; }
  }
}
