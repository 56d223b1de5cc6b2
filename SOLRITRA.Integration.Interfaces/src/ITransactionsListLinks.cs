namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Links of a transactions list.
  /// </summary>
  public interface ITransactionsListLinks
  {
  }
}
