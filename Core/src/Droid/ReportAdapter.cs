/*
 * Lists reports in a list view, one row per Report with its name, its date and a view button.
 * GetView reuses recycled rows and inflates and wires a new row only when none is passed in. The
 * button stores the tapped report's info, then opens the report viewer.
 */
using Android.Views;
using Android.Widget;
using Android.App;
using System.Collections.Generic;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using CORE;
using Android.Content;
using Droid.Activitys;
using Ralrarex.Droid.Utils;

namespace Droid
{
	public class ReportAdapter : BaseAdapter<Report>
	{
		public IList<Report> Items { get; } = new List<Report>();
		AppCompatActivity context;

		public ReportAdapter(AppCompatActivity context, List<Report> list)
		{
			Items = list;
			this.context = context;
		}

		/// <summary>
		/// Row ids are positions, so they change when items are inserted or removed.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}
		public override Report this[int position]
		{
			get { return Items[position]; }
		}
		public override int Count
		{
			get { return Items.Count; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{

			View view = convertView;
			Button button = null;
			TextView nameText = null;
			TextView dateText = null;
			// Only freshly inflated rows get the click handler and fonts; recycled rows already
			// carry them, and adding them again would stack duplicate handlers.
			if (view == null) // otherwise create a new one
			{
				view = context.LayoutInflater.Inflate(Resource.Layout.ReportItem, null);
				button = view.FindViewById<Button>(Resource.Id.view_button);
				nameText = view.FindViewById<TextView>(Resource.Id.title);
				dateText = view.FindViewById<TextView>(Resource.Id.date);

				button.Text = TReport.View;
				// The handler reads the position from the button tag instead of capturing it,
				// because a recycled row is rebound to other positions; the info is saved under
				// ReportActivity.INFO before ReportViewActivity starts.
				button.Click += (sender, e) => {
					var index = (int)((sender as Button).Tag);

					StorageHelper.AddOrUpdate(ReportActivity.INFO, Items[index].Info);
					context.StartActivity(typeof(ReportViewActivity));
				};

				nameText.Typeface = FontManager.Get(FontType.TSTARPROBold);
				dateText.Typeface = FontManager.Get(FontType.TSTARPRORegular);
				button.Typeface = FontManager.Get(FontType.TSTARPROBold);
			}

			// Recycled rows skip the block above, so their child views are looked up here.
			if (button == null)
			{
				button = view.FindViewById<Button>(Resource.Id.view_button);
			}

			if (nameText == null)
			{
				nameText = view.FindViewById<TextView>(Resource.Id.title);
			}

			if (dateText == null)
			{
				dateText = view.FindViewById<TextView>(Resource.Id.date);
			}

			// Refreshing the tag on every bind keeps the click handler pointing at the row's
			// current report.
			button.Tag = position;
			nameText.Text = Items[position].Name;
			dateText.Text = Items[position].Date;
			return view;
		}
	}
}
