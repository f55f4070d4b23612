/*
 * Builds a calendar of action counts. ActionsModel maps years to ActionsYear, each year maps
 * months to ActionsMonth, and each month maps days to ActionsDay, which holds the ActionModel
 * records. Counts roll up through computed properties from days to month and year totals. Each
 * month also groups its days into Monday-start weeks when Days is assigned. GetYear and GetMonth
 * return null for anything before the earliest stored month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Core.Dto;
using ReactiveUI;

namespace Core.Model
{
    public class ActionsModel
    {
        /// <summary>
        /// Years must be assigned first; before that MinYear and MinMonth are 0, which the DateTime
        /// constructor rejects.
        /// </summary>
        public DateTime MinDate => new DateTime(MinYear, MinMonth, 1);
        public int MinYear { get; private set; }
        public int MinMonth { get; private set; }

        private Dictionary<int, ActionsYear> _years;
        public Dictionary<int, ActionsYear> Years
        {
            get => _years; set
            {
                _years = value;
                // MinYear is the smallest Year property among the entries; with no entries it
                // falls back to the current year.
                MinYear = _years.Any() ? _years.Values.Min(item => item.Year) : DateTime.Now.Year;
                // MinMonth looks MinYear up as a dictionary key, so keys must equal each entry's
                // Year. For example, months 3 and 5 in the smallest year give MinMonth 3;
                // otherwise the current month is used.
                MinMonth = _years != null && _years.ContainsKey(MinYear) && _years[MinYear]?.Months?.Any() == true ? _years[MinYear].Months.Values.Min(item => item.Month) : DateTime.Now.Month;
            }
        }

        /// <summary>
        /// Returns null for years before MinYear, when Years is unset, or when the year has no
        /// entry.
        /// </summary>
        public ActionsYear GetYear(int year)
        {
            if (year < MinYear)
                return null;
            
            
            //Check item null
            if (Years == null)
                return null;

            //Check year
            if (!Years.ContainsKey(year))
                return null;

            //return data
            return Years?[year];
        }
        public ActionsMonth GetMonth(int year, int month)
        {
            if (year < MinYear)
                return null;
            
            // Months before MinMonth within MinYear fall outside the data range and yield null.
            if (year == MinYear && month < MinMonth)
                return null;
            
            //Check item null
            var yearData = GetYear(year);
            
            if (yearData?.Months == null)
                return null;
            
            //Check month
            return !yearData.Months.ContainsKey(month) ? null : yearData.Months?[month];
        }
    }
    public class ActionsYear
    {
        public int Year { get; set; }
        public Dictionary<int, ActionsMonth> Months { get; set; }


        /// <summary>
        /// Sums the month totals; a null Months gives 0.
        /// </summary>
        public int Total => Months?.Sum(month => month.Value.Total) ?? 0;
        public int TotalOpen => Months?.Sum(month => month.Value.TotalOpen) ?? 0;
        public int TotalClose => Months?.Sum(month => month.Value.TotalClose) ?? 0;
    }
    public class ActionsMonth
    {
        private Dictionary<int, ActionsDay> _days;

        /// <summary>
        /// Month 0 means unset and gives 0, so DateTime.DaysInMonth is never called with an invalid
        /// month.
        /// </summary>
        public int DaysInMonth => Month != 0 ? DateTime.DaysInMonth(Year, Month) : 0;

        public int Year { get; set; }
        public int Month { get; set; }

        public Dictionary<int, ActionsDay> Days
        {
            get => _days;
            // Year and Month must be set before Days, and Days must hold keys 1 through
            // DaysInMonth or the lookup throws. Assigning Days rebuilds Weeks, starting a new week
            // on the first day and on every Monday. For example, a 31-day month that starts on a
            // Saturday gives six weeks: days 1–2, 3–9, 10–16, 17–23, 24–30 and 31.
            set
            {
                _days = value;

                Weeks = new List<ActionsWeek>();
                var weekCount = -1;
                for (int i = 1; i <= DaysInMonth; i++)
                {
                    var day = Days[i];

                    var date = new DateTime(Year, Month, day.Day);
                    if (date.DayOfWeek == DayOfWeek.Monday || Weeks.Count == 0)
                    {
                        weekCount += 1;
                        // Week numbers start at 1, while weekCount is the zero-based index of the
                        // current bucket.
                        Weeks.Add(new ActionsWeek { Week = weekCount + 1, Value = day.Value, ValueOpen = day.ValueOpen, ValueClose = day.ValueClose });
                    }
                    else
                    {
                        Weeks[weekCount].Value += day.Value;
                        Weeks[weekCount].ValueOpen += day.ValueOpen;
                        Weeks[weekCount].ValueClose += day.ValueClose;
                    }
                }
            }
        }
        /// <summary>
        /// Stays null until Days is assigned.
        /// </summary>
        public List<ActionsWeek> Weeks { get; private set; }


        public int Total => Days?.Sum(day => day.Value.Value) ?? 0;
        public int TotalOpen => Days?.Sum(day => day.Value.ValueOpen) ?? 0;
        public int TotalClose => Days?.Sum(day => day.Value.ValueClose) ?? 0;
    }

    public class ActionsWeek
    {
        public int Week { get; set; }
        public int Value { get; set; }
        public int ValueOpen { get; set; }
        public int ValueClose { get; set; }
    }
    public class ActionsDay
    {
        public IList<ActionModel> Data { get; set; }
        public int Day { get; set; }
        
        public int Value => Data?.Count ?? 0;
        /// <summary>
        /// Uncover counts as open and Cover as closed; any other type counts only toward Value.
        /// </summary>
        public int ValueOpen => Data?.Where(item => item.Type == ActionType.Uncover).Count() ?? 0;
        public int ValueClose => Data?.Where(item => item.Type == ActionType.Cover).Count() ?? 0;
    }

    public class ActionModel
    {
        public ActionType Type { get; set; }
        public DateTime Date { get; set; }
    }
}
