/*
 * Terminal read from the JSON. Its Guid is not sent as a field; it is taken from the tail of the
 * self link.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;
  using SOLRITRA.Integration.Interfaces;

  public class RetrievedTerminal : BaseSolritraEntity, IRetrievedTerminal
  {
    /// <summary>
    /// Computed on every read and kept out of the JSON. An empty or unparseable self href gives
    /// Guid.Empty.
    /// </summary>
    [JsonIgnore]
    public Guid Id => GetId(Links.Self?.Href);

    /// <summary>
    /// Code holds the JSON "terminalId" string, which is separate from the Guid Id.
    /// </summary>
    [JsonProperty("terminalId")]
    public string Code { get; set; }

    [JsonProperty("pos")]
    public string PosId { get; set; }

    [JsonProperty("channelId")]
    public string ChannelId { get; set; }

    [JsonProperty("manufacturer")]
    public string Manufacturer { get; set; }

    /// <summary>
    /// Read from the enum name in the JSON, not a number.
    /// </summary>
    [JsonProperty("terminalStatus")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TerminalStatus Status { get; set; }

    [JsonProperty("terminalName")]
    public string Name { get; set; }

    [JsonProperty("serialNumber")]
    public string SerialNumber { get; set; }

    /// <summary>
    /// Starts populated so that Id can read Links.Self without a null check on Links.
    /// </summary>
    [JsonProperty("_links")]
    public IRetrievedTerminalLinks Links { get; set; } = new RetrievedTerminalLinks();
  }
}
