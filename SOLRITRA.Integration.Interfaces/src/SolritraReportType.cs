namespace SOLRITRA.Integration.Interfaces
{
  /// <summary>
  /// Report printed on a terminal; sent in the URL by name.
  /// </summary>
  public enum SolritraReportType
  {
    XReport,
    ZReport,
    EndOfDayReport
  }
}
