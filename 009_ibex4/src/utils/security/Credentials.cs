/*
 * Holds a user name, password and domain as plain fields.
 */
namespace ibex4.utils.security;

class Credentials
{
  public string userName;
  public string password;
  public string domain;
}
