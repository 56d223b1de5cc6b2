/*
 * Exception for a missing client secret. The parameterless constructor uses a fixed default
 * message.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  [Serializable]
  public class ClientSecretNotSetException : Exception
  {
    private const string DEFAULT_MESSAGE = "Client secret not set";

    public ClientSecretNotSetException() : base(DEFAULT_MESSAGE)
    {
    }

    public ClientSecretNotSetException(string message) : base(message)
    {
    }
  }
}
