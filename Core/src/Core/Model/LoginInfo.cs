/*
 * Holds the credentials UserManager saves and compares: a username, a password (for admins this is
 * the PIN) and the remember-me flag.
 */
namespace CORE.Model
{
	public class LoginInfo
	{
		public LoginInfo()
		{
		}

		public LoginInfo(string username, string password, bool rememberMe)
		{
			Username = username;
			Password = password;
			RememberMe = rememberMe;
		}

		public string Username { get; set; }

		public string Password { get; set; }

		public bool RememberMe { get; set; }
	}
}
