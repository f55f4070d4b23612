using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;
using static CORE.THome;
using CoreLanguage = CORE.Language.LanguageManager;
using ScreensLanguage = Core.Screens.LanguageManager;

namespace Core.Tests
{
    /// <summary>
    /// The English text files: every key the text classes read has a text, and a language switch
    /// reaches the screens' listeners with English for a language that has no file.
    /// </summary>
    public class TextTests
    {
        /// <summary>
        /// A missing text comes back as "$key" from I18N and as the key itself from Language; keys
        /// are words joined by underscores, which no text is.
        /// </summary>
        static readonly Regex Missing = new Regex(@"^\$|^[a-z][a-z0-9]*(_[A-Za-z0-9]+)+$");

        static readonly string[] TextNamespaces = { "CORE", "CORE.Language.Screens", "Core.Screens", "TUnit" };

        /// <summary>
        /// Settings and the screens' language choice are saved under APP_DATA_DIR and HOME, which
        /// TestSetup points at a temporary folder; the texts start as the app starts them.
        /// </summary>
        static TextTests()
        {
            CoreLanguage.Init();
        }

        [Fact]
        public void EveryKeyTheTextClassesReadHasAnEnglishText()
        {
            var textClasses = typeof(CORE.TAlert).Assembly.GetTypes()
                .Where(type => !type.IsNested && TextNamespaces.Contains(type.Namespace) && Regex.IsMatch(type.Name, "^T[A-Z]"))
                .SelectMany(WithNested);

            var missing = new List<string>();
            foreach (var type in textClasses)
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
                    foreach (var text in Texts(property.GetValue(null)))
                        if (Missing.IsMatch(text))
                            missing.Add($"{type.FullName}.{property.Name}: {text}");

            Assert.Empty(missing);
        }

        [Fact]
        public void ALanguageSwitchReachesTheScreensAndALanguageWithNoFileReadsEnglish()
        {
            CORE.Storage.Settings.CurrentLanguage = Lang.EN;
            CoreLanguage.Refresh();
            ScreensLanguage.ChangeLanguage(ScreensLanguage.Langs.En);
            var coreEnglish = CORE.TAlert.Ok;
            var screensEnglish = Core.Screens.TGeneral.Ok;

            var coreChanges = 0;
            var screensChanges = new List<ScreensLanguage.Langs>();
            using (CoreLanguage.WhenLanguageChange.Subscribe(_ => coreChanges++))
            using (ScreensLanguage.WhenLocale.Subscribe(screensChanges.Add))
            {
                CORE.Storage.Settings.CurrentLanguage = Lang.IT;
                CoreLanguage.Refresh();
                ScreensLanguage.ChangeLanguage(ScreensLanguage.Langs.It);
            }

            // WhenLanguageChange replays the last change on subscribing, then gives the switch.
            Assert.Equal(2, coreChanges);
            Assert.Equal(new[] { ScreensLanguage.Langs.It }, screensChanges);
            Assert.Equal(Ralrarex.Core.Lang.Locale.Italian, ScreensLanguage.SelectedLanguage.Locale);
            Assert.Equal(coreEnglish, CORE.TAlert.Ok);
            Assert.Equal(screensEnglish, Core.Screens.TGeneral.Ok);
        }

        [Fact]
        public void WithNoLanguageChosenTheDevicesLanguageIsTaken()
        {
            var (before, chosen) = (System.Globalization.CultureInfo.CurrentUICulture, CORE.Storage.Settings.CurrentLanguage);
            CORE.Storage.Settings.CurrentLanguage = Lang.N;
            System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("cs-CZ");
            try
            {
                Assert.Equal("cz", CoreLanguage.SelectedLocaleString);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentUICulture = before;
                CORE.Storage.Settings.CurrentLanguage = chosen;
            }
        }

        static IEnumerable<Type> WithNested(Type type) =>
            new[] { type }.Concat(type.GetNestedTypes().SelectMany(WithNested));

        /// <summary>
        /// The texts in a property's value: a text, or texts in a list or in tuples.
        /// </summary>
        static IEnumerable<string> Texts(object value) => value switch
        {
            string text => new[] { text },
            ITuple tuple => Enumerable.Range(0, tuple.Length).SelectMany(index => Texts(tuple[index])),
            IEnumerable items => items.Cast<object>().SelectMany(Texts),
            _ => Enumerable.Empty<string>()
        };
    }
}
