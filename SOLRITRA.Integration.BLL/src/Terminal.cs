/*
 * Minimal terminal pairing a Guid with a display name.
 */
namespace SOLRITRA.Integration.BLL
{
  using System;
  using SOLRITRA.Integration.Interfaces;

  public class Terminal : ITerminal
  {
    public Guid Id { get; set; }

    public string Name { get; set; }
  }
}
