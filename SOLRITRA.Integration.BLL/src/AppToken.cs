/*
 * Token response mapped from JSON by its snake_case keys. DateCreated and DateExpire are
 * JsonIgnore, so JSON never fills or writes them and other code must set them.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;
  using Newtonsoft.Json;
  using Solritra.Integration.Infrastructure;
  using SOLRITRA.Integration.Interfaces;

  [Serializable]
  public class AppToken : IAppToken
  {
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }

    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; }

    [JsonProperty("expires_in")]
    public int ExpiresIn { get; set; }

    [JsonProperty("token_type")]
    public string TokenType { get; set; }

    [JsonIgnore]
    public DateTime DateCreated { get; set; }

    [JsonIgnore]
    public DateTime DateExpire { get; set; }
  }
}
