/*
 * Declares asynchronous calls to list terminals, fetch one by ID, and request a report on one.
 */
namespace SOLRITRA.Integration.Interfaces
{
  using System;
  using System.Threading.Tasks;

  /// <summary>
  /// Terminal API calls.
  /// </summary>
  public interface ITerminalService
  {
    Task<ITerminalsList> GetAsync();

    Task<IRetrievedTerminal> GetAsync(Guid id);

    Task ReportAsync(Guid id, SolritraReportType reportType);
  }
}
