namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Links of a ticket.
  /// </summary>
  public interface IRetrievedTicketLinks
  {
  }
}
