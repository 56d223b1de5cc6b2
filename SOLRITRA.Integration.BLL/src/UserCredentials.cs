/*
 * Holds a username and password pair as plain strings.
 */
namespace SOLRITRA.Integration.BLL
{
  using SOLRITRA.Integration.Interfaces;

  public class UserCredentials : IUserCredentials
  {
    public string Username { get; set; }

    public string Password { get; set; }
  }
}
