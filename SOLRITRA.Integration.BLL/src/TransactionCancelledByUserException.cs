/*
 * Exception carrying a message for a transaction the user cancelled.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  [Serializable]
  public class TransactionCancelledByUserException : Exception
  {
    public TransactionCancelledByUserException(string message) : base(message)
    {
    }
  }
}
