/*
 * Holds one news post for display. UpdateItem copies the post's fields into reactive properties
 * and keeps the post as Data, so a list can refresh an item in place while Id stays fixed from
 * construction. DateString is derived from Date as a relative age, built from the TTime format
 * strings.
 */
using System;
using Core.Dto;
using ReactiveUI.SourceGenerators;
using Core.Extensions;
using Core.Screens;
using Core.Services;
using Core.Storage;
using ReactiveUI;
using Splat;

namespace Core.ViewModels
{
    public partial class NewsViewModel : BaseViewModel
    {
        public NewsViewModel(NewsDto news)
        {
            Date = DateTime.Now;
            Id = news.news_post_id;
            UpdateItem(news);
            
            // Ages are bucketed: under an hour shows minutes, under a day hours, under a week
            // days, under 30 days rounded weeks, under 365 days rounded months, and beyond that
            // rounded years. For example, 10 days gives 10/7 ≈ 1.43, rounded to 1, so TTime.Week,
            // and 200 days gives 200/30 ≈ 6.67, rounded to 7 months.
            this.WhenAnyValue( vm => vm.Date, (date) =>
            {
                TimeSpan diff = DateTime.Now - date;
                if (diff.TotalHours < 1) return string.Format(TTime.Min, diff.Minutes);
                if (diff.TotalDays < 1)
                {
                    if (diff.Hours == 1) return TTime.Hour;
                    return string.Format(TTime.Hours, diff.Hours);
                }
                if (diff.TotalDays < 7)
                {
                    if (diff.Days == 1) return TTime.Day;
                    return string.Format(TTime.Days, diff.Days);
                }
                if (diff.TotalDays < 30)
                {
                    int weeks = (int) Math.Round(diff.Days/7f);
                    if (weeks == 1) return TTime.Week;
                    return string.Format(TTime.Weeks, weeks);
                }
                if (diff.TotalDays < 365)
                {
                    int months = (int) Math.Round(diff.Days/30f);
                    if (months == 1) return TTime.Month;
                    return string.Format(TTime.Months, months);
                }

                var years = (int) Math.Round(diff.Days/365f);
                    
                if (years == 1) return TTime.Year;
                return string.Format(TTime.Years, years);
            }).ToProperty(this, vm => vm.DateString, out _dateStringHelper, "");
        }

        public int Id { get; }
        public bool Downloaded { get; } = true;

        [Reactive]
        public partial string Title { get; private set; } = "";

        [Reactive]
        public partial string Type { get; private set; } = "";
        
        [Reactive]
        public partial string Content { get; private set; } = "";

        [Reactive]
        public partial string ImageUrl { get; private set; } = "";

        [Reactive]
        public partial DateTime Date { get; private set; }

        private readonly ObservableAsPropertyHelper<string> _dateStringHelper;
        public string DateString => _dateStringHelper.Value;

        public void RefreshDate()
        {
            // Re-derives Date from the stored post's created_at. It relies on UpdateItem having
            // stored a NewsDto in Data.
            Date = (Data as NewsDto).created_at.ToDateTime();
        }
        
        public void UpdateItem(NewsDto news)
        {
            Data = news;
            Title = news.title;
            // Type holds what TNews.GetNewsType returns for the raw type, not the raw value
            // itself.
            Type = TNews.GetNewsType(news.type);
            Content = news.content;
            ImageUrl = news.image;
            Date = news.created_at.ToDateTime();
        }
    }
}
