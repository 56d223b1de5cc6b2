/*
 * Exception carrying a message about a rejected refresh token.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  [Serializable]
  public class RefreshTokenIsInvalidException : Exception
  {
    public RefreshTokenIsInvalidException(string message) : base(message)
    {
    }
  }
}
