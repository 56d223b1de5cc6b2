/*
 * Derives a Guid from the last 36 characters of a link. A blank link, or a tail that does not
 * parse, gives Guid.Empty.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;

  public abstract class BaseSolritraEntity
  {
    protected Guid GetId(string link)
    {
      if (string.IsNullOrWhiteSpace(link))
      {
        return Guid.Empty;
      }

      Guid.TryParse(link.Substring(link.Length - 36, 36), out var id);
      return id;
    }
  }
}
