/*
 * Keyboard input kinds; Text is zero and so the default value.
 */
namespace Droid.Views
{
    public enum KeyboardType
    {
        Text,
        Phone,
        Email,
        Password,
        CapCharacters,
        MultiLine,
        Number
    }
}
