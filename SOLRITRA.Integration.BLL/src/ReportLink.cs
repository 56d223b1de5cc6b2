/*
 * A link that also reads the JSON "templated" flag.
 */
namespace SOLRITRA.Integration.BLL
{
  using Newtonsoft.Json;
  using SOLRITRA.Integration.Interfaces;

  public class ReportLink : Link, IReportLink
  {
    [JsonProperty("templated")]
    public bool Templated { get; set; }
  }
}
