/*
 * Base exception type that the conflict and not-found exceptions derive from. It takes an optional
 * message.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  [Serializable]
  public class SolritraApiException : Exception
  {
    public SolritraApiException()
    {
    }

    public SolritraApiException(string message) : base(message)
    {
    }
  }
}
