/*
 * Declares ISplitTransaction as an interface with no members, so any class satisfies it.
 */
namespace SOLRITRA.Integration.Interfaces
{
  public interface ISplitTransaction
  {
  }
}
