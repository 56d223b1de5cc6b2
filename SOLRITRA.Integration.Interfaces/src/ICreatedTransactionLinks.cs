namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Links of a created transaction.
  /// </summary>
  public interface ICreatedTransactionLinks
  {
  }
}
