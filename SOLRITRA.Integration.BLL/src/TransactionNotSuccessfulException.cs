/*
 * Exception carrying a message for a transaction that did not succeed.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  [Serializable]
  public class TransactionNotSuccessfulException : Exception
  {
    public TransactionNotSuccessfulException(string message) : base(message)
    {
    }
  }
}
