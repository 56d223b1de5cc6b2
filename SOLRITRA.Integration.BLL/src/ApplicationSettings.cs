/*
 * Plain settings holder. AuthorizationService receives it as IApplicationSettings and hands it to
 * its base class. Nothing here checks or defaults the values.
 */
namespace SOLRITRA.Integration.BLL
{
  using SOLRITRA.Integration.Interfaces;

  public class ApplicationSettings : IApplicationSettings
  {
    public bool PrintTickets { get; set; }

    public string Host { get; set; }

    public string ApiAuthHost { get; set; }

    public string ApiAuthRedirectUri { get; set; }

    public string Currency { get; set; }

    public int TicketTimeout { get; set; }
  }
}
