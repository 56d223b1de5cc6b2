/*
 * Exception for a failed cancellation. It keeps the underlying error as its inner exception.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  [Serializable]
  public class TransactionCancellingFailedException : Exception
  {
    public TransactionCancellingFailedException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
