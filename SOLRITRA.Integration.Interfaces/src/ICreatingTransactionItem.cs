namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// A line on the bill of a new transaction.
  /// </summary>
  public interface ICreatingTransactionItem
  {
    string Name { get; }

    decimal Quantity { get; }

    int UnitPrice { get; }
  }
}
