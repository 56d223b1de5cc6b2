namespace SOLRITRA.Integration.BLL
{
  using System;

  /// <summary>
  /// Derives from SolritraApiException, so a handler for the base type also catches this.
  /// </summary>
  [Serializable]
  public class SolritraApiNotFoundException : SolritraApiException
  {
    public SolritraApiNotFoundException(string message) : base (message)
    {
    }
  }
}
