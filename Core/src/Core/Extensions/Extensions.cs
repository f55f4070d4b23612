/*
 * Extension helpers used across the app: validity checks on images, login data and tokens,
 * Unix-second and JSON conversions, an email pattern test, color alpha and hex-dump formatting, a
 * language-dependent date format, lookups among pump curve types, and an observable wrapper that
 * admits one subscriber at a time. The chart helpers form a round trip. GetSelectedCurve gives a
 * curve's 1-based position inside its family, ToIndex makes that position 0-based, and
 * GetConstants, GetProportional or GetAutomatic turn the index back into a curve type.
 * DateToString reads the current language from Storage.Settings, and each SingleSubscription call
 * keeps its own semaphore; the other helpers keep no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using CORE.Services.Dto;
using CORE.Model;
using CORE.ViewModels;

namespace CORE.Extensions
{
    public static class ImageViewModelExtensions
    {
        /// <summary>
        /// Counts as valid only when the view model exists and has a non-empty Url; a
        /// whitespace-only Url still passes.
        /// </summary>
        public static bool IsValid(this ImageViewModel This)
        {
            return This != null && !string.IsNullOrEmpty(This.Url);
        }

        /// <summary>
        /// A null target is skipped silently, so callers can pass an image that may be absent;
        /// width and height are stored without any range check.
        /// </summary>
        public static void SetDownsample(this ImageViewModel This, int width, int height)
        {
            if (This == null)
                return;

            This.DownsampleWidth = width;
            This.DownsampleHeight = height;
        }
    }
    public static class IntExtensions
    {
        /// <summary>
        /// Adds the value as seconds to the Unix epoch, which has DateTimeKind.Unspecified, so the
        /// result carries no time zone; for example 90 gives 00:01:30 on the epoch day, and
        /// negative values land before it.
        /// </summary>
        public static DateTime ToDateTime(this int unixTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Inverse of ToDateTime: the int cast truncates toward zero, so a time 1.9 s after the
        /// epoch gives 1; the input's Kind is ignored, so a local time is measured as if it were on
        /// the epoch's clock.
        /// </summary>
        public static int FromDateTime(this DateTime time)
        {
            var epoch = new DateTime(1970, 1, 1);
            return (int)(time - epoch).TotalSeconds;
        }
    }
    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns defaultValue both for a null or empty string and for any exception Json.NET
        /// throws while parsing, so malformed input never escapes; callers cannot tell those cases
        /// apart from a parsed value equal to the default.
        /// </summary>
        public static T FromJSON<T>(this string This, T defaultValue = default(T))
        {
            if (string.IsNullOrEmpty(This))
                return defaultValue;

            try
            {
                return JsonConvert.DeserializeObject<T>(This);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Serializes with Json.NET's default settings; a null object yields an empty JSON object
        /// string rather than the literal null.
        /// </summary>
        public static string ToJSON(this object This)
        {
            if (This == null)
                return "{}";

            return JsonConvert.SerializeObject(This);
        }

        public static bool IsValidEmail(this string str)
        {
            return Regex.IsMatch(str,
                 @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                RegexOptions.IgnoreCase);
        }
    }
    public static class AccessTokenExtensions
    {
        /// <summary>
        /// A token counts as valid only while more than two hours remain before ExpireAt, measured
        /// against local DateTime.Now, so one expiring in 90 minutes already fails.
        /// </summary>
        public static bool IsTokenValid(this AccessToken This)
        {
            return DateTime.Now.AddHours(2) < This.ExpireAt;
        }
    }
    public static class LoginInfoExtension
    {
        /// <summary>
        /// Needs both username and password to be non-empty; whitespace counts as content and no
        /// format rules apply.
        /// </summary>
        public static bool GetIsValid(this LoginInfo This)
        {
            return !string.IsNullOrEmpty(This.Username) && !string.IsNullOrEmpty(This.Password);
        }
    }
    public static class ColorExtensions
    {
        // return a copy of a color with an alpha
        public static Color WithAlpha(this Color This, float alpha)
        {
            // Scales a 0..1 alpha to 0..255 with truncation, so 0.5 gives 127; values that scale
            // outside 0..255 make Color.FromArgb throw.
            return Color.FromArgb((int)(alpha * 255), This.R, This.G, This.B);
        }

        public static Color WithAlpha(this Color This, int alpha)
        {
            // Takes an alpha already in 0..255 and keeps the red, green and blue of the source
            // color.
            return Color.FromArgb(alpha, This.R, This.G, This.B);
        }
    }
    public static class ByteExtensions
    {
        /// <summary>
        /// Writes each byte as two lowercase hex digits plus a space, so the bytes 0x0A and 0xFF
        /// become 0a ff followed by a trailing space; a null or empty sequence gives an empty
        /// string.
        /// </summary>
        public static string ToStr(this IEnumerable<byte> bytes)
        {
            var sb = new StringBuilder();
            if (bytes != null)
            {
                foreach (byte b in bytes)
                    sb.AppendFormat("{0:x2} ", b);
            }
            return sb.ToString();
        }
    }
    public static class DateExtensions
    {
        public static string DateToString(this DateTime? date)
        {
            // Set before the switch so that language values with no case keep the general format.
            var dateTimeFormat = Utils.DateTimeFormat;
            switch (Storage.Settings.CurrentLanguage)
            {
                case THome.Lang.N:
                case THome.Lang.EN:
                case THome.Lang.IT:
                case THome.Lang.FR:
                case THome.Lang.ES:
                    dateTimeFormat = Utils.DateTimeFormat;
                    break;
                // Only the languages in this second group switch to the fixed dotted pattern,
                // which has a two-digit year and two spaces before the time.
                case THome.Lang.DE:
                case THome.Lang.PL:
                case THome.Lang.CZ:
                    dateTimeFormat = "dd.MM.yy  HH:mm";
                    break;
            }
            // The invariant culture keeps separators and digits independent of the device locale;
            // a null date gives an empty string.
            return date.HasValue ? date.Value.ToString(dateTimeFormat,
                                                CultureInfo.InvariantCulture) : "";
        }
    }
    public static class ChartExtensions
    {
        /// <summary>
        /// Turns a 1-based curve number, as returned by GetSelectedCurve, into the 0-based index
        /// the family lookups take; 0 gives -1.
        /// </summary>
        public static int ToIndex(this int val)
        {
            return val - 1;
        }
        /// <summary>
        /// Maps each curve type to the label of its family; Default and any unlisted value show --.
        /// </summary>
        public static string GetOpMode(this PumpModeChartType type)
        {
            switch (type)
            {
                case PumpModeChartType.MinMax0:
                    return THome.M_MinMax;
                case PumpModeChartType.C16:
                case PumpModeChartType.C17:
                case PumpModeChartType.C18:
                case PumpModeChartType.C19:
                case PumpModeChartType.C20:
                case PumpModeChartType.C21:
                case PumpModeChartType.C22:
                case PumpModeChartType.C23:
                case PumpModeChartType.C24:
                    return THome.M_Constant;
                case PumpModeChartType.P32:
                case PumpModeChartType.P33:
                case PumpModeChartType.P34:
                case PumpModeChartType.P35:
                case PumpModeChartType.P36:
                case PumpModeChartType.P37:
                case PumpModeChartType.P38:
                case PumpModeChartType.P39:
                case PumpModeChartType.P40:
                    return THome.M_Proportional;
                case PumpModeChartType.A48:
                case PumpModeChartType.A49:
                case PumpModeChartType.A50:
                case PumpModeChartType.A51:
                case PumpModeChartType.A52:
                case PumpModeChartType.A53:
                case PumpModeChartType.A54:
                    return THome.M_Automatic;
                default:
                    return "--";

            }
        }
        /// <summary>
        /// Index 0..8 maps in order to C16..C24; any other index, including -1 from ToIndex(0),
        /// falls back to C16.
        /// </summary>
        public static PumpModeChartType GetConstants(this int index)
        {
            switch (index)
            {
                case 0:
                    return PumpModeChartType.C16;
                case 1:
                    return PumpModeChartType.C17;
                case 2:
                    return PumpModeChartType.C18;
                case 3:
                    return PumpModeChartType.C19;
                case 4:
                    return PumpModeChartType.C20;
                case 5:
                    return PumpModeChartType.C21;
                case 6:
                    return PumpModeChartType.C22;
                case 7:
                    return PumpModeChartType.C23;
                case 8:
                    return PumpModeChartType.C24;
                default:
                    return PumpModeChartType.C16;
            }
        }
        /// <summary>
        /// Same scheme for the proportional family: 0..8 gives P32..P40, and anything else gives
        /// P32.
        /// </summary>
        public static PumpModeChartType GetProportional(this int index)
        {
            switch (index)
            {
                case 0:
                    return PumpModeChartType.P32;
                case 1:
                    return PumpModeChartType.P33;
                case 2:
                    return PumpModeChartType.P34;
                case 3:
                    return PumpModeChartType.P35;
                case 4:
                    return PumpModeChartType.P36;
                case 5:
                    return PumpModeChartType.P37;
                case 6:
                    return PumpModeChartType.P38;
                case 7:
                    return PumpModeChartType.P39;
                case 8:
                    return PumpModeChartType.P40;
                default:
                    return PumpModeChartType.P32;
            }
        }
        /// <summary>
        /// Index 0..6 maps in order to A48..A54, a family two curves shorter than the constant and
        /// proportional ones.
        /// </summary>
        public static PumpModeChartType GetAutomatic(this int index)
        {
            switch (index)
            {
                case 0:
                    return PumpModeChartType.A48;
                case 1:
                    return PumpModeChartType.A49;
                case 2:
                    return PumpModeChartType.A50;
                case 3:
                    return PumpModeChartType.A51;
                case 4:
                    return PumpModeChartType.A52;
                case 5:
                    return PumpModeChartType.A53;
                case 6:
                    return PumpModeChartType.A54;
                default:
                    return PumpModeChartType.C16;
            }
        }
        /// <summary>
        /// Gives a curve's 1-based position within its family, the inverse of the index lookups
        /// after ToIndex: P35 gives 4, 4.ToIndex() is 3, and GetProportional(3) is P35 again.
        /// MinMax0 counts as position 1, and Default or any unlisted value gives 0.
        /// </summary>
        public static int GetSelectedCurve(this PumpModeChartType type)
        {
            switch (type)
            {
                case PumpModeChartType.MinMax0:
                    return 1;
                case PumpModeChartType.A48:
                    return 1;
                case PumpModeChartType.A49:
                    return 2;
                case PumpModeChartType.A50:
                    return 3;
                case PumpModeChartType.A51:
                    return 4;
                case PumpModeChartType.A52:
                    return 5;
                case PumpModeChartType.A53:
                    return 6;
                case PumpModeChartType.A54:
                    return 7;
                case PumpModeChartType.P32:
                    return 1;
                case PumpModeChartType.P33:
                    return 2;
                case PumpModeChartType.P34:
                    return 3;
                case PumpModeChartType.P35:
                    return 4;
                case PumpModeChartType.P36:
                    return 5;
                case PumpModeChartType.P37:
                    return 6;
                case PumpModeChartType.P38:
                    return 7;
                case PumpModeChartType.P39:
                    return 8;
                case PumpModeChartType.P40:
                    return 9;
                case PumpModeChartType.C16:
                    return 1;
                case PumpModeChartType.C17:
                    return 2;
                case PumpModeChartType.C18:
                    return 3;
                case PumpModeChartType.C19:
                    return 4;
                case PumpModeChartType.C20:
                    return 5;
                case PumpModeChartType.C21:
                    return 6;
                case PumpModeChartType.C22:
                    return 7;
                case PumpModeChartType.C23:
                    return 8;
                case PumpModeChartType.C24:
                    return 9;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Groups curve types by family; Default and unlisted values both land in None.
        /// </summary>
        public static PumpModeChartCategory GetChart(this PumpModeChartType type)
        {
            switch (type)
            {
                case PumpModeChartType.Default:
                    return PumpModeChartCategory.None;
                case PumpModeChartType.A48:
                case PumpModeChartType.A49:
                case PumpModeChartType.A50:
                case PumpModeChartType.A51:
                case PumpModeChartType.A52:
                case PumpModeChartType.A53:
                case PumpModeChartType.A54:
                    return PumpModeChartCategory.Automatic;
                case PumpModeChartType.C16:
                case PumpModeChartType.C17:
                case PumpModeChartType.C18:
                case PumpModeChartType.C19:
                case PumpModeChartType.C20:
                case PumpModeChartType.C21:
                case PumpModeChartType.C22:
                case PumpModeChartType.C23:
                case PumpModeChartType.C24:
                    return PumpModeChartCategory.Constant;
                case PumpModeChartType.P32:
                case PumpModeChartType.P33:
                case PumpModeChartType.P34:
                case PumpModeChartType.P35:
                case PumpModeChartType.P36:
                case PumpModeChartType.P37:
                case PumpModeChartType.P38:
                case PumpModeChartType.P39:
                case PumpModeChartType.P40:
                    return PumpModeChartCategory.Proportional;
                case PumpModeChartType.MinMax0:
                    return PumpModeChartCategory.MinMax;
                default:
                    return PumpModeChartCategory.None;
            }
        }
    }
    public static class ObservableExtensions
    {
        /// <summary>
        /// Lets at most one observer be attached to the source at a time. The semaphore is created
        /// once per call and shared by every subscription to the returned observable, so the slot
        /// belongs to the wrapper and not to any single subscriber.
        /// </summary>
        public static IObservable<TSource> SingleSubscription<TSource>(this IObservable<TSource> source)
        {
            var ss = new SemaphoreSlim(1);

            var newSourse = Observable.Create<TSource>(o =>
            {
                // Wait(0) tries for the slot without blocking; a busy slot means another observer
                // is active, so this one gets an empty sequence that completes at once and never
                // sees values.
                if (!ss.Wait(0))
                {
                    return Observable.Empty<TSource>().Subscribe(o);
                }

                // The slot is released once, by whichever comes first: the end of the sequence
                // or the disposal of the subscription.
                var released = 0;
                void Release()
                {
                    if (Interlocked.Exchange(ref released, 1) == 0)
                        ss.Release();
                }

                // Values pass straight through; on error or completion the slot is freed before
                // the observer is told, so a resubscribe from inside those handlers can take it.
                var disposable = source.Subscribe(t => o.OnNext(t),
                    ex =>
                    {
                        Release();
                        o.OnError(ex);
                    },
                    () =>
                    {
                        Release();
                        o.OnCompleted();
                    });

                // Disposing the subscription also frees the slot, and the flag in Release stops a
                // second release when the sequence has already ended.
                return new DisposableRelease(Release, disposable);
            });

            return newSourse;
        }

        /// <summary>
        /// Pairs the slot release with disposal of the inner subscription, so a single Dispose
        /// undoes both.
        /// </summary>
        class DisposableRelease : IDisposable
        {
            private readonly Action _release;
            private readonly IDisposable _disposable;

            public DisposableRelease(Action release, IDisposable disposable)
            {
                _release = release;
                _disposable = disposable;
            }

            public void Dispose()
            {
                // Release runs first, so the slot is free even if disposing the inner subscription
                // throws.
                _release();
                _disposable.Dispose();
            }
        }
    }
}
