namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Hosts, currency and receipt settings of the plugin.
  /// </summary>
  public interface IApplicationSettings
  {
    bool PrintTickets { get; }

    string Host { get; }

    string ApiAuthHost { get; }

    string ApiAuthRedirectUri { get; }

    string Currency { get; }

    int TicketTimeout { get; }
  }
}
