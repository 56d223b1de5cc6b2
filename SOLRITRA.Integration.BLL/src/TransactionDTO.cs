/*
 * Flat transaction shape with no JSON mapping. Its status, date and amounts are non-nullable,
 * unlike RetrievedTransaction's nullable ones, so whoever fills it must choose values for missing
 * data.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;
  using SOLRITRA.Integration.Interfaces;

  public class TransactionDTO : ITransaction
  {
    public Guid Id { get; set; }
    public string TerminalId { get; set; }
    public int Amount { get; set; }
    public TransactionType Type { get; set; }
    public TransactionStatus Status { get; set; }
    public DateTime DateTime { get; set; }
    public int AmountCashback { get; set; }
    public int AmountGratuity { get; set; }
    public int FinalTransactionAmount { get; set; }
    public string PaymentMethod { get; set; }
    public string TableName { get; set; }
    public string WaiterName { get; set; }
  }
}
