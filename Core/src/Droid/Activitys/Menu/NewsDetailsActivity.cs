/*
 * Shows one news post from the NewsDto that the opening screen puts in the intent. The view model
 * made from it supplies the title, type, date text and content, which are set once.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core.Dto;
using Core.Screens;
using Core.ViewModels;
using Droid.Activitys.Base;
using Ralrarex.Droid.Extensions;

namespace Droid.Activitys.Menu
{
    /// <summary>
    /// One news post, handed over by NewsActivity in the NEWS_DETAILS_ITEM extra.
    /// </summary>
    [Activity(Label = "NewsDetailsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewsDetailsActivity : BaseMenuActivity<NewsViewModel>
    {
        /// <summary>
        /// The intent extra key; the caller must store a serializable NewsDto under it.
        /// </summary>
        public const string NEWS_DETAILS_ITEM = "news_details_item";

        private TextView Title { get; set; }
        private TextView Type { get; set; }
        private TextView Date { get; set; }
        private TextView Content { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityNewsDetails);
        }

        protected override void InjectViews()
        {
            Title = FindViewById<TextView>(Resource.Id.news_title);
            Type = FindViewById<TextView>(Resource.Id.news_type);
            Date = FindViewById<TextView>(Resource.Id.news_date);
            Content = FindViewById<TextView>(Resource.Id.news_content);
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();
            // The post's own texts are set only here; SetLang changes just the menu title, so a
            // language switch leaves the post as it is.
            ViewModel = new NewsViewModel(Intent.GetData<NewsDto>(NEWS_DETAILS_ITEM, DataType.Serializable));
            Title.Text = ViewModel.Title;
            Type.Text = ViewModel.Type;
            Date.Text = ViewModel.DateString;
            Content.Text = ViewModel.Content;
        }

        protected override void SetLang()
        {
            base.SetLang();
            MenuTitle.Text = TNews.Title;
        }
    }
}
