/*
 * Serves a list of titled fragments to a view pager, taking both the title and the fragment by
 * position from the same tuple list.
 */
namespace Droid.Adapter
{
    using System.Collections.Generic;
    using Android.Support.V4.App;
    using Java.Lang;

    using String = Java.Lang.String;

    public class ViewPagerAdapter : FragmentPagerAdapter
    {
        readonly IList<(string, Fragment)> _pages;

        public ViewPagerAdapter(IList<(string, Fragment)> pages, FragmentManager fm) : base(fm)
        {
            _pages = pages;
        }

        /// <summary>
        /// A null page list counts as empty instead of failing.
        /// </summary>
        public override int Count => _pages?.Count ?? 0;

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // The title is wrapped in a Java string because the pager expects a char sequence.
            return new String(_pages[position].Item1);
        }

        public override Fragment GetItem(int position)
        {
            // Returns the stored instance, so the pager gets the same fragment object each time it
            // asks for a position.
            return _pages[position].Item2;
        }
    }
}
