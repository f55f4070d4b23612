/*
 * Static notification hub: ShowLoading, HideLoading, OnError and Toast push into private subjects,
 * and UI code listens through WhenLoading, WhenError and WhenToast. Those streams deliver on the
 * ReactiveUI main-thread scheduler and admit one subscriber at a time. The Wrap helpers sit around
 * service tasks: the ResponseDto versions return a valid reply or null and send failures to the
 * error stream or to the log, while the plain task versions show loading around the await.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using Refit;
using ReactiveUI;
using CORE.Services.Dto;
using CORE.Extensions;

namespace CORE.ViewModels
{
    public static class AppViewModel
    {
        private static readonly Subject<AppException> _subjectError = new Subject<AppException>();
        private static readonly Subject<bool> _subjectLoading = new Subject<bool>();
        private static readonly Subject<string> _subjectToast = new Subject<string>();

        /// <summary>
        /// When false, every push below is dropped, so nothing reaches the UI.
        /// </summary>
        public static bool EnableNotifications { get; set; } = true;

        /// <summary>
        /// Static fields initialise in text order, so the subjects above already exist here; moving
        /// these streams above them would build on null fields. Because of SingleSubscription, a
        /// second listener attached at the same time gets a stream that completes at once.
        /// </summary>
        public static IObservable<AppException> WhenError =
            _subjectError.ObserveOn(RxApp.MainThreadScheduler).AsObservable().SingleSubscription();

        public static IObservable<bool> WhenLoading =
            _subjectLoading.ObserveOn(RxApp.MainThreadScheduler).AsObservable().SingleSubscription();

        public static IObservable<string> WhenToast =
            _subjectToast.ObserveOn(RxApp.MainThreadScheduler).AsObservable().SingleSubscription();
        public static void ShowLoading()
        {
            if (EnableNotifications)
                _subjectLoading.OnNext(true);
        }
        public static void HideLoading()
        {
            if (EnableNotifications)
                _subjectLoading.OnNext(false);
        }
        public static void OnError(AppException ex)
        {
            if (EnableNotifications)
                _subjectError.OnNext(ex);
        }
        public static void Toast(string msg)
        {
            if (EnableNotifications)
                _subjectToast.OnNext(msg);
        }
        public static async Task<ResponseDto<T>> Wrap<T>(this Task<ResponseDto<T>> task)
        {
            try
            {
                // Only valid replies are returned. An invalid one is thrown as its AppException
                // and reported by the first catch, and a null reply fails on IsValid and lands in
                // the last catch, so callers get null for every failure.
                var result = await task;
                if (result.IsValid)
                    return result;

                throw result.AppException;
            }
            catch (AppException ex)
            {
                OnError(ex);
            }
            catch (ApiException apiException)
            {
                // Tries to read the server envelope from the HTTP error body so its message is
                // shown; a body that is not one (an HTML error page) gives the HTTP error.
                ResponseDto<T> errorResponse = null;
                try { errorResponse = apiException.GetContentAs<ResponseDto<T>>(); }
                catch (Newtonsoft.Json.JsonException) { }
                if (errorResponse != null)
                {
                    OnError(errorResponse.AppException);
                }
                else
                {
                    OnError(new AppException(apiException));
                }
            }
            catch (Exception ex)
            {
                // Unexpected failures are logged as well as reported.
                DeviceLog.Log(ex);
                OnError(new AppException(ex));
            }

            return null;
        }

        /// <summary>
        /// Same result rule as Wrap, but failures only go to the log and never reach the error
        /// stream.
        /// </summary>
        public static async Task<ResponseDto<T>> WrapWithoutExceptionMessage<T>(this Task<ResponseDto<T>> task)
        {
            try
            {
                var result = await task;
                if (result.IsValid)
                    return result;

                throw result.AppException;
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }

            return null;
        }
        /// <summary>
        /// Shows loading for the await and always hides it afterwards; exceptions are not caught
        /// and reach the caller.
        /// </summary>
        public static async Task<bool> Wrap(this Task<bool> task)
        {
            try
            {
                ShowLoading();
                return await task;
            }
            finally
            {
                HideLoading();
            }

        }
        /// <summary>
        /// Unlike the bool version, this swallows every exception and reports it unless ignoreError
        /// is set, still hiding loading in the finally block.
        /// </summary>
        public static async Task Wrap(this Task task, bool ignoreError = false)
        {
            try
            {
                ShowLoading();
                await task;
            }
            catch (Exception ex)
            {
                if (!ignoreError)
                    OnError(new AppException(ex));
            }
            finally
            {
                HideLoading();
            }
        }
    }
}
