namespace SOLRITRA.Integration.Interfaces
{
  using System;

  /// <summary>
  /// A terminal as returned by the API.
  /// </summary>
  public interface IRetrievedTerminal
  {
    Guid Id { get; }

    string PosId { get; }

    string Manufacturer { get; }

    string Name { get; }

    string SerialNumber { get; }
  }
}
