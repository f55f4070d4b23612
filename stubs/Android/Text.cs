// Stand-in of Android.Text (Xamarin.Android): input types, filters, text-changed arguments, HTML text, and the
// transformation / key / movement methods of a TextView.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3,
        TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80, TextVariationWebEmailAddress = 0xd0,
        NumberVariationPassword = 0x10, TextFlagCapCharacters = 0x1000, TextFlagMultiLine = 0x20000
    }

    public interface IInputFilter
    {
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }

    public interface ISpanned : ICharSequence
    {
    }

    /// <summary>HTML text as the screen shows it: tags dropped, entities decoded.</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => new Spanned(source);

        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string text;
            public Spanned(string html)
            {
                // Keeps only the decoded text and the line breaks from br tags; the real
                // Html.fromHtml also turns block tags such as p into line breaks and keeps styling
                // and links as spans.
                text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html ?? "", @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
            }
            public char CharAt(int index) => text[index];
            public int Length() => text.Length;
            public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
            public override string ToString() => text;
        }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
        ICharSequence GetTransformationFormatted(ICharSequence source, Views.View view);
    }

    public interface IKeyListener
    {
    }

    public interface IMovementMethod
    {
    }

    /// <summary>Shows each character of a password as a dot.</summary>
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
        public virtual ICharSequence GetTransformationFormatted(ICharSequence source, Views.View view)
            => new Java.Lang.String(new string('\u2022', source?.Length() ?? 0));
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    /// <summary>The key listener an EditText has until the code removes it (making it read-only).</summary>
    public class TextKeyListener : Java.Lang.Object, IKeyListener
    {
        internal static readonly TextKeyListener Default = new TextKeyListener();
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions { }
}
