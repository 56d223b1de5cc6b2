/*
 * Exception whose parameterless constructor supplies a fixed default message.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  [Serializable]
  public class ClientIdNotSetException : Exception
  {
    private const string DEFAULT_MESSAGE = "Client identifier not set";

    public ClientIdNotSetException() : base(DEFAULT_MESSAGE)
    {
    }

    /// <summary>
    /// Replaces the default message with the caller's text.
    /// </summary>
    public ClientIdNotSetException(string message) : base(message)
    {
    }
  }
}
