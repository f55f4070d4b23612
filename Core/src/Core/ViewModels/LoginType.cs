/*
 * Login result kinds; None is zero and so the default value.
 */
namespace CORE.ViewModels
{
    public enum LoginType
    {
        None,
        User,
        Admin,
        WrongPin
    }
}
