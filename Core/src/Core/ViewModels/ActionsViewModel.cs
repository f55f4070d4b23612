/*
 * Shows per-truck action counts (total, open, closed) for a month, a year or a custom day range,
 * and builds chart data and navigation labels from an ActionsModel. GetActionsModel fetches that
 * model on a thread-pool thread and stores the raw response in Settings. When the request fails
 * without internet, it falls back to that stored copy. Previous, Next, the Type setter and the
 * StartDate/EndDate setters all push the current Type on WhenChanged so views can redraw. Most
 * read-only properties recompute from Model, SelecteDate and the current clock on every get, so
 * they need no refresh call.
 */
using Core.Dto;
using Core.Extensions;
using Core.Graph;
using Core.Model;
using Core.Screens;
using Core.Storage;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Core.ViewModels
{
    public class ActionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from the Splat locator once, when the view model is constructed.
        /// </summary>
        private readonly Services.IAppService _service = Locator.Current.GetService<Services.IAppService>();
        /// <summary>
        /// Every push carries the current Type, not the thing that changed, so subscribers must
        /// re-read whatever properties they show.
        /// </summary>
        private readonly Subject<ActionsType> _subjectChanged = new Subject<ActionsType>();
        private ActionsType _type;

        public ActionsModel Model { get; set; }
        /// <summary>
        /// Only its Year and Month matter: they pick CurrentMonth and CurrentYear and drive the
        /// labels and Previous/Next navigation.
        /// </summary>
        public DateTime SelecteDate { get; set; } = DateTime.Now;
        /// <summary>
        /// The default custom range runs from this moment yesterday to now, both keeping the time
        /// of day of construction.
        /// </summary>
        private DateTime _startDate = DateTime.Now.AddDays(-1);
        private DateTime _endDate = DateTime.Now;
        public bool HasData { get => Model != null; }
        public ActionsType Type
        {
            get => _type; 
            set
            {
                _type = value;
                _subjectChanged?.OnNext(_type);
            }
        }
        public IObservable<ActionsType> WhenChanged => _subjectChanged.AsObservable();
        /// <summary>
        /// In month mode the count comes from CurrentMonth. In year mode it comes from CurrentYear,
        /// and a missing year gives 0. AllActions has no aggregate and always reports 0.
        /// </summary>
        public int Total { 
            get {
                switch (Type)
                {
                    case ActionsType.Month: return CurrentMonth?.Total ?? 0;
                    case ActionsType.Year: return CurrentYear?.Total ?? 0;
                    case ActionsType.AllActions: return 0;
                    default: return 0;
                }
            } }
        /// <summary>
        /// Same selection rules as Total, applied to the open count.
        /// </summary>
        public int TotalOpen
        {
            get
            {
                switch (Type)
                {
                    case ActionsType.Month: return CurrentMonth?.TotalOpen ?? 0;
                    case ActionsType.Year: return CurrentYear?.TotalOpen ?? 0;
                    case ActionsType.AllActions: return 0;
                    default: return 0;
                }
            }
        }
        /// <summary>
        /// Same selection rules as Total, applied to the closed count.
        /// </summary>
        public int TotalClose
        {
            get
            {
                switch (Type)
                {
                    case ActionsType.Month: return CurrentMonth?.TotalClose ?? 0;
                    case ActionsType.Year: return CurrentYear?.TotalClose ?? 0;
                    case ActionsType.AllActions: return 0;
                    default: return 0;
                }
            }
        }
        /// <summary>
        /// Built anew on each get. A model with no years yields an empty item list whatever the
        /// Type.
        /// </summary>
        public GraphData GraphData
        {
            get {
                var items = new List<GraphItem>();
                if (Model?.Years == null || Model.Years.Count == 0)
                    return new GraphData() { Items = items };
                var now = DateTime.Now;
                switch (Type)
                {
                    case ActionsType.Month:
                        // One item per week of the selected month, labelled with the TAction.Week
                        // text followed by the week number.
                        items = CurrentMonth.Weeks.Select(item => new GraphItem()
                        {
                            Label = $"{Core.Screens.TAction.Week} {item.Week}",
                            Value = item.Value,
                            ValueOpen = item.ValueOpen,
                            ValueClose = item.ValueClose
                        }).ToList();
                        break;
                    case ActionsType.Year:
                        // Keeps months that are neither after the current month nor before
                        // Model.MinYear/MinMonth. For example, if data starts in month 11 of last
                        // year, viewing last year shows only months 11 and 12.
                        var months = CurrentYear.Months.Values.Where(item => (item.Year < now.Year || (item.Year == now.Year && item.Month <= now.Month)) && (item.Year > Model.MinYear || (item.Year == Model.MinYear && item.Month >= Model.MinMonth)));
                        // Dictionary values carry no guaranteed order, so sorting by month number
                        // makes the bars run January to December.
                        months = months.OrderBy(item => item.Month);
                        items = months.Select(item => new GraphItem()
                        {
                            Label = new DateTime(item.Year, item.Month, 1).ToString("MMM").ToUpper(),
                            Value = item.Total,
                            ValueOpen = item.TotalOpen,
                            ValueClose = item.TotalClose
                        }).ToList();
                        break;
                    case ActionsType.AllActions:
                        // The time is stripped from StartDate so the loop steps over whole
                        // calendar days. EndDate keeps its time, so its own day is always included
                        // because that day's midnight is not later than EndDate.
                        var date = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day);
                        // A start before MinDate produces no items at all. The StartDate setter
                        // normally prevents this by clamping.
                        if (date >= Model.MinDate)
                        {
                            ActionsMonth month = null;
                            while (date <= EndDate)
                            {
                                // The month is looked up again only when the day crosses into a
                                // new calendar month, not once per day.
                                if (month == null || month.Month != date.Month)
                                {
                                    month = Model.GetMonth(date.Year, date.Month);
                                    if (month == null)
                                    {
                                        // Months absent from the model are stood up as blanks, so
                                        // the range still gets one zero-valued item per day.
                                        month = new ActionsMonth() { Year = date.Year, Month = date.Month };
                                    }
                                    // Ensures every day of the month has an entry, so the
                                    // Days[date.Day] lookups below cannot miss.
                                    if (month.Days == null)
                                    {
                                        // Every day of the month, each with no actions.
                                        month.Days = Enumerable.Range(1, month.DaysInMonth).ToDictionary(day => day, day => new ActionsDay { Day = day });
                                    }
                                }
                                // The label is the upper-cased abbreviated month name followed by
                                // the day number.
                                items.Add(new GraphItem()
                                {
                                    Label = $"{date.ToString("MMM").ToUpper()} {date.Day}",
                                    Value = month.Days[date.Day].Value,
                                    ValueOpen = month.Days[date.Day].ValueOpen,
                                    ValueClose = month.Days[date.Day].ValueClose
                                });
                                date = date.AddDays(1);
                            }
                        }
                        break;
                }
                return new GraphData() { Items = items };
            }
        }
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                // Start dates earlier than Model.MinDate are raised to it. This reads Model, so
                // Model must be loaded before StartDate is assigned.
                if (_startDate < Model.MinDate)
                {
                    _startDate = Model.MinDate;
                }
                _subjectChanged?.OnNext(Type);
            }
        }
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                // End dates in the future are capped at the current moment.
                if (_endDate > DateTime.Now)
                {
                    _endDate = DateTime.Now;
                }
                _subjectChanged?.OnNext(Type);
            }
        }
        /// <summary>
        /// Pairs the day number with the full month name and year, for a two-part display.
        /// </summary>
        public (string, string) StartPeriodLabel  { get => ($"{StartDate.Day}", $"{StartDate.ToString("MMMMM")} {StartDate.Year}"); }
        public (string, string) EndPeriodLabel { get => ($"{EndDate.Day}", $"{EndDate.ToString("MMMMM")} {EndDate.Year}"); }
        public ActionsMonth CurrentMonth
        {
            get
            {
                // Never returns null: with no model or no matching month it returns an empty
                // ActionsMonth with an empty Days dictionary, so callers can enumerate it safely.
                ActionsMonth currentMonth = Model?.GetMonth(SelecteDate.Year, SelecteDate.Month);
                if (currentMonth == null) currentMonth = new ActionsMonth();
                if (currentMonth.Days == null)
                {
                    currentMonth.Days = new Dictionary<int, ActionsDay>();
                }
                return currentMonth;
            }
        }
        /// <summary>
        /// Unlike CurrentMonth, this can be null when there is no model or no data for the selected
        /// year.
        /// </summary>
        public ActionsYear CurrentYear => Model?.GetYear(SelecteDate.Year);
        /// <summary>
        /// Shows the neighbouring month abbreviation or year, and "--" for AllActions or any other
        /// type.
        /// </summary>
        public string PreviousLabel
        {
            get
            {
                switch (Type)
                {
                    case ActionsType.Month: return SelecteDate.AddMonths(-1).ToString("MMM");
                    case ActionsType.Year: return SelecteDate.AddYears(-1).ToString("yyyy");
                    default: return "--";
                }
            }
        }
        public string CurrentLabel
        {
            get
            {
                switch (Type)
                {
                    case ActionsType.Month: return SelecteDate.ToString("MMMMM");
                    case ActionsType.Year: return SelecteDate.ToString("yyyy");
                    default: return "--";
                }
            }

        }
        public string NextLabel
        {
            get
            {
                switch (Type)
                {
                    case ActionsType.Month: return SelecteDate.AddMonths(1).ToString("MMM");
                    case ActionsType.Year: return SelecteDate.AddYears(1).ToString("yyyy");
                    default: return "--";
                }
            }
        }
        /// <summary>
        /// True only when the selected month or year is earlier than the current one; any earlier
        /// year counts in month mode. Next applies the same rule.
        /// </summary>
        public bool ShowNext
        {
            get
            {
                if (Model == null) return false;
                var now = DateTime.Now;
                switch (Type)
                {
                    case ActionsType.Month:
                        if (SelecteDate.Year < now.Year) return true;
                        return (SelecteDate.Year == now.Year) ? SelecteDate.Month < now.Month : false;
                    case ActionsType.Year:
                        return SelecteDate.Year < now.Year;
                    default:
                        return false;
                }
            }
        }
        public bool ShowPrevious
        {
            get
            {
                if (Model == null) return false;
                // The first month holding data, built from Model.MinYear/MinMonth, is the lower
                // navigation bound.
                var value = new DateTime(Model.MinYear, Model.MinMonth, 1);
                switch (Type)
                {
                    case ActionsType.Month:
                        if (value.Year < SelecteDate.Year) return true;
                        return (value.Year == SelecteDate.Year) ? value.Month < SelecteDate.Month : false;
                    case ActionsType.Year:
                        return value.Year < SelecteDate.Year;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Applies no bound itself, so callers rely on ShowPrevious to stop at the first month with
        /// data. It notifies even in AllActions, where the date does not move.
        /// </summary>
        public void Previous()
        {
            switch (Type)
            {
                case ActionsType.Month:
                    SelecteDate = SelecteDate.AddMonths(-1);
                    break;
                case ActionsType.Year:
                    SelecteDate = SelecteDate.AddYears(-1);
                    break;
            }
            _subjectChanged?.OnNext(Type);
        }
        /// <summary>
        /// Repeats the ShowNext test, so SelecteDate never moves past the current month or year.
        /// </summary>
        public void Next()
        {
            DateTime now = DateTime.Now;
            switch (Type)
            {
                case ActionsType.Month:
                    if (SelecteDate.Year < now.Year || (SelecteDate.Year == now.Year && SelecteDate.Month < now.Month)) SelecteDate = SelecteDate.AddMonths(1);
                    break;
                case ActionsType.Year:
                    if (SelecteDate.Year < now.Year) SelecteDate = SelecteDate.AddYears(1);
                    break;
            }
            _subjectChanged?.OnNext(Type);
        }
        /// <summary>
        /// The task completes true when Model was set from the server or from the stored copy. It
        /// completes false after reporting an error, or when offline with nothing stored.
        /// </summary>
        public System.Threading.Tasks.Task<bool> GetActionsModel()
        {
            var tc = new System.Threading.Tasks.TaskCompletionSource<bool>();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                IDisposable disposable = null;
                // Loading is switched on before the request; the error callback and the dispose
                // callback switch it off.
                SetLoading(true);
                // The selected truck's code, possibly null, is both the request key and the key
                // under which the response is stored.
                var code = TruckViewModel.TrucksData.Instance.SelectedTruck?.Code;
                disposable = _service.GetActions(code).ParseResp().CommandWrapper(ex =>
                {
                    SetLoading(false);
                    // If the error arrives synchronously during Subscribe, the disposable is not
                    // assigned yet, hence the null check.
                    disposable?.Dispose();
                    // Errors are reported only when internet is available. Offline, the stored
                    // response is used silently.
                    if (Services.Utils.HaveInternet())
                    {
                        OnError(ex);
                        tc.TrySetResult(false);
                    }
                    else tc.TrySetResult(GetOfflineData(code));
                },dispose: SetLoading).Subscribe(rsp => {
                    try
                    {
                        disposable?.Dispose();
                        // Mapping comes before storing. If mapping throws, the response is not
                        // stored and the task completes false.
                        Model = AppBootstrapper.MapToActionsModel(rsp);
                        Settings.Data.AddOrReplaceAction(code, rsp);
                        tc.TrySetResult(true);
                    }
                    catch(Exception ex)
                    {
                        OnError(ex);
                        tc.TrySetResult(false);
                    }
                });
            });
            return tc.Task;
        }
        /// <summary>
        /// Returns false and leaves Model untouched when nothing is stored for this code.
        /// </summary>
        private bool GetOfflineData(string code)
        {
            var dto = Settings.Data.GetAction(code);
            if (dto == null) return false;
            Model = AppBootstrapper.MapToActionsModel(dto);
            return true;
        }
    }
}
