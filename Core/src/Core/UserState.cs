/*
 * Holds the app-wide online or offline mode, which UserManager's login paths set.
 */
namespace CORE
{
	public static class UserState
	{
		public static UserStateMode UserStateMode { get; set; }
	}
}
