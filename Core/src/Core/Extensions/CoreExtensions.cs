using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using Core.Dto;

namespace Core.Extensions
{
    public static class ResponseExtensions
    {
        /// <summary>
        /// Gives the data of a valid answer; an invalid one ends the stream with its AppException.
        /// </summary>
        public static IObservable<T> ParseResp<T>(this IObservable<ResponseDto<T>> source)
        {
            return source.Select(rsp =>
            {
                if (rsp == null)
                    throw new AppException(new Exception(Screens.TGeneral.GeneralError));
                if (!rsp.IsValid)
                    throw rsp.AppException;
                return rsp.data;
            });
        }

        /// <summary>
        /// Reports busy through dispose while the call runs; an error goes to onError and the stream then gives
        /// onErrorValue, so subscribers always get one answer.
        /// </summary>
        public static IObservable<T> CommandWrapper<T>(this IObservable<T> source, Action<Exception> onError, Action<bool> dispose = null, T onErrorValue = default(T))
        {
            return Observable.Defer(() =>
            {
                dispose?.Invoke(true);
                return source
                    .Catch<T, Exception>(ex =>
                    {
                        onError?.Invoke(ex);
                        return Observable.Return(onErrorValue);
                    })
                    .Finally(() => dispose?.Invoke(false));
            });
        }
    }

    public static class DateTimeExtensions
    {
        public static DateTime ToDateTime(this int unixTime) => CORE.Extensions.IntExtensions.ToDateTime(unixTime);

        public static DateTime ToDateTime(this long unixTime) => new DateTime(1970, 1, 1).AddSeconds(unixTime);

        public static int FromDateTime(this DateTime time) => CORE.Extensions.IntExtensions.FromDateTime(time);
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Where a file downloaded from this address is kept: its name in the downloads folder.
        /// </summary>
        public static string ToPath(this string link) => Path.Combine(Constants.DirPath, Path.GetFileName(new Uri(link).LocalPath));
    }

    public static class BytesExtensions
    {
        public static string ToStr(this System.Collections.Generic.IEnumerable<byte> bytes) => CORE.Extensions.ByteExtensions.ToStr(bytes);

        public static string ToStrAscii(this byte[] bytes) => bytes == null ? "" : Encoding.ASCII.GetString(bytes);

        public static bool Eq(this byte[] bytes, byte[] other) => bytes != null && other != null && bytes.SequenceEqual(other);
    }
}
