using Android.Text.Method;
using Android.Views;
using Java.Lang;

namespace Droid.Utils
{
    /// <summary>
    /// Shows each character of a password as an asterisk.
    /// </summary>
    public class AsteriskPasswordTransformationMethod : PasswordTransformationMethod
    {
        public override ICharSequence GetTransformationFormatted(ICharSequence source, View view)
        {
            return new String(new string('*', source?.Length() ?? 0));
        }
    }
}
