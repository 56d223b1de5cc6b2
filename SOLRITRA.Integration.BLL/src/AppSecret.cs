/*
 * Holds a client identifier and secret as a pair; marked Serializable so instances can be
 * serialized whole.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;
  using SOLRITRA.Integration.Interfaces;

  [Serializable]
  public class AppSecret : IAppSecret
  {
    public string ClientId { get; set; }

    public string ClientSecret { get; set; }
  }
}
