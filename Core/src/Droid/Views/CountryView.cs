/*
 * Lists every nation's name in a vertical RecyclerView. A tap stores the tapped name as Item and
 * then raises ItemPicked, so handlers already see the new Item.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Core.Model;
using Droid.Adpaters;

namespace Droid.Views
{
    /// <summary>
    /// The list of nations (CORE.Constants.Nations); a tap sets Item and raises ItemPicked.
    /// </summary>
    public class CountryView : RecyclerView
    {
        public (string Label, int Flag) Item { get; private set; }

        public event Action ItemPicked;

        public CountryView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Each adapter item gets only its label, taken from the nation's name.
            var adapter = new RVStringAdapter(CORE.Constants.Nations.Select(n => new Item { Label = n.Name }).ToList());
            adapter.WhenItemClick().Subscribe(e =>
            {
                // The flag is always the same drawable, whichever nation was tapped.
                Item = (e.Item.Label, Resource.Drawable.ic_flag);
                ItemPicked?.Invoke();
            });
            SetLayoutManager(new LinearLayoutManager(context));
            SetAdapter(adapter);
        }
    }
}
